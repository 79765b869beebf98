using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

/// <summary>
/// Runs the real game, under Xvfb, with a script that presses keys through xdotool, as a
/// player does, and looks at the screen stack. The script yields the frames to wait once its
/// keys are pressed, or a cap from until(). A key goes down or up once a drawn frame, as the
/// game takes keys once a drawn frame too however many frames it updates in between, and only
/// once the game has seen the key before it, however late the X server hands it on. While the
/// game may see a key down, a drawn frame updates once, so that no slow frame repeats the key.
/// </summary>
public class GameDriver : DrawableGameComponent
{
    /// <summary>
    /// Games are kept: one that is collected or disposed makes the next crash under Xvfb.
    /// </summary>
    private static List<Concentrix.Game> _games = new List<Concentrix.Game>();

    private IEnumerator<int> _script;
    private int _wait;
    private int _frame;
    private int _due;
    /// <summary>
    /// Each press queues a down and an up. The frames count is how long the key stays down before
    /// the next event.
    /// </summary>
    private Queue<(string name, bool down, int frames)> _keys = new Queue<(string, bool, int)>();
    private Keys _key;
    private bool _keyDown;
    private int _sent;
    private Func<bool> _until;
    private TimeSpan _maxElapsed;
    private Exception _error;

    /// <summary>
    /// True once the script has run to its end; false if the game stopped before.
    /// </summary>
    public bool Finished;

    public GameDriver(Concentrix.Game game) : base(game)
    {
        _maxElapsed = game.MaxElapsedTime;
    }

    /// <summary>
    /// Starts a game, runs the script on it and rethrows what it threw.
    /// </summary>
    public static GameDriver run(Func<GameDriver, IEnumerable<int>> script)
    {
        var game = new Concentrix.Game();
        var d = new GameDriver(game);
        _games.Add(game);
        d._script = script(d).GetEnumerator();
        game.Components.Add(d);
        game.Run();
        /* a kept game's songs keep their sound sources, of which all games have 256 */
        MediaPlayer.Stop();
        foreach (var song in d.Gameplay._song)
            song.Dispose();
        if (d._error != null)
            ExceptionDispatchInfo.Capture(d._error).Throw();
        return d;
    }

    public ScreenManager Manager { get { return Game.Components.OfType<ScreenManager>().First(); } }
    public Screen[] Screens { get { return Manager.Screens; } }
    public Screen Top { get { return Screens[Screens.Length - 1]; } }
    public GameplayScreen Gameplay { get { return ((Concentrix.Game)Game)._gameplayScreen; } }
    public CtrxEngine Engine { get { return Gameplay._ge; } }

    /// <summary>
    /// Presses the keys one after another; returns the frames to wait after them.
    /// </summary>
    public int type(params string[] keys)
    {
        foreach (var key in keys)
            hold(key, 0);
        return 15;
    }

    /// <summary>
    /// Holds a key down for some frames; returns the frames to wait after it.
    /// </summary>
    public int hold(string key, int frames)
    {
        _keys.Enqueue((key, true, frames));
        _keys.Enqueue((key, false, 0));
        return 15;
    }

    /// <summary>
    /// Waits, once the keys are pressed, until the state holds, checked every frame, but at
    /// most the cap's frames; the script asserts the state after.
    /// </summary>
    public int until(Func<bool> state, int cap = 900)
    {
        _until = state;
        return cap;
    }

    /// <summary>
    /// True once the game sees the last key as it was sent, or when a generous cap has passed.
    /// </summary>
    private bool taken()
    {
        // The 300-frame cap keeps a key the game never reports from stalling the script.
        return Keyboard.GetState().IsKeyDown(_key) == _keyDown || _sent + 300 < _frame;
    }

    public override void Draw(GameTime gameTime)
    {
        if (_keys.Count != 0 && _due <= _frame && taken())
        {
            var key = _keys.Dequeue();
            // WaitForExit makes the event reach the X server before the frame it was sent on is
            // recorded.
            Process.Start("xdotool", (key.down ? "keydown " : "keyup ") + key.name).WaitForExit();
            // Keys has no Return member, so it is read as Enter. Other names parse without regard
            // to case, and an unknown name throws.
            _key = key.name == "Return" ? Keys.Enter : Enum.Parse<Keys>(key.name, true);
            _keyDown = key.down;
            _sent = _frame;
            _due = _frame + key.frames;
        }

        // While a key is down or not yet seen, each drawn frame runs a single update. Otherwise
        // the game's own catch-up limit returns.
        Game.MaxElapsedTime = _keyDown || !taken() ? Game.TargetElapsedTime : _maxElapsed;
    }

    public override void Update(GameTime gameTime)
    {
        ++_frame;

        // The script resumes only after all keys are sent, the last hold has run out and the last
        // key has been seen.
        if (_keys.Count != 0 || _frame < _due || !taken())
            return;
        // A yield of n resumes on the n-th frame that passes the check above; 0 or 1 resumes on
        // the first. The until() state can cut it short.
        if (0 < --_wait && (_until == null || !_until()))
            return;

        // The state is cleared so it cannot cut a later plain wait short.
        _until = null;
        try
        {
            if (_script.MoveNext())
                _wait = _script.Current;
            else
            {
                Finished = true;
                Game.Exit();
            }
        }
        catch (Exception e)
        {
            // The exception is kept for run to rethrow with its own stack after the game stops.
            _error = e;
            Game.Exit();
        }
    }
}
