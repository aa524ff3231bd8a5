using UnityEngine;
using System.Collections.Generic;

public class QueuedScore
{
    public int score;
    public string id = string.Empty;
}

public class QueuedAchievement
{
    public float val;
    public string id = string.Empty;
    public bool showBanner = true;
}

/////////////////////////////////////////
public class MGGameServices
{
    #region Public
 
    /// <summary>
    /// These queues hold scores and achievements submitted while not connected. They are replayed
    /// and cleared on each successful connection.
    /// </summary>
    private static List<QueuedScore> _queuedScores = new List<QueuedScore>();
    private static List<QueuedAchievement> _queuedAchievements = new List<QueuedAchievement>();
    
    public delegate void SignedIn();
    public static event SignedIn OnSignedIn;

    public delegate void LeaderboardsLoaded();
    public static event LeaderboardsLoaded OnLeaderboardsLoaded;

    public static bool leaderboardLoaded = false;

    // Just call initialize from your startup script, passing in your leaderboard IDs
    // Also, the reason that there are two versions of each of these functions (without IDs and with) is
    // because we want to be able to set our leaderboard ids ONCE then be able to call these functions from 
    // anywhere in our game.
    public static void Initialize()
    {
        // The parameterless overload does nothing until a call with IDs has stored them.
        if(leaderboardIDs != null)
            Initialize(leaderboardIDs);
    }


    // Just call initialize from your startup script, passing in your leaderboard IDs
	// Also, the reason that there are two versions of each of these functions (without IDs and with) is
	// because we want to be able to set our leaderboard ids ONCE then be able to call these functions from 
    // anywhere in our game.
    public static void Initialize(string[] leaderboardIDs)
    {
		Debug.Log("MGGS: Initialize ");

        // This reads leaderboardIDs.Length, so a null array throws here. Each call adds the
        // platform handlers again, so they run once per Initialize.
        InitializeAndroid(leaderboardIDs);

		// The cached bests exist only after Initialize. The getters below throw on a null
		// dictionary before that, and calling Initialize again discards the cached values.
		dailyBests = new Dictionary<string, long>();
		dailyBestPlayers = new Dictionary<string, string>();
		allTimeBests = new Dictionary<string, long>();
		allTimeBestPlayers = new Dictionary<string, string>();

		Debug.Log("MGGS: refresh leaderboards ");
        MGGameServices.leaderboardIDs = leaderboardIDs;

        Debug.Log("MGGS: initialize complete ");
    }


    // Refreshing the leaderboards will load the best score players for today and all time
    // these values will be accessible with the functions below
    public static void RefreshAllLeaderboards()
    {
        if (leaderboardIDs != null)
        {
            foreach (string lid in leaderboardIDs)
                LoadScores(lid);
        }
    }


    // If it is ready, it's just connected to a system like game center or google play.
    // It doesn't mean that the user is logged in.
    public static bool isReady
    {
        get
        {
            // This reflects only the Google Play connection state.
            return isReadyAndroid;
	    }
    }

	/// <summary>
	/// Submits the score to the current game service system
	/// I turned score into an int for simplicity's sake.  If anyone needs to get more granular, we can always
	/// overload this function to take in a float for the score.
	/// </summary>
	/// <param name="score">Score.  Must be an Integer value</param>
	/// <param name="id">The leaderboard ID</param>
	public static void SubmitScore(int score, string id)
    {
        Debug.Log("submit score > id: " + id + " score: " + score);
        
        // There is no de-duplication, so every submission made while offline is replayed.
        if (!isReady)
        {
            QueuedScore qs = new QueuedScore();
            qs.id = id;
            qs.score = score;
            _queuedScores.Add(qs);
            return;
        }

        Debug.Log("----- is ready");
        SubmitScoreAndroid(score, id);
    }

    // Load a specific leaderboard
    public static void LoadScores(string id)
    {
        LoadScoresAndroid(id);
    }


	// Show the leaderboard UI for a specific leaderboard
    public static void ShowLeaderboard(string id)
    {
        ShowLeaderboardAndroid(id);
    }


	// Show the platform leaderboards UI
    public static void ShowLeaderboards()
    {
        ShowLeaderboardsAndroid();
    }


	// Show the achievements UI
    public static void ShowAchievemnts()
    {
        ShowAchievementsAndroid();
    }


