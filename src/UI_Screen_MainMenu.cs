/// <summary>
/// Builds the shared base layout plus a back button, nothing else.
/// </summary>
public class UI_Screen_MainMenu : UI_Screen_Thumbdrift_Base
{
    protected override void createScreenArrangement()
    {
        base.createScreenArrangement();
        createBackBtn();
    }
}
