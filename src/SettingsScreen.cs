/*
 * Screen for music and effects volume. Levels live in two static fields from 0 to 10, seeded by
 * Game's constructor. Left and Right change the selected level, apply it to MediaPlayer or
 * SoundEffect, and rebuild the labels by running loadContent again. The screen can sit over the
 * options or pause menu and checks the screen beneath it to decide how to handle music.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

public class SettingsScreen : Screen, MenuHandler
{
    private MenuManager _mm;
    private static string _bar = "IIIIIIIIII";
    public static int _volMusic = 0;
    public static int _volEffects = 0;
    public override void loadContent()
    {
        _mm = new MenuManager();
        _mm.MenuHandler = this;
        // Level n shows the first n bars, e.g. 3 gives "Music :  III", and 0 shows OFF.
        _mm.add("Music :  " + (_volMusic    != 0 ? _bar.Substring( 0, _volMusic) : "OFF"));
        _mm.add("Effects :  " + (_volEffects != 0 ? _bar.Substring( 0, _volEffects) : "OFF"));
    }
    public override void unloadContent()
    {
    }
    public override void input()
    {
        {
            var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
            // Length-2 is the screen beneath this one; when that is the pause menu, playSong is
            // not called.
            if ( !(Manager.Screens[Manager.Screens.Length-2] is PauseMenuScreen) )
                gs.playSong(false);
        }
        int delta = 0;
        _mm.input(Manager.InputManager);
        // B wins over Left and Right in the same frame, and held arrows keep stepping through
        // isKeyRepeatEvent.
        if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B))
        {
            Manager.Remove(this, 10);
        }
        else
        if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_RIGHT) || Manager.InputManager.isKeyRepeatEvent(InputManager.KEY_RIGHT))
        {
            delta = 1;
        }
        else
        if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_LEFT) || Manager.InputManager.isKeyRepeatEvent(InputManager.KEY_LEFT))
        {
            delta = -1;
        }
        if (delta != 0)
        {
            bool music = _mm.SelectedIndex == 0;
            var v = music ? _volMusic : _volEffects;
            // Steps that would leave 0..10 are ignored.
            if( 0 <= v+delta && v+delta <= 10 )
            {
                if( music )
                {
                    _volMusic += delta;
                    MediaPlayer.Volume = _volMusic/10.0f;
                    // Reaching 0 stops music, and raising the level while over the pause menu
                    // resumes playback.
                    if (_volMusic == 0)
                        MediaPlayer.Stop();
                    else
                    if( Manager.Screens[Manager.Screens.Length-2] is PauseMenuScreen )
                        MediaPlayer.Resume();
                }
                else
                {
                    _volEffects += delta;
                    SoundEffect.MasterVolume = _volEffects/10.0f;
                    var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
                    // Plays a sound at the new effects level.
                    gs.playSoundEffect(MainMenuScreen.SND_SCREEN);
                }
                // loadContent replaces _mm with a new MenuManager, so selectIndex(1) puts the
                // cursor back on the effects row.
                loadContent();
                if( !music )
                    _mm.selectIndex(1);
            }
        }
    }
    public override void update(float transition)
    {
    }
    public override void draw(float transition)
    {
        var ms = (MainMenuScreen)Manager.Screens[1];
        ms.drawMenu(transition, "Settings", _mm, false, null, null, null, "Back");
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
    /// <summary>
    /// Selecting an item does nothing; values change only with Left and Right.
    /// </summary>
    public void onAction()
    {
    }
}
