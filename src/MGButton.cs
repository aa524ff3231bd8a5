/// <summary>
/// A base object holding a text label and a frame number that is only stored here.
/// </summary>
public class MGButton : MGBaseObject
{
    public MGTextField label;
    public int currentFrame = 1;

    public void setCurrentFrame(int inFrame)
    {
        currentFrame = inFrame;
    }
}
