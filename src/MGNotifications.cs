/*
 * Puts Android dialog, toast, rating and local-notification plugin calls behind static methods,
 * and keeps prompt history in MGLocalStorage. TryInitialize shows a custom permission dialog until
 * the user answers or has been asked twice. A yes stores the choice, calls Initialize and runs the
 * pending action, while a no marks notifications as denied. TryRateMe opens the rating popup only
 * once the notification question has been settled, and its answer updates GE_GameSettings and
 * stores the time. Initialize asks the plugin which notification launched the app, and the
 * callback sets didOpenFromNotification and raises OnAppLoaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MGNotifications
{
    #region Fake Dialogs
    private static AndroidDialog _fakeInitializeDialogAndroid;
    private static AndroidRateUsPopUp _fakeRateDialogAndroid;
    #endregion

    #region Public
    /// <summary>
    /// Kept from TryInitialize until the permission dialog closes, and run only if the user answers
    /// yes.
    /// </summary>
    private static System.Action _actionAfterAskPermission;
    /// <summary>
    /// Starts as an empty handler, so CheckAppOpenedWithNotificationAndroid can invoke it before
    /// anyone subscribes.
    /// </summary>
    public static System.Action<bool> OnAppLoaded = (a) => { };
    private static System.Action _actionAfterAppOpenedWithNotification;

    public static bool didOpenFromNotification = false;

    /// <summary>
    /// Stored as text and parsed back; with nothing stored the getter returns the current time, so
    /// timeSinceLastAsked is about zero.
    /// </summary>
    private static DateTime lastTimeAskedRating
    {
        get{ return DateTime.Parse(MGLocalStorage.getString("lastTimeAskedRating", DateTime.Now.ToString())); }
        set { MGLocalStorage.setString("lastTimeAskedRating", value.ToString()); Debug.LogWarning("lastTimeAskedRating set " + value); }
    }

    public static TimeSpan timeSinceLastAsked
    {
       get { return DateTime.Now - lastTimeAskedRating; }
	}

    public static bool isNotificationsAllowed
    {
        get { return MGLocalStorage.getInt("notificationsOn", 0) > 0; }
        set { MGLocalStorage.setInt("notificationsOn", value ? 1 : 0); Debug.LogWarning("isNotificationsAllowed set " + value); }
    }

    public static int timesAskedForNotifications
    {
        get { return MGLocalStorage.getInt("timesAskedForNotifications", 0); }
        set { MGLocalStorage.setInt("timesAskedForNotifications", value); }
    }

    /// <summary>
    /// Set only by a no answer in the permission dialog and never cleared here; it stops
    /// TryInitialize from asking again and allows TryRateMe.
    /// </summary>
    public static bool deniedNotifications
    {
        get { return MGLocalStorage.getInt("deniedNotifications", 0) > 0; }
        set { MGLocalStorage.setInt("deniedNotifications", value ? 1 : 0);}
    }

	public static void TryInitialize(System.Action action)
	{
        Debug.Log("TryInitialize");
        
		// The counter rises each time the dialog is shown, so the dialog appears on calls made
		// with counts 0 and 1, and never once the count reaches 2.
		if (timesAskedForNotifications < 2 && !isNotificationsAllowed && !deniedNotifications)
		{

            _fakeInitializeDialogAndroid = AndroidDialog.Create(GE_CopyDeck.NotificationTitle, GE_CopyDeck.NotificationMessage, GE_CopyDeck.NotificationYes, GE_CopyDeck.NotificationNo);
            _fakeInitializeDialogAndroid.ActionComplete += OnFakeInitializeDialogCloseAndroid;

            _actionAfterAskPermission = action;

            timesAskedForNotifications++;
		}
        else
        {
            // This branch runs the action at once, even when notifications were denied.
            Debug.Log("Set notification because we've asked before");
            _actionAfterAskPermission = action;
            _actionAfterAskPermission();
        }
	}

    public static void TryRateMe()
    {
        Debug.Log("Try asking for rating");
        
		// The rating popup appears only after a no, or after at least one prompt that ended with
		// notifications allowed.
		if (deniedNotifications || (timesAskedForNotifications > 0 && isNotificationsAllowed))
		{

            _fakeRateDialogAndroid = AndroidRateUsPopUp.Create(
                GE_CopyDeck.RateTitle,
                GE_CopyDeck.RateMessage,
				"https://play.google.com/store/apps/details?id=com.example.racinggame",
				GE_CopyDeck.RateYes,
				GE_CopyDeck.RateRemind,
				GE_CopyDeck.RateNo);

            _fakeRateDialogAndroid.ActionComplete += OnFakeRateDialogCloseAndroid;
		}	
	}


    /// <summary>
    /// Each call subscribes CheckAppOpenedWithNotificationAndroid again before asking the plugin
    /// for the launch notification id.
    /// </summary>
    public static void Initialize()
    {
        InitializeAndroid();
    }

	public static void ClearNotifications()
	{
        SA_Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
        SA_Singleton<AndroidNotificationManager>.Instance.HideAllNotifications();
	}
	
	public static void SetNotification(string text, string subtitle, double seconds)
	{
        SetNotificationAndroid(text, subtitle, seconds);
	}
    #endregion

        #region Natives
    public static void ShowOSNativePopup(string title, string subtitle)
    {
        AndroidMessage.Create(title, subtitle);

    }

	// added for convenience
	public static void ShowToast( string text, int duration )
	{
        SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification(text, duration);

	}
    #endregion

     #region Android Stuff
    private static void InitializeAndroid()
    {
        SA_Singleton<AndroidNotificationManager>.Instance.OnNotificationIdLoaded += CheckAppOpenedWithNotificationAndroid;
        SA_Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
    }


    private static void CheckAppOpenedWithNotificationAndroid(int notificationID)
    {
        Debug.Log("OnNotificationIdLoaded: " + notificationID);
        // An id of -1 means the app was not launched from a notification; the flag is only ever
        // set to true, never reset.
        if (notificationID != -1)
        {
            didOpenFromNotification = true;
        }

        OnAppLoaded(didOpenFromNotification);
    }


	private static void SetNotificationAndroid(string text, string subtitle, double seconds)
	{
		BuildNotificationAndroid(text, subtitle, seconds);
	}
	
	private static void BuildNotificationAndroid(string text, string subtitle, double seconds)
	{
        // The cast truncates the delay, so 90.9 seconds schedules the notification at 90.
        SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(text, subtitle, (int)seconds);
	}


    private static void OnFakeInitializeDialogCloseAndroid(AndroidDialogResult result)
    {
        // The handler unsubscribes first, so it reacts to only one close of this dialog.
        _fakeInitializeDialogAndroid.ActionComplete -= OnFakeInitializeDialogCloseAndroid;
        AllowNotifications(result == AndroidDialogResult.YES);
    }

    private static void OnFakeRateDialogCloseAndroid(AndroidDialogResult result)
    {
        _fakeRateDialogAndroid.ActionComplete -= OnFakeRateDialogCloseAndroid;

        // Only REMIND keeps rating prompts allowed; every other result, including the default
        // value, ends them.
        if (result == AndroidDialogResult.REMIND)
            RatingDialogComplete(true);
        else if (result == default(AndroidDialogResult) || result == AndroidDialogResult.RATED)
            RatingDialogComplete(false);
        else if (result == AndroidDialogResult.NO || result == AndroidDialogResult.DECLINED)
            RatingDialogComplete(false);
        else
            RatingDialogComplete(false);
    }


    #endregion


    #region Common Stuff
    private static void AllowNotifications(bool response)
    {
        Debug.Log("Allow Notifications : " + response);
        
		if (response) 
        {
            isNotificationsAllowed = true;
            Initialize();

            if(_actionAfterAskPermission != null)
            {
            	Debug.Log("_actionAfterAskPermission 1");
                _actionAfterAskPermission();
            }
		}
        else {
            // A no sets deniedNotifications, which ends the permission prompts in TryInitialize.
            isNotificationsAllowed = false;
            deniedNotifications = true;
        }
    }

    private static void RatingDialogComplete(bool askAgain)
    {
        if (askAgain)
        {
            GE_GameSettings.allowedToAskRating = true;
        }
        else
        {
            GE_GameSettings.allowedToAskRating = false;
            // Setting 1000 and then incrementing leaves timesAskedRating at 1001 after a final
            // answer; a remind adds one to the existing count.
            GE_GameSettings.timesAskedRating = 1000;
        }

        GE_GameSettings.timesAskedRating++;
		lastTimeAskedRating = DateTime.Now;
    }

    public static string GetRandomCopyByIDTag(string id)
    {
        List<DataTypes.Copy> copies = new List<DataTypes.Copy>();
        foreach (DataTypes.Copy copy in Data.copy)
        {
            // Matching is case-insensitive and by substring, so any copy whose id contains the tag
            // is a candidate, and one is chosen at random.
            if (copy.id.ToLower().Contains(id.ToLower()))
                copies.Add(copy);
        }

        if (copies.Count > 0)
            return copies[UnityEngine.Random.Range(0, copies.Count)];

        // Returned when no copy id contains the tag.
        return "New car available";
    }


    public static string GetNewCarNotificationCopy()
    {
        return GetRandomCopyByIDTag("newcar_android_calltoaction");
    }

    public static string GetNewCarNotificationCopySubtitle()
    {
        return GetRandomCopyByIDTag("newcar_android_subtitle");
    }


    #endregion

}
