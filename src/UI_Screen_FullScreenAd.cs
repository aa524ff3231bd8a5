using System;

// The ad itself is not part of the scripts: its back button goes on to the screen that asked for it.
public class UI_Screen_FullScreenAd : UI_Screen_Thumbdrift_Base
{
    public static Type followUpScreen;

    protected override void createScreenArrangement()
    {
        base.createScreenArrangement();
        createBackBtn();
    }

    protected override void handleBack(MGUIInteraction uii)
    {
        MGMenuSystem.instance.openUIScreen(followUpScreen, string.Empty);
    }
}
