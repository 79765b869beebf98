/// <summary>
/// A four-item options menu pushed onto the ScreenManager stack. Input moves the selection and B
/// goes back. onAction opens Controls, Settings or Credits on top with a 10-frame transition, while
/// "Screen Saver" hides the menu until B or Start is pressed. The menu draws through the
/// MainMenuScreen at stack index 1 and plays its sounds through the shared gameplay screen.
/// </summary>
public class OptionsMenuScreen : Screen, MenuHandler
{
    private MenuManager _mm = new MenuManager();
    public override void loadContent()
    {
        _mm.MenuHandler = this;
        _mm.add("Controls");
        _mm.add("Settings");
        _mm.add("Screen Saver");
        _mm.add("Credits");
    }
    public override void unloadContent()
    {
    }
    public override void input()
    {
        // Input reaches this screen only while it is the top of the stack. While it is hidden,
        // ScreenManager skips drawing it, and B or Start only makes it visible again.
        if (Visible)
        {
            _mm.input(Manager.InputManager);
            if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B))
            {
                Manager.Remove(this, 10);
            }
        }
        else
        {
            if (
                Manager.InputManager.isKeyDownEvent(InputManager.KEY_B) ||
                Manager.InputManager.isKeyDownEvent(InputManager.KEY_START) )
            {
                Visible = true;
            }
        }
        {
            // Runs on every input pass, whether the menu is hidden or not.
            var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
            gs.playSong(false);
        }
    }
    public override void update(float transition)
    {
    }
    public override void draw(float transition)
    {
        var ms = (MainMenuScreen)Manager.Screens[1];
        ms.drawMenu(transition, "Options", _mm, false, null, null, "Select", "Back");
    }
    public override void onBeginTransitionIn()
    {
        Enabled = true;
        Visible = true;
        var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
        gs.playSoundEffect(MainMenuScreen.SND_SCREEN);
    }
    public override void onEndTransitionOut()
    {
        Enabled = false;
        Visible = false;
    }
    public void onSelectedIndexChanged(int oldSelectedIndex)
    {
        var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
        gs.playSoundEffect(MainMenuScreen.SND_MENU_NAV);
    }
    public void onAction()
    {
        var item = _mm.Items[_mm.SelectedIndex];
        // Items are matched by label, so these strings must equal the ones added in loadContent.
        if (item == "Controls")
        {
            Manager.Add(
                new ControlsScreen(),
                10);
        }
        else if (item == "Settings")
        {
            Manager.Add(
                new SettingsScreen(),
                10);
        }
        else if (item == "Screen Saver")
        {
            Visible = false;
        }
        else if (item == "Credits")
        {
            Manager.Add(new CreditsScreen(), 10);
        }
    }
}
