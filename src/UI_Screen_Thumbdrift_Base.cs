/*
 * Subclasses call base.createScreenArrangement first to get the background, then add their own
 * items. The back button sits 25 units in from leftBorder and topBorder, measured from its edges
 * through w2 and h2.
 */
using UnityEngine;

// The game's screens: a background and a back button that returns to the screen opened before.
public class UI_Screen_Thumbdrift_Base : MGUIScreenBase
{
    protected MGBaseObject _bg;

    protected override void createScreenArrangement()
    {
        _bg = createSprite("gBG");
        _bg.s = topBorder * 2.0F / spriteSize;
        _bg.z = 1000.0F;
    }

    public MGButton createBackBtn()
    {
        MGButton tBtn = createLabeledButtonSprite("BACK", "gBtnBack", handleBack, string.Empty, -1, 1.0F);
        tBtn.x = leftBorder + tBtn.w2 + 25.0F;
        tBtn.y = topBorder - tBtn.h2 - 25.0F;
        return tBtn;
    }

    protected virtual void handleBack(MGUIInteraction uii)
    {
        // If no screen was opened before, back does nothing.
        if (MGMenuSystem.instance.previousScreen != null)
        {
            MGMenuSystem.instance.openUIScreen(MGMenuSystem.instance.previousScreen, string.Empty);
        }
    }
}
