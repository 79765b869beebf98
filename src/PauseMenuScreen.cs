/*
 * Pause menu shown on top of the gameplay screen. Entering it pauses music, and B or "Resume Game"
 * removes it and resumes music. Controls and Settings stack above it. "Exit Game" removes the
 * pause menu, the screen under the gameplay screen and the gameplay screen itself, then resets the
 * controlling input index.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

public class PauseMenuScreen : Screen, MenuHandler
{
    private MenuManager _mm = new MenuManager();
    public override void loadContent()
    {
        _mm.MenuHandler = this;
        _mm.add("Resume Game");
        _mm.add("Controls");
        _mm.add("Settings");
        _mm.add("Exit Game");
    }
    public override void unloadContent()
    {
    }
    public override void input()
    {
        if (Visible)
        {
            _mm.input(Manager.InputManager);
            if ( Manager.InputManager.isKeyDownEvent( InputManager.KEY_B ) )
            {
                Manager.Remove( this, 10 );
                MediaPlayer.Resume();
            }
        }
    }
    public override void update(float transition)
    {
    }
    public override void draw(float transition)
    {
        var ms = (MainMenuScreen)Manager.Screens[1];
        ms.drawMenu(transition, "Paused", _mm, false, null, null, "Select", "Back");
    }
    public override void onBeginTransitionIn()
    {
        Enabled = true;
        Visible = true;
        var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
        gs.playSoundEffect(MainMenuScreen.SND_SCREEN);
        // Pauses only when this menu is the last screen. That holds when the menu is added; when
        // Controls or Settings is removed above it, the outgoing screen is still last, so music is
        // not paused again.
        if (Manager.Screens[Manager.Screens.Length-1] is PauseMenuScreen)
            MediaPlayer.Pause();
    }
    public override void onEndTransitionIn()
    {
        // Applies presence mode value 48 to every signed-in gamer once the menu is fully shown.
        for (int i=0; i != Gamer.SignedInGamers.Count; ++i)
            Gamer.SignedInGamers[i].Presence.PresenceMode = (GamerPresenceMode)48;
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
        if (item == "Resume Game")
        {
            Manager.Remove(this, 10);
            MediaPlayer.Resume();
        }
        else if (item == "Controls")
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
        else if (item == "Exit Game")
        {
            var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
            gs._paused = false;
            // Removing this menu at once leaves the gameplay screen last, so Length - 2 then names
            // the screen beneath it, which also goes at once. The gameplay screen then transitions
            // out over 10 frames.
            Manager.Remove(this, 0);
            Manager.Remove(Manager.Screens[Manager.Screens.Length - 2], 0);
            Manager.Remove(gs, 10);
            MediaPlayer.Resume();
            // Counterpart to the setControllingIndex(getLastIndex()) call made when a game starts
            // from the play mode menu.
            Manager.InputManager.setControllingIndex( -1 );
        }
    }
}
