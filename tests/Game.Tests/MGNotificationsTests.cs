/*
 * Tests MGNotifications: asking for notification permission by dialog, the rate-me dialog and its
 * answers, telling whether a notification launched the app, and scheduling and clearing
 * notifications, toasts, popups and copy. The constructor clears prefs, puts the last rating
 * request two days back, installs a fresh notification manager with no launch notification, and
 * records OnAppLoaded's flag in opened.
 */
using System;
using UnityEngine;
using Xunit;
using static AndroidDialogResult;
using static MGNotifications;

public class MGNotificationsTests
{
    int runs;
    bool? opened;

    public MGNotificationsTests()
    {
        clear();
        AndroidNotificationManager.Instance = new AndroidNotificationManager();
        AndroidNotificationManager.launchNotificationId = -1;
        didOpenFromNotification = false;
        OnAppLoaded = b => opened = b;
        AndroidPopUp.open = null;
    }

    static void clear()
    {
        PlayerPrefs.DeleteAll();
        // Starts the time since the last rating request at two days.
        PlayerPrefs.SetString("lastTimeAskedRating", DateTime.Now.AddDays(-2).ToString());
    }

    void ask(AndroidDialogResult? answer)
    {
        // Each call counts a run if TryInitialize runs the action. A non-null answer is then given
        // to the open popup.
        TryInitialize(() => runs++);
        if (answer != null)
        {
            AndroidPopUp.Answer(answer.Value);
        }
    }

    [Fact]
    public void YesAllowsInitializesAndRunsTheAction()
    {
        // YES allows notifications and runs the action once, and no notification opened the app.
        // The next call shows no popup and runs the action straight away.
        ask(YES);
        Assert.True(isNotificationsAllowed && opened == false);
        Assert.Equal(1, runs);
        ask(null);
        Assert.Null(AndroidPopUp.open);
        Assert.Equal(2, runs);
    }

    [Fact]
    public void NoDeniesForGoodAndTwoAsksAreTheLimit()
    {
        // NO denies for good: the action doesn't run and no further popup appears. After a reset,
        // two unanswered asks leave the action unrun and the third runs it.
        ask(NO);
        Assert.True(deniedNotifications && !isNotificationsAllowed && runs == 0);
        ask(null);
        Assert.Null(AndroidPopUp.open);

        clear();
        runs = 0;
        ask(null);
        ask(null);
        Assert.Equal(0, runs);
        ask(null);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void RemindKeepsAskingAndStampsTheTime()
    {
        // No rating popup appears before notifications are answered. After YES, REMIND keeps
        // rating allowed, counts one request and stamps the current time.
        TryRateMe();
        Assert.Null(AndroidPopUp.open);
        ask(YES);
        TryRateMe();
        AndroidPopUp.Answer(REMIND);
        Assert.True(GE_GameSettings.allowedToAskRating && GE_GameSettings.timesAskedRating == 1);
        Assert.InRange(timeSinceLastAsked.TotalSeconds, 0, 2);
    }

    [Fact]
    public void RatedNoAndDeclinedStopTheAsking()
    {
        // RATED, NO and DECLINED each stop both rating flags and stamp the time.
        foreach (var r in new[] { RATED, NO, DECLINED })
        {
            clear();
            ask(NO);
            TryRateMe();
            AndroidPopUp.Answer(r);
            Assert.False(GE_GameSettings.allowedToAskRating || GE_GameSettings.canAskRating);
            Assert.InRange(timeSinceLastAsked.TotalSeconds, 0, 2);
        }
    }

    [Fact]
    public void InitializeTellsIfANotificationOpenedTheApp()
    {
        Initialize();
        Assert.False(opened);
        AndroidNotificationManager.Instance = new AndroidNotificationManager();
        // A launch notification id of 3 makes Initialize report that a notification opened the
        // app.
        AndroidNotificationManager.launchNotificationId = 3;
        Initialize();
        Assert.True(opened);
    }

    [Fact]
    public void NotificationsAreScheduledClearedAndShown()
    {
        SetNotification("A", "a", 60);
        SetNotification("B", "b", 3600);
        var s = AndroidNotificationManager.Instance.scheduled;
        Assert.Equal("Aa Bb", s[0].title + s[0].message + " " + s[1].title + s[1].message);
        // The second notification is due 3600 s ahead. The 3598 lower bound allows for time
        // passing during the test.
        Assert.InRange((s[1].time - DateTime.Now).TotalSeconds, 3598, 3600);
        System.IO.TextWriter o = Console.Out, w = new System.IO.StringWriter();
        Console.SetOut(w);
        ClearNotifications();
        ShowToast("Hi", 2);
        Console.SetOut(o);
        ShowOSNativePopup("T", "t");
        Assert.Empty(s);
        Assert.Contains("Toast: Hi", w.ToString());
        Assert.IsType<AndroidMessage>(AndroidPopUp.open);
        // Title copy comes from Data.copy entries 0 to 1, and the subtitle from entries 2 to 3.
        Assert.Contains(GetNewCarNotificationCopy(), new string[] { Data.copy[0], Data.copy[1] });
        Assert.Contains(GetNewCarNotificationCopySubtitle(), new string[] { Data.copy[2], Data.copy[3] });
    }
}
