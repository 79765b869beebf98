/*
 * Keeps the screens as a list with the bottom screen first and drives them each frame. Only the
 * top screen gets input, every enabled screen is updated and every visible one is drawn in list
 * order. Add and Remove start a transition timed in update frames, passing a value that runs from
 * -1 to 0 to the incoming screen and from 0 to 1 to the outgoing one. At most one transition runs
 * at a time: starting a new one finishes the running one at once, calling its end callbacks and
 * doing its pending removal. The class also owns the shared SpriteBatch, fonts and InputManager.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public class ScreenManager : DrawableGameComponent
{
    private List<Screen>        _screens = new List<Screen>();
    private InputManager        _im = new InputManager();
    private SpriteBatch         _sb;
    private SpriteFont          _fontSmall;
    private SpriteFont          _fontMedium;
    private SpriteFont          _fontLarge;
    private SpriteFont          _fontSuper;
    private int                 _frame = 0;
    private bool                _isRunningSlowly;
    public static GameTime      _gameTime;
    private bool                _transAdd = false;
    private bool                _transRemove = false;
    private int                 _transFrameBegin = -1;
    private int                 _transFrameEnd = -1;
    private float               _transProgress = 0.0f;
    private int                 _transInIndex = -1;
    private int                 _transOutIndex = -1;
    /// <summary>
    /// Returns a new array on each call, so indexes into it are a snapshot of the stack.
    /// </summary>
    public Screen[] Screens { get { return _screens.ToArray(); } }
    public InputManager InputManager { get { return _im; } }
    public SpriteBatch SpriteBatch { get { return _sb; } }
    public SpriteFont SmallFont { get { return _fontSmall; } }
    public SpriteFont MediumFont { get { return _fontMedium; } }
    public SpriteFont LargeFont { get { return _fontLarge; } }
    public SpriteFont SuperFont { get { return _fontSuper; } }
    public int Frame { get { return _frame; } }
    public bool IsRunningSlowly { get { return _isRunningSlowly; } }
    public ScreenManager(Microsoft.Xna.Framework.Game game) : base(game)
    {
    }
    protected override void LoadContent()
    {
        _sb = new SpriteBatch( GraphicsDevice );
        _fontSmall = Game.Content.Load<SpriteFont>("Fonts/small");
        _fontMedium = Game.Content.Load<SpriteFont>("Fonts/medium");
        _fontLarge = Game.Content.Load<SpriteFont>("Fonts/large");
        _fontSuper = Game.Content.Load<SpriteFont>("Fonts/super");
    }
    public override void Update( GameTime gameTime )
    {
        ++_frame;
        _gameTime = gameTime;
        if (_transAdd || _transRemove)
            _transProgress = (float)(Frame-_transFrameBegin) / (_transFrameEnd - _transFrameBegin);
        _im.update();
        var index = _screens.Count - 1;
        // During a Remove the outgoing screen is still last in the list, so input goes to the
        // screen beneath it.
        if (_transAdd || _transRemove)
        {
            if (_transOutIndex == index)
                --index;
        }
        if (0 <= index)
            _screens[index].input();
        // A screen added during the input call above is updated in this same frame. The incoming
        // screen gets -1 + progress, the outgoing one gets progress, and all others get 0.
        for (int i=0; i<_screens.Count; ++i)
        {
            var screen = _screens[i];
            if( screen.Enabled )
            {
                float transition = 0;
                if( i == _transInIndex )
                    transition = -1 + _transProgress;
                if( i == _transOutIndex )
                    transition = 0 + _transProgress;
                screen.update(transition);
            }
        }
        if (_transAdd || _transRemove)
        {
            // After this block the indices and progress are left as they are. Until the next Add
            // or Remove, the last incoming screen keeps getting 0 and the last outgoing one keeps
            // getting 1 while it remains in the list.
            if (1 <= _transProgress)
            {
                if (0 <= _transOutIndex)
                    _screens[_transOutIndex].onEndTransitionOut();
                if (0 <= _transInIndex)
                    _screens[_transInIndex].onEndTransitionIn();
                _transAdd = false;
                if (_transRemove)
                {
                    // Removal happens after onEndTransitionOut, so that callback runs while the
                    // screen is still in the list.
                    _screens.RemoveAt(_transOutIndex);
                    _transRemove = false;
                }
            }
        }
    }
    public override void Draw( GameTime gameTime )
    {
        _isRunningSlowly = gameTime.IsRunningSlowly;
        for (int i=0; i!=_screens.Count; ++i)
        {
            var screen = _screens[i];
            if( screen.Visible )
            {
                float transition = 0;
                if( i == _transInIndex )
                    transition = -1 + _transProgress;
                if( i == _transOutIndex )
                    transition = 0 + _transProgress;
                screen.draw(transition);
            }
        }
    }
    public void Add(Screen screen, int transitionFrames)
    {
        // Finishes any running transition at once, so only one is ever in progress.
        if (_transAdd || _transRemove)
        {
            if (0 <= _transOutIndex)
                _screens[_transOutIndex].onEndTransitionOut();
            if (0 <= _transInIndex)
                _screens[_transInIndex].onEndTransitionIn();
        }
        _transAdd = false;
        if (_transRemove)
        {
            _screens.RemoveAt(_transOutIndex);
            _transRemove = false;
        }
        // With 0 frames the screen is only appended and loaded: no begin callbacks are called and
        // the transition indices are left unchanged.
        if (transitionFrames != 0)
        {
            _transAdd = true;
            _transProgress = 0;
            _transFrameBegin = Frame;
            _transFrameEnd = Frame + transitionFrames;
            // The new screen will sit at the current count, and the previous top transitions out;
            // -1 means there is none.
            _transInIndex = _screens.Count;
            _transOutIndex = _transInIndex - 1;
        }
        screen.Manager = this;
        _screens.Add(screen);
        // loadContent runs on every Add, including re-adds of the same instance, and before the
        // begin callbacks.
        screen.loadContent();
        if (transitionFrames != 0)
        {
            if (0 <= _transOutIndex)
                _screens[_transOutIndex].onBeginTransitionOut();
            _screens[_transInIndex].onBeginTransitionIn();
        }
    }
    public void Remove(Screen screen, int transitionFrames)
    {
        if (_transAdd || _transRemove)
        {
            if (0 <= _transOutIndex)
                _screens[_transOutIndex].onEndTransitionOut();
            if (0 <= _transInIndex)
                _screens[_transInIndex].onEndTransitionIn();
        }
        _transAdd = false;
        if (_transRemove)
        {
            _screens.RemoveAt(_transOutIndex);
            _transRemove = false;
        }
        // With frames, the top screen is removed whatever screen is passed, and it stays in the
        // list until the transition ends, so the stack must not be empty. With 0 frames the given
        // screen is removed by reference at once.
        if (transitionFrames != 0)
        {
            _transRemove = true;
            _transProgress = 0;
            _transFrameBegin = Frame;
            _transFrameEnd = Frame + transitionFrames;
            _transOutIndex = _screens.Count - 1;
            _transInIndex = _transOutIndex - 1;
        }
        if (transitionFrames != 0)
        {
            _screens[_transOutIndex].onBeginTransitionOut();
            if (0 <= _transInIndex)
                _screens[_transInIndex].onBeginTransitionIn();
        }
        else
            _screens.Remove(screen);
    }
    /// <summary>
    /// Outlines text by drawing it in the stroke colour at the nine offsets made of -width, 0 and
    /// +width on each axis, then the fill on top; e.g. width 2 gives nine stroke draws, and width 0
    /// draws only the fill.
    /// </summary>
    public static void drawString(SpriteBatch sb, SpriteFont font, string s, Vector2 pos, Color fill, Color stroke, int width, float scale = 1)
    {
        if (width != 0)
        {
            var strokePos = new Vector2();
            for (int y = -width; y <= width; y += width)
            {
                strokePos.Y = pos.Y+y;
                for (int x = -width; x <= width; x += width)
                {
                    strokePos.X = pos.X+x;
                    sb.DrawString(font, s, strokePos, stroke, 0, Vector2.Zero, scale, SpriteEffects.None, 0.5f);
                }
            }
        }
        sb.DrawString(font, s, pos, fill, 0, Vector2.Zero, scale, SpriteEffects.None, 0.5f);
    }
}
