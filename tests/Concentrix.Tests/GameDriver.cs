using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;

/// <summary>
/// Runs the real game, under Xvfb, with a script that presses keys through xdotool, as a
/// player does, and looks at the screen stack. The script yields the frames to wait once its
/// keys are pressed. A key goes down or up once a drawn frame, as the game takes keys once a
/// drawn frame too however many frames it updates in between.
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
    private Queue<KeyValuePair<string, int>> _keys = new Queue<KeyValuePair<string, int>>();
    private Exception _error;

    /// <summary>
    /// True once the script has run to its end; false if the game stopped before.
    /// </summary>
    public bool Finished;

    public GameDriver(Concentrix.Game game) : base(game) { }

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
        _keys.Enqueue(new KeyValuePair<string, int>("keydown " + key, frames));
        _keys.Enqueue(new KeyValuePair<string, int>("keyup " + key, 0));
        return 15;
    }

    public override void Draw(GameTime gameTime)
    {
        if (_keys.Count == 0 || _frame < _due)
            return;

        var key = _keys.Dequeue();
        Process.Start("xdotool", key.Key).WaitForExit();
        _due = _frame + key.Value;
    }

    public override void Update(GameTime gameTime)
    {
        ++_frame;

        if (_keys.Count != 0 || _frame < _due || 0 < --_wait)
            return;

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
            _error = e;
            Game.Exit();
        }
    }
}
