/*
 * Base for menu screens. init makes an orthographic camera spanning bottomBorder to topBorder, and
 * openScreen shows the screen, lets a subclass build its contents in createScreenArrangement, then
 * starts their fades. Every create call ends in add, which parents the object to the screen and
 * gives it a fade. setObjectInteraction records handlers, which dispatch tests against object
 * boxes after handleDown or handleUp turns pixels into UI units. Update eases the fades in, and
 * closeScreen destructs the recorded objects and empties all three lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A menu screen: UI units run from bottomBorder to topBorder, centred on the screen; objects made here live until it closes.
public class MGUIScreenBase : MGBaseObject
{
    /// <summary>
    /// Half the visible height in UI units, so the screen spans 2048 units top to bottom at any
    /// pixel height.
    /// </summary>
    public const float topBorder = 1024.0F;
    public const float bottomBorder = -topBorder;
    public const float spriteSize = 128.0F;
    public static readonly Vector3 slantForward = new Vector3(1.0F, 0.0F, 0.0F);

    /// <summary>
    /// Half the visible width, following the aspect ratio: on a 720 by 1280 screen, 1024 * 720 /
    /// 1280 = 576.
    /// </summary>
    public static float rightBorder
    {
        get { return topBorder * Screen.width / Screen.height; }
    }

    public static float leftBorder
    {
        get { return -rightBorder; }
    }

    /// <summary>
    /// Progress below 0 waits unseen, 0 to 1 is fading in, and 1 is settled, as by default.
    /// </summary>
    class Fade
    {
        public Color color = Color.white;
        public float maxAlpha = 1.0F;
        public float progress = 1.0F;
    }

    public string customInputVal = string.Empty;
    public bool animatedUIEnabledOnNewObjects = true;
    protected Camera _uiCamera;

    List<MGBaseObject> _objects = new List<MGBaseObject>();
    List<MGUIInteraction> _interactions = new List<MGUIInteraction>();
    Dictionary<MGBaseObject, Fade> _fades = new Dictionary<MGBaseObject, Fade>();

    /// <summary>
    /// The camera sits 1000 units in front of the UI plane with 2000 of depth; as the screen's
    /// child it hides along with it.
    /// </summary>
    public virtual void init()
    {
        _uiCamera = new GameObject("uiCamera").AddComponent<Camera>();
        _uiCamera.transform.SetParent(transform);
        _uiCamera.transform.position = new Vector3(0.0F, 0.0F, -1000.0F);
        _uiCamera.orthographic = true;
        _uiCamera.orthographicSize = topBorder;
        _uiCamera.farClipPlane = 2000.0F;
    }

    /// <summary>
    /// The arrangement is built while the screen is active, and prepAnim(false) then releases
    /// exactly the fades those new objects left waiting.
    /// </summary>
    public virtual void openScreen()
    {
        gameObject.SetActive(true);
        createScreenArrangement();
        prepAnim(false);
    }

    public void closeScreen()
    {
        foreach (MGBaseObject tObj in _objects)
        {
            tObj.destruct();
        }
        _objects.Clear();
        _interactions.Clear();
        _fades.Clear();
        gameObject.SetActive(false);
    }

    protected virtual void createScreenArrangement()
    {
    }

    /// <summary>
    /// Replaces any earlier fade for the object. With animation on, progress -1 clamps to 0, so the
    /// object turns transparent until prepAnim; with it off, no colour is applied here and the
    /// object keeps its own.
    /// </summary>
    T add<T>(T inObj, Color inColor) where T : MGBaseObject
    {
        inObj.transform.SetParent(transform);
        _objects.Add(inObj);
        Fade tFade = new Fade();
        tFade.color = inColor;
        _fades[inObj] = tFade;
        if (animatedUIEnabledOnNewObjects)
        {
            tFade.progress = -1.0F;
            applyFade(inObj, tFade);
        }
        return inObj;
    }

    public MGBaseObject createObj(string inName)
    {
        return add(new GameObject(inName).AddComponent<MGBaseObject>(), Color.white);
    }

    public MGBaseObject createObj(GameObject inTemplate)
    {
        return add(Instantiate(inTemplate).AddComponent<MGBaseObject>(), Color.white);
    }

    public T createObj<T>(Transform inTemplate) where T : MGBaseObject
    {
        return add(Instantiate(inTemplate).GetComponent<T>(), Color.white);
    }

    // A blank quad of the placeholder size, named after its art.
    T createQuad<T>(string inName) where T : MGBaseObject
    {
        GameObject tObj = new GameObject(inName);
        Mesh tMesh = tObj.AddComponent<MeshFilter>().mesh;
        float tHalf = spriteSize * 0.5F;
        // Corners run bottom left, top left, top right, bottom right, so triangles 0-1-2 and 0-2-3
        // wind clockwise as seen by the UI camera looking along +z; the triangles are set after
        // the vertices they index.
        tMesh.vertices = new Vector3[] { new Vector3(-tHalf, -tHalf, 0.0F), new Vector3(-tHalf, tHalf, 0.0F), new Vector3(tHalf, tHalf, 0.0F), new Vector3(tHalf, -tHalf, 0.0F) };
        tMesh.colors = new Color[] { Color.white, Color.white, Color.white, Color.white };
        tMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        tObj.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
        T tQuad = tObj.AddComponent<T>();
        tQuad._w = spriteSize;
        tQuad._h = spriteSize;
        return add(tQuad, Color.white);
    }

    public MGBaseObject createSprite(string inName)
    {
        return createQuad<MGBaseObject>(inName);
    }

    public MGTextField createText(string inString, Color inColor)
    {
        return createText(inString, MGTextField.hAlign.center, MGTextField.vAlign.center, inColor, null, MGTextField.defaultFontSize);
    }

    public MGTextField createText(string inString, MGTextField.hAlign inHAlign, MGTextField.vAlign inVAlign, Color? color, Font font, int fontSize, float maxWidth = 0.0F)
    {
        GameObject tObj = new GameObject("text");
        Text tText = tObj.AddComponent<Text>();
        tText.text = inString;
        tText.font = font;
        tText.fontSize = fontSize;
        tText.color = color ?? Color.white;
        // Bottom picks TextAnchor's lower row and any other vAlign the middle row; hAlign's number
        // is added as the column, so it must be 0 to 2: bottom with 1 gives LowerCenter.
        tText.alignment = (inVAlign == MGTextField.vAlign.bottom ? TextAnchor.LowerLeft : TextAnchor.MiddleLeft) + (int)inHAlign;
        MGTextField tField = add(tObj.AddComponent<MGTextField>(), tText.color);
        if (maxWidth > 0.0F && tField.w > maxWidth)
        {
            tField.s = maxWidth / tField.w;
        }
        return tField;
    }

    public MGButton createLabeledButtonSprite(string inLabel, string inSprite, Action<MGUIInteraction> inHandler, string inStringVal, int inFontSize, float inHitScale)
    {
        MGButton tBtn = createQuad<MGButton>(inSprite);
        // A negative size means the default; the label fades and is destructed as an object of its
        // own.
        tBtn.label = createText(inLabel, MGTextField.hAlign.center, MGTextField.vAlign.center, Color.white, null, inFontSize < 0 ? MGTextField.defaultFontSize : inFontSize);
        tBtn.label.transform.SetParent(tBtn.transform);
        setObjectInteraction(tBtn, inHandler, MGUIInteraction.interactionPhase.up, inHitScale, inStringVal);
        return tBtn;
    }

    public void setObjectInteraction(MGBaseObject inObj, Action<MGUIInteraction> inHandler, MGUIInteraction.interactionPhase inPhase, float inHitScale, string stringVal = null)
    {
        MGUIInteraction tInteraction = new MGUIInteraction();
        tInteraction.parentObj = inObj;
        tInteraction.handler = inHandler;
        tInteraction.phase = inPhase;
        tInteraction.hitScale = inHitScale;
        tInteraction.stringVal = stringVal;
        _interactions.Add(tInteraction);
    }

    // Hands the touch to every shown object whose box, its half size times its hit scale, holds the point.
    bool dispatch(Vector3 inScreenPosition, MGUIInteraction.interactionPhase inPhase)
    {
        // Pixels, origin bottom left, become centred UI units: on 720 by 1280, tUnits = 2048 /
        // 1280 = 1.6, so (360, 640) maps to (0, 0).
        float tUnits = topBorder * 2.0F / Screen.height;
        float tX = (inScreenPosition.x - Screen.width * 0.5F) * tUnits;
        float tY = (inScreenPosition.y - Screen.height * 0.5F) * tUnits;
        bool tHit = false;
        // Loops over a copy, so a handler may add interactions or close the screen, which clears
        // the list, in mid-loop.
        foreach (MGUIInteraction tInteraction in _interactions.ToArray())
        {
            MGBaseObject tObj = tInteraction.parentObj;
            // Skips null, destroyed and hidden objects and interactions of the other phase (all
            // matches both); hitScale 1.5 widens the box by half. Every match runs, not only the
            // topmost.
            if (tObj != null && tObj.gameObject.activeInHierarchy && (tInteraction.phase == MGUIInteraction.interactionPhase.all || tInteraction.phase == inPhase)
                && Mathf.Abs(tX - tObj.x) <= tObj.w2 * tInteraction.hitScale && Mathf.Abs(tY - tObj.y) <= tObj.h2 * tInteraction.hitScale)
            {
                tInteraction.currentPhase = inPhase;
                tInteraction.handler(tInteraction);
                tHit = true;
            }
        }
        return tHit;
    }

    public virtual bool handleDown(int tID, Vector3 tPosition)
    {
        return dispatch(tPosition, MGUIInteraction.interactionPhase.down);
    }

    /// <summary>
    /// Moves are never dispatched, so an interaction with phase all fires only on down and up.
    /// </summary>
    public virtual bool handleMoved(Vector3 tVec, int tID, Vector3 tPosition)
    {
        return false;
    }

    public virtual bool handleUp(int tID, Vector3 tPosition)
    {
        return dispatch(tPosition, MGUIInteraction.interactionPhase.up);
    }

    public void ScaleTextFitObject(MGTextField inText, MGBaseObject inObj, float inWidthShare, float inHeightShare)
    {
        ScaleTextFitObject(inText, inObj.w * inWidthShare, inObj.h * inHeightShare);
    }

    public void ScaleTextFitObject(MGTextField inText, float inMaxWidth, float inMaxHeight)
    {
        inText.s = 1.0F;
        // The scale never goes above 1: text 500 by 80 in a 250 by 100 box gets min(1, min(0.5,
        // 1.25)) = 0.5.
        inText.s = Mathf.Min(1.0F, Mathf.Min(inMaxWidth / inText.w, inMaxHeight / inText.h));
    }

    // Fades: each object moves to its colour at its max alpha; new objects wait, clear, until prepAnim starts them.
    Fade fadeOf(MGBaseObject inObj)
    {
        // An object without a fade gets the default one, white and settled, so changing its alpha
        // also turns its colour white.
        if (!_fades.ContainsKey(inObj))
        {
            _fades[inObj] = new Fade();
        }
        return _fades[inObj];
    }

    void applyFade(MGBaseObject inObj, Fade inFade)
    {
        Color tColor = inFade.color;
        // Colour alpha 1, maxAlpha 0.5 and progress 0.5 give 0.25; a waiting fade gives 0.
        tColor.a *= inFade.maxAlpha * Mathf.Clamp(inFade.progress, 0.0F, 1.0F);
        if (inObj is MGTextField tField)
        {
            tField.setColor(tColor);
        }
        else
        {
            MGMeshUtil.setMeshColor(inObj, tColor, false, false);
        }
    }

    public void changeMaxAlphaOnObj(MGBaseObject inObj, float inAlpha)
    {
        fadeOf(inObj).maxAlpha = inAlpha;
        applyFade(inObj, fadeOf(inObj));
    }

    public void changeTargetFadeColorOnObj(MGBaseObject inObj, Color inColor)
    {
        fadeOf(inObj).color = inColor;
        applyFade(inObj, fadeOf(inObj));
    }

    public void prepAnim(bool inRestartAll)
    {
        // A restart fades every object in again from transparent; otherwise only waiting fades
        // start and settled ones stay as they are.
        foreach (Fade tFade in _fades.Values)
        {
            if (inRestartAll || tFade.progress < 0.0F)
            {
                tFade.progress = 0.0F;
            }
        }
    }

    public override void Update()
    {
        foreach (KeyValuePair<MGBaseObject, Fade> kv in _fades)
        {
            if (kv.Value.progress >= 0.0F && kv.Value.progress < 1.0F)
            {
                // Four a second: at 60 frames a second each frame adds about 0.067, so a fade
                // takes 15 frames, and Min stops it at 1.
                kv.Value.progress = Mathf.Min(kv.Value.progress + MGTime.deltaTime * 4.0F, 1.0F);
                applyFade(kv.Key, kv.Value);
            }
        }
    }
}
