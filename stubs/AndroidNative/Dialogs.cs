// Stand-in for the Android plug-in's dialogs: printed on the console, answered by the host.
using System;

public enum AndroidDialogResult { RATED, REMIND, DECLINED, YES, NO }

public class AndroidPopUp
{
    public static AndroidPopUp open;
    public Action<AndroidDialogResult> ActionComplete = delegate { };

    public static void Answer(AndroidDialogResult result)
    {
        AndroidPopUp popUp = open;
        open = null;
        popUp.ActionComplete(result);
    }
}

public class AndroidDialog : AndroidPopUp
{
    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Console.WriteLine("[" + title + "] " + message);
        Console.WriteLine("  " + yes + " (YES) / " + no + " (NO)");
        AndroidDialog dialog = new AndroidDialog();
        open = dialog;
        return dialog;
    }
}

public class AndroidRateUsPopUp : AndroidPopUp
{
    public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
    {
        Console.WriteLine("[" + title + "] " + message);
        Console.WriteLine("  " + yes + " (RATED) / " + later + " (REMIND) / " + no + " (DECLINED)");
        AndroidRateUsPopUp popUp = new AndroidRateUsPopUp();
        // On RATED this stub only prints the link, where the plug-in's pop-up opens it.
        popUp.ActionComplete += result =>
        {
            if (result == AndroidDialogResult.RATED)
            {
                Console.WriteLine("Opening " + url);
            }
        };
        open = popUp;
        return popUp;
    }
}

public class AndroidMessage : AndroidPopUp
{
    public static AndroidMessage Create(string title, string message)
    {
        Console.WriteLine("[" + title + "] " + message);
        AndroidMessage popUp = new AndroidMessage();
        open = popUp;
        return popUp;
    }
}
