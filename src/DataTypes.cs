/// <summary>
/// Plain holders for a leaderboard's Android ID and for a piece of copy, an ID with its text; a
/// Copy turns into its text wherever a string is expected.
/// </summary>
public class DataTypes
{
    public class Leaderboard
    {
        public string androidID;

        public Leaderboard(string inAndroidID)
        {
            androidID = inAndroidID;
        }
    }

    public class Copy
    {
        public string id;
        public string text;

        public Copy(string inID, string inText)
        {
            id = inID;
            text = inText;
        }

        public static implicit operator string(Copy copy)
        {
            return copy.text;
        }
    }
}
