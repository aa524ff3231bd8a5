/*
 * Tests the static MGGameServices layer over stubbed Google Play classes: sign-in, sending or
 * queueing scores and achievements, loading daily and all-time bests, printing the show calls, and
 * remembering achievements already on the server. The constructor clears prefs, replaces the
 * connection and manager instances and disconnects, so each test starts signed out with empty
 * boards.
 */
using System;
using UnityEngine;
using Xunit;
using static MGGameServices;

public class MGGameServicesTests
{
    /// <summary>
    /// The one leaderboard id registered by init and used for every submit.
    /// </summary>
    static readonly string d = Data.leaderboard.distance.androidID;
    int fired;

    public MGGameServicesTests()
    {
        PlayerPrefs.DeleteAll();
        // These tests use an answer of 0 for a sign-in that succeeds, as the isReady checks show.
        GooglePlayConnection.answer = 0;
        GooglePlayConnection.Instance = new GooglePlayConnection();
        GooglePlayManager.Instance = new GooglePlayManager();
        GooglePlayConnection.Instance.Disconnect();
        AndroidPopUp.open = null;
    }

    static void init(GP_ConnectionResultCode a)
    {
        GooglePlayConnection.answer = a;
        Initialize(new[] { d });
    }

    static long[] sent()
    {
        // Scores sent so far to the registered board, or none if the board doesn't exist yet.
        return (GooglePlayManager.Instance.GetLeaderBoard(d) ?? new GPLeaderBoard()).sent.ConvertAll(s => s.LongScore).ToArray();
    }

    static void best(string id, int day, int all, string p, string allP)
    {
        Assert.Equal(day, GetDailyBest(id));
        Assert.Equal(all, GetAllTimeBest(id));
        Assert.Equal(p, GetDailyBestPlayer(id));
        Assert.Equal(allP, GetAllTimeBestPlayer(id));
    }

    [Fact]
    public void InitializeSignsInUnlessASignInWasCancelled()
    {
        SignedIn h = () => fired++;
        OnSignedIn += h;
        init(0);
        OnSignedIn -= h;
        Assert.True(isReady && fired > 0);

        // A cancelled sign-in turns automatic login off, so a later Initialize stays signed out
        // even when the stub would succeed.
        init(GP_ConnectionResultCode.CANCELED);
        Assert.False(GE_GameSettings.autoLoginGooglePlay);
        init(0);
        Assert.False(isReady);
    }

    [Fact]
    public void SignedInSendsAtOnceAndToggleLoginSwitches()
    {
        // When signed in, scores and achievements go out at once and in call order. ToggleLogin
        // then signs out and back in.
        init(0);
        SubmitScore(120, d);
        SubmitScore(80, d);
        SubmitAchievement(100.0F, "a1");
        SetAchievement("a2");
        Assert.Equal(new long[] { 120, 80 }, sent());
        Assert.Equal(new[] { "a1", "a2" }, GooglePlayManager.Instance.Achievements);
        ToggleLogin();
        Assert.False(isReady);
        ToggleLogin();
        Assert.True(isReady);
    }

    [Fact]
    public void QueueIsSentInOrderOnceASignInSucceeds()
    {
        // While signed out, the scores and achievements are held back. A toggle that is still
        // cancelled sends nothing. Once sign-in succeeds, all of them arrive in their original
        // order.
        init(GP_ConnectionResultCode.CANCELED);
        SubmitScore(5, d);
        SetAchievement("a1", false);
        SubmitScore(7, d);
        SubmitAchievement(100.0F, "a2");
        ToggleLogin();
        Assert.Equal(new long[0], sent());
        Assert.Empty(GooglePlayManager.Instance.Achievements);

        GooglePlayConnection.answer = 0;
        ToggleLogin();
        ToggleLogin();
        ToggleLogin();
        Assert.Equal(new long[] { 5, 7 }, sent());
        Assert.Equal(new[] { "a1", "a2" }, GooglePlayManager.Instance.Achievements);
    }

    [Fact]
    public void RefreshLoadsTheBestScoreAndPlayer()
    {
        LeaderboardsLoaded h = () => fired++;
        init(0);
        SubmitScore(200, d);
        SubmitScore(300, d);
        OnLeaderboardsLoaded += h;
        RefreshAllLeaderboards();
        OnLeaderboardsLoaded -= h;
        Assert.True(fired > 0);
        best(d, 300, 300, "Player", "Player");
    }

    [Fact]
    public void EarlierDaysCountForAllTimeOnly()
    {
        init(0);
        SubmitScore(300, d);
        SubmitScore(50, "x");
        // Adds yesterday's score of 900 by another player straight to the board. It counts for the
        // all-time best only, while the daily best stays 300.
        GooglePlayManager.Instance.GetLeaderBoard(d).sent.Add(new GPScore
        {
            Player = new GooglePlayer { name = "Ann" }, LongScore = 900, Time = DateTime.Today.AddDays(-1)
        });
        LoadScores(d);
        LoadScores("x");
        best(d, 300, 900, "Player", "Ann");
        // A board never registered, and an empty id, give zero scores and empty names.
        best("x", 0, 0, "", "");
        best("", 0, 0, "", "");
    }

    [Fact]
    public void ShowCallsReachGooglePlay()
    {
        init(0);
        SubmitScore(300, d);
        SetAchievement("a1");
        // The show calls print to the console, so output is captured to check that each one names
        // the board or the achievement.
        System.IO.TextWriter o = Console.Out, w = new System.IO.StringWriter();
        Console.SetOut(w);
        ShowLeaderboard(d);
        ShowLeaderboards();
        ShowAchievemnts();
        Console.SetOut(o);
        string s = w.ToString();
        Assert.Contains("leaderboard " + d + ":", s);
        Assert.Contains("leaderboards: " + d, s);
        Assert.Contains("achievements: a1", s);
    }

    [Fact]
    public void AchievementCompleteOnServerIsRemembered()
    {
        // Needs no sign-in. Each id is remembered on its own.
        Assert.False(IsAchievementAlreadyOnServer("a1"));
        SetAchievementCompleteOnServer("a1");
        Assert.True(IsAchievementAlreadyOnServer("a1"));
        Assert.False(IsAchievementAlreadyOnServer("a2"));
    }
}
