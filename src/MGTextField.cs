/*
 * A base object sized by the Unity Text on the same object: width comes from its preferred width
 * and height from its font size, both times the scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class MGTextField : MGBaseObject
{
    public enum hAlign
    {
        left,
        center,
        right,
    }

    public enum vAlign
    {
        center,
        bottom,
    }

    public static int defaultFontSize = 48;

    public Text uText
    {
        get { return GetComponent<Text>(); }
    }

    // Keeps the anchor's row, changes its column.
    public hAlign alignment
    {
        // TextAnchor runs three to a row, so MiddleRight (5) set to center (1) gives 5 / 3 * 3 + 1
        // = 4, which is MiddleCenter.
        set { uText.alignment = (TextAnchor)((int)uText.alignment / 3 * 3 + (int)value); }
    }

    public override float w
    {
        get { return uText.preferredWidth * s; }
    }

    public override float h
    {
        get { return uText.fontSize * s; }
    }

    public void setColor(Color inColor)
    {
        uText.color = inColor;
    }

    public void setString(string inString)
    {
        uText.text = inString;
    }
}