    // After LoadScores() is called, the DailyBest and DailyBestPlayer will be loaded
    // with the values from the server
	public static int GetDailyBest(string leaderboardID)
	{
		// A null or empty ID returns 0. Reading an unknown ID inserts a 0 entry. The long score is
		// cast to int without a check, so values above int.MaxValue wrap.
		if(leaderboardID != null && leaderboardID.Length > 0)
		{
			if(!dailyBests.ContainsKey(leaderboardID))
				dailyBests[leaderboardID] = 0;

			return (int)dailyBests[leaderboardID];
		}
		else
		{
			return 0;
		}
	}

	public static int GetAllTimeBest(string leaderboardID)
	{
		if(leaderboardID != null && leaderboardID.Length > 0)
		{
			if(!allTimeBests.ContainsKey(leaderboardID))
				allTimeBests[leaderboardID] = 0;

			return (int)allTimeBests[leaderboardID];
		}
		else
		{
			return 0;
		}
	}
	
	public static string GetDailyBestPlayer(string leaderboardID)
	{
		if(leaderboardID != null && leaderboardID.Length > 0)
		{
			if (!dailyBestPlayers.ContainsKey(leaderboardID))
				dailyBestPlayers[leaderboardID] = string.Empty;
			
			return dailyBestPlayers[leaderboardID];
		}
		else
		{
			return string.Empty;
		}
	}

    public static string GetAllTimeBestPlayer(string leaderboardID)
    {
        if (leaderboardID != null && leaderboardID.Length > 0)
        {
            if (!allTimeBestPlayers.ContainsKey(leaderboardID))
                allTimeBestPlayers[leaderboardID] = string.Empty;

            return allTimeBestPlayers[leaderboardID];
        }
        else
        {
            return string.Empty;
        }
    }


    // Submit a specific amount of achievement to a platform
    public static void SubmitAchievement(float val, string id, bool showBanner = true)
    {
        if (!isReady)
        {
            QueuedAchievement qa = new QueuedAchievement();
            qa.id = id;
            qa.val = val;
            qa.showBanner = showBanner;
            _queuedAchievements.Add(qa);
            return;
        }

        SubmitAchievementAndroid(val, id, showBanner);
    }

    public static bool IsAchievementAlreadyOnServer(string id)
    {
        // This reads a local flag only, under the key "ach_" + id, where 100 means complete. No
        // server is consulted.
        float serverValue = MGLocalStorage.getFloat("ach_" + id, 0f);
        return serverValue >= 100f;
    }

    public static void SetAchievementCompleteOnServer(string id)
    {
        MGLocalStorage.setFloat("ach_" + id, 100);
    }

    // Set the achievement to 100%
    public static void SetAchievement(string id, bool showBanner = true)
    {
        // 100 stands for a fully complete achievement.
        SubmitAchievement(100, id, showBanner);
    }

    public static void ToggleLogin()
    {
        if (isReady)
        {
            // When connected this disconnects; otherwise it starts a connection.
            GooglePlayConnection.Instance.Disconnect();
        }
        else
        {
            GooglePlayConnection.Instance.Connect();
        }
    }
    #endregion


    #region Private
    private static string[] leaderboardIDs = null;
    
    private static Dictionary<string, long> dailyBests;
    private static Dictionary<string, string> dailyBestPlayers;
    private static Dictionary<string, long> allTimeBests;
    private static Dictionary<string, string> allTimeBestPlayers;

    #endregion
    
    #region Android Stuff

    private static void InitializeAndroid(string[] leaderboardIDs)
    {
        Debug.Log("Initialize Android: " + leaderboardIDs.Length);

        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
        GooglePlayManager.ActionScoresListLoaded += OnScoresListLoadedAndroid;

        // The setting turns true after any successful connection and false only when the user
        // cancels.
        if (GE_GameSettings.autoLoginGooglePlay)
        {
            GooglePlayConnection.Instance.Connect();
            GooglePlayManager.Instance.LoadAchievements();
        }
    }

    private static bool isReadyAndroid
    {
        get
        {
            return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        }
    }

    private static void SubmitScoreAndroid(int score, string id)
    {
        GooglePlayManager.Instance.SubmitScoreById(id, score);
    }

