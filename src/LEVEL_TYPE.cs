/// <summary>
/// Kinds of level that startLevel accepts; a tutorial level marks the tutorial as played.
/// </summary>
public enum LEVEL_TYPE
{
    tutorial,
}
