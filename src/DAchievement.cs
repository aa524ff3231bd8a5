/// <summary>
/// Wraps an achievement ID so it can be passed wherever a string is expected.
/// </summary>
public class DAchievement
{
    public string id;

    public DAchievement(string inID)
    {
        id = inID;
    }

    public static implicit operator string(DAchievement achievement)
    {
        return achievement.id;
    }
}