    private static void ShowLeaderboardAndroid(string id)
    {
        GooglePlayManager.Instance.ShowLeaderBoardById(id);
    }

    private static void ShowLeaderboardsAndroid()
    {
        GooglePlayManager.Instance.ShowLeaderBoardsUI();
    }

    private static void ShowAchievementsAndroid()
    {
        GooglePlayManager.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// On Android the achievement is unlocked outright; val and showBanner are ignored.
    /// </summary>
    private static void SubmitAchievementAndroid(float val, string id, bool showBanner)
    {
        GooglePlayManager.Instance.UnlockAchievementById(id);
    }

    private static void LoadScoresAndroid(string id)
    {
        // This asks for the single top global score for today and for all time. Each response
        // triggers the loaded handler, which rescans every board and raises OnLeaderboardsLoaded.
        GooglePlayManager.Instance.LoadTopScores(id, GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL, 1);
        GooglePlayManager.Instance.LoadTopScores(id, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 1);
        
    }

    /// <summary>
    /// The result argument is not inspected. The cache is keyed by each leaderboard's androidID, so
    /// the getters must be called with those same IDs.
    /// </summary>
    private static void OnScoresListLoadedAndroid(GP_LeaderboardResult result)
    {
        // get any best scores that we have loaded
        foreach (DataTypes.Leaderboard l in Data.leaderboard)
        {

            if (l == Data.leaderboard.none) continue;

            string id = l.androidID;
            GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard(id);
            if (board != null)
            {
                List<GPScore> todayScores = board.GetScoresList(GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL);
                if (todayScores != null && todayScores.Count > 0)
                {
                    GPScore todayScore = todayScores[0];
                    if (!dailyBestPlayers.ContainsKey(id))
                        dailyBestPlayers.Add(id, string.Empty);

                    if (!dailyBests.ContainsKey(id))
                        dailyBests.Add(id, 0);

                    dailyBestPlayers[id] = todayScore.Player.name;
                    dailyBests[id] = todayScore.LongScore;


                }

                List<GPScore> allTimeScores = board.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
                if (allTimeScores != null && allTimeScores.Count > 0)
                {
                    GPScore allTimeScore = allTimeScores[0];
                    if (!allTimeBestPlayers.ContainsKey(id))
                        allTimeBestPlayers.Add(id, string.Empty);

                    if (!allTimeBests.ContainsKey(id))
                        allTimeBests.Add(id, 0);

                    allTimeBestPlayers[id] = allTimeScore.Player.name;
                    allTimeBests[id] = allTimeScore.LongScore;

                }
            }
        }

        // Let everyone know if it's loaded
        if (OnLeaderboardsLoaded != null)
            OnLeaderboardsLoaded();
    }

    private static void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("AUTO LOGIN ENABLED");
            GE_GameSettings.autoLoginGooglePlay = true;

            // The queues are replayed in submission order and emptied only on success.
            foreach (QueuedScore qs in _queuedScores)
                SubmitScoreAndroid(qs.score, qs.id);
            foreach (QueuedAchievement qa in _queuedAchievements)
                SubmitAchievementAndroid(qa.val, qa.id, qa.showBanner);
            _queuedScores.Clear();
            _queuedAchievements.Clear();
        }
        else
        {
            Debug.Log("Cnnection failed with code: " + result.code.ToString());
            // Only a user cancel turns auto-login off; other failure codes leave it unchanged.
            if (result.code == GP_ConnectionResultCode.CANCELED)
            {
                Debug.Log("AUTO LOGIN DISABLED");
                GE_GameSettings.autoLoginGooglePlay = false;
            }
        }
       
        // This fires on both success and failure, so listeners should check isReady.
        if (OnSignedIn != null)
            OnSignedIn();
    }

    // We don't need this at the moment b/c we're already getting all of that info from
    // the leaderboard scores
    private static void OnAchievementsLoaded(GooglePlayResult result)
    {
        // The handler removes itself after the first result, so only the first load is logged per
        // subscription.
        GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;

        if (result.IsSucceeded)
        {
            Debug.Log ("Total Achievements loaded:" + GooglePlayManager.Instance.Achievements.Count.ToString ());
        }
        else
        { 
            Debug.Log("Achievements Loaded error: " + result.Message);
        }
    }
    #endregion

}
