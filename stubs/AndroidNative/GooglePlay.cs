// Stand-in for the Android plug-in's Google Play game services: kept in memory, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

public class SA_Singleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
        set { instance = value; }
    }
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, CANCELED }

public enum GPBoardTimeSpan { TODAY, ALL_TIME }

public enum GPCollectionType { GLOBAL }

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
    public GP_ConnectionResultCode code;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;
    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static GP_ConnectionResultCode answer = GP_ConnectionResultCode.SUCCESS;

    /// <summary>
    /// Answers at once with the fixed answer field and calls ActionConnectionResultReceived before
    /// returning, whereas Google's sign-in finishes later through its own flow.
    /// </summary>
    public void Connect()
    {
        GooglePlayConnectionResult result = new GooglePlayConnectionResult();
        result.code = answer;
        result.IsSuccess = answer == GP_ConnectionResultCode.SUCCESS;
        if (result.IsSuccess)
        {
            State = GPConnectionState.STATE_CONNECTED;
            Console.WriteLine("Google Play: Player signed in.");
        }
        else
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            Console.WriteLine("Google Play: sign-in failed (" + answer + ").");
        }
        ActionConnectionResultReceived(result);
    }

    public void Disconnect()
    {
        State = GPConnectionState.STATE_DISCONNECTED;
        Console.WriteLine("Google Play: signed out.");
    }
}

public class GooglePlayer
{
    public string name;
}

public class GPScore
{
    public GooglePlayer Player;
    public long LongScore;
    public DateTime Time;
}

public class GPLeaderBoard
{
    public List<GPScore> sent = new List<GPScore>();
    public Dictionary<GPBoardTimeSpan, List<GPScore>> loaded = new Dictionary<GPBoardTimeSpan, List<GPScore>>();

    public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return loaded.ContainsKey(span) ? loaded[span] : new List<GPScore>();
    }
}

public class GooglePlayResult
{
    public bool IsSucceeded;
    public string Message;
}

public class GP_LeaderboardResult : GooglePlayResult
{
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
    public static Action<GP_LeaderboardResult> ActionScoresListLoaded = delegate { };

    public List<string> Achievements = new List<string>();
    public Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();

    private GPLeaderBoard Board(string id)
    {
        if (!boards.ContainsKey(id))
        {
            boards[id] = new GPLeaderBoard();
        }
        return boards[id];
    }

    public void SubmitScoreById(string id, long score)
    {
        GPScore s = new GPScore();
        s.Player = new GooglePlayer();
        s.Player.name = "Player";
        s.LongScore = score;
        s.Time = DateTime.Now;
        Board(id).sent.Add(s);
        Console.WriteLine("Google Play: score " + score + " sent to " + id + ".");
    }

    public void UnlockAchievementById(string id)
    {
        if (!Achievements.Contains(id))
        {
            Achievements.Add(id);
        }
        Console.WriteLine("Google Play: achievement " + id + " unlocked.");
    }

    public void LoadAchievements()
    {
        GooglePlayResult result = new GooglePlayResult();
        result.IsSucceeded = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        result.Message = result.IsSucceeded ? "ok" : "not signed in";
        ActionAchievementsLoaded(result);
    }

    /// <summary>
    /// Builds the list only from scores sent to this board while the program runs, instead of
    /// fetching them from Google's servers, so no other player ever appears; TODAY keeps scores
    /// sent since local midnight.
    /// </summary>
    public void LoadTopScores(string id, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        GPLeaderBoard board = Board(id);
        board.loaded[span] = board.sent
            .Where(s => span == GPBoardTimeSpan.ALL_TIME || s.Time >= DateTime.Today)
            .OrderByDescending(s => s.LongScore)
            .Take(maxResults)
            .ToList();
        GP_LeaderboardResult result = new GP_LeaderboardResult();
        result.IsSucceeded = true;
        result.Message = "ok";
        ActionScoresListLoaded(result);
    }

    public GPLeaderBoard GetLeaderBoard(string id)
    {
        return boards.ContainsKey(id) ? boards[id] : null;
    }

    /// <summary>
    /// Prints the top ten scores to the console, where Google Play would show its own leaderboard
    /// screen.
    /// </summary>
    public void ShowLeaderBoardById(string id)
    {
        Console.WriteLine("Google Play: leaderboard " + id + ":");
        if (boards.ContainsKey(id))
        {
            foreach (GPScore s in boards[id].sent.OrderByDescending(s => s.LongScore).Take(10))
            {
                Console.WriteLine("  " + s.Player.name + " " + s.LongScore);
            }
        }
    }

    public void ShowLeaderBoardsUI()
    {
        Console.WriteLine("Google Play: leaderboards: " + string.Join(", ", boards.Keys));
    }

    public void ShowAchievementsUI()
    {
        Console.WriteLine("Google Play: achievements: " + string.Join(", ", Achievements));
    }
}
