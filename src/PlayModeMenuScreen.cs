/// <summary>
/// Menu of eight play modes laid out in two columns of four, each with two lines of description.
/// Choosing a mode sets it on the gameplay screen's engine, starts a new game, pushes the shared
/// gameplay screen over this menu with a 10-frame transition and sets the controlling input index.
/// B removes the menu. Drawing goes through the MainMenuScreen at stack index 1.
/// </summary>
public class PlayModeMenuScreen : Screen, MenuHandler
{
    private MenuManager _mm = new MenuManager();
    public override void loadContent()
    {
        _mm.MenuHandler = this;
        _mm.add("RingTrix");
        _mm.add("BlokTrix");
        _mm.add("RainTrix");
        _mm.add("RadTrix");
        _mm.add("CoolTrix");
        _mm.add("QuarTrix");
        _mm.add("TriTrix");
        _mm.add("ClearTrix");
    }
    public override void unloadContent()
    {
    }
    public override void input()
    {
        if (Visible)
        {
            _mm.input(Manager.InputManager);
            // Indices 0..3 form the left column and 4..7 the right, so Right and Left jump by 4
            // within the same row; e.g. BlokTrix (1) with Right becomes QuarTrix (5).
            if (_mm.SelectedIndex < 4 && Manager.InputManager.isKeyDownEvent(InputManager.KEY_RIGHT))
            {
                _mm.selectIndex(_mm.SelectedIndex + 4);
            }
            else
            if (4 <= _mm.SelectedIndex && Manager.InputManager.isKeyDownEvent(InputManager.KEY_LEFT))
            {
                _mm.selectIndex(_mm.SelectedIndex - 4);
            }
            if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B))
            {
                Manager.Remove(this, 10);
            }
        }
        {
            // Runs on every input pass, whether the menu is visible or not.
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
        // Descriptions are looked up by SelectedIndex, so _desc1 and _desc2 must keep eight
        // entries in the same order as the items.
        ms.drawMenu(transition, "Play Mode", _mm, true, _desc1[_mm.SelectedIndex], _desc2[_mm.SelectedIndex], "Select", "Back");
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
    public void onSelectedIndexChanged( int oldSelectedIndex )
    {
        var gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
        gs.playSoundEffect(MainMenuScreen.SND_MENU_NAV);
    }
    public void onAction()
    {
        var game = ((Concentrix.Game)Manager.Game);
        var gs = game._gameplayScreen;
        var ge = gs._ge;
        var item = _mm.Items[_mm.SelectedIndex];
        // In two cases the label and the engine constant have different names: QuarTrix uses
        // PLAYMODE_TETRIX and ClearTrix uses PLAYMODE_DRTRIX. If no label matches, the previous
        // mode stays and a game still starts.
        if (item == "RingTrix")        { ge.setPlayMode(CtrxEngine.PLAYMODE_RINGTRIX ); }
        else if (item == "BlokTrix")   { ge.setPlayMode(CtrxEngine.PLAYMODE_BLOKTRIX ); }
        else if (item == "RainTrix")   { ge.setPlayMode(CtrxEngine.PLAYMODE_RAINTRIX ); }
        else if (item == "RadTrix")    { ge.setPlayMode(CtrxEngine.PLAYMODE_RADTRIX  ); }
        else if (item == "CoolTrix")   { ge.setPlayMode(CtrxEngine.PLAYMODE_COOLTRIX ); }
        else if (item == "QuarTrix")   { ge.setPlayMode(CtrxEngine.PLAYMODE_TETRIX  ); }
        else if (item == "TriTrix")    { ge.setPlayMode(CtrxEngine.PLAYMODE_TRITRIX  ); }
        else if (item == "ClearTrix")  { ge.setPlayMode(CtrxEngine.PLAYMODE_DRTRIX  ); }
        gs.playSoundEffect(MainMenuScreen.SND_PLAY);
        ge.newGame();
        // Re-adding the same GameplayScreen instance runs its loadContent again and places it on
        // top. The controlling index then comes from getLastIndex.
        Manager.Add(gs, 10);
        Manager.InputManager.setControllingIndex( Manager.InputManager.getLastIndex() );
    }
    /// <summary>
    /// First description line for each mode, indexed in step with the menu items; _desc2 holds the
    /// second line.
    /// </summary>
    private string[] _desc1 =
    {
        "Move the falling multicolor rings to",
        "Move the falling multicolor tetrads to",
        "Move the falling multicolor triads to",
        "Move the falling multicolor rings to",
        "Move the falling multicolor rings to",
        "Pack the falling tetrads to form unbroken rings",
        "Pack the falling triads to form unbroken rings",
        "Move the falling dyads to destroy targets",
    };
    private string[] _desc2 =
    {
        "match 3 blocks in a row of the same color.",
        "match 3 blocks in a row of the same color.",
        "match 3 blocks in a row of the same color.",
        "match 3 blocks in a row of the same color.",
        "match 3 blocks in a row of the same color.",
        "around the complete board.",
        "around the complete board.",
        "by matching 4 in a row of the same color.",
    };
}
