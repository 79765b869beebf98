using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

/// <summary>
/// This screen implements the actual game logic.
/// </summary>
public class GameplayScreen : Screen
{
    /* x/y */

    /// <summary>
    /// The x position of the board.
    /// </summary>
    public const int BOARD_X = 317;

    /// <summary>
    /// The y position of the board.
    /// </summary>
    public const int BOARD_Y = 53;

    /// <summary>
    /// The x position of the preview.
    /// </summary>
    public const int PREVIEW_X = 898;

    /// <summary>
    /// The y position of the preview.
    /// </summary>
    public const int PREVIEW_Y = 30;

    /// <summary>
    /// Offset to use when uscaling the border by a constant.
    /// </summary>
    public const int BORDER_OFFSET = 12;

    /* constants */

    /// <summary>
    /// Displayed value of the score.
    /// </summary>
    private const string STRING_SCORE = "Score";

    /// <summary>
    /// Displayed value of the level.
    /// </summary>
    private const string STRING_LEVEL = "Level";

    /// <summary>
    /// Displayed value of the remaining block count.
    /// </summary>
    private const string STRING_REMAINING_BLOCKS = "Blocks";

    /// <summary>
    /// Displayed value of the remaining line count.
    /// </summary>
    private const string STRING_REMAINING_LINES = "Rings";

    /// <summary>
    /// Displayed value of the remaining virus count.
    /// </summary>
    private const string STRING_REMAINING_VIRUSES = "Targets";

    /// <summary>
    /// The color lookup table.
    /// </summary>
    private static Color[] _clut = 
    {
        new Color(255, 0, 0),   // BLOCK_COLOR_RED
        new Color(255, 255, 0),   // BLOCK_COLOR_YELLOW
        new Color(0, 0, 255),   // BLOCK_COLOR_BLUE
        new Color(0, 255, 0),   // BLOCK_COLOR_GREEN
        new Color(0, 255, 255),   // BLOCK_COLOR_CYAN
        new Color(255, 0, 255),   // BLOCK_COLOR_MAGENTA
        new Color(255, 127, 0),   // BLOCK_COLOR_ORANGE
    };

    /// <summary>
    /// A lookup table to convert the color indices into ROYGBIV indices.
    /// </summary>
    private static int[] _clutROYGBIV = { 0, 6, 1, 3, 4, 2, 5 };

    /// <summary>
    /// Number of allowed trial levels, starting from 0.
    /// </summary>
    private static int DEMO_LEVELS = 2;

    /* member data */

    /// <summary>
    /// A random number generator.
    /// </summary>
    private Random _random = new Random();

    /// <summary>
    /// The game engine.
    /// </summary>
    public CtrxEngine _ge;

    /// <summary>
    /// Indicates whether or not the game is paused.
    /// </summary>
    public bool _paused = false;

    /// <summary>
    /// The border to the game board.
    /// </summary>
    private Texture2D _texBorderBoard;

    /// <summary>
    /// The border to the preview.
    /// </summary>
    private Texture2D _texBorderPreview;

    /// <summary>
    /// The empty game board block.
    /// </summary>
    private Texture2D _texBlocksEmpty;

    /// <summary>
    /// The empty game preview block.
    /// </summary>
    private Texture2D _texBlocksEmptyP;

    /// <summary>
    /// Block textures.
    /// </summary>
    private Texture2D[] _texBlocks = new Texture2D[7];

    /// <summary>
    /// Sound effects.
    /// </summary>
    public SoundEffect[] _snd = new SoundEffect[CtrxEngine.NUM_SOUNDS];

    /// <summary>
    /// Sound effect instances.
    /// </summary>
    public SoundEffectInstance[] _sndI = new SoundEffectInstance[CtrxEngine.NUM_SOUNDS];

    /// <summary>
    /// Second string of sound effect instances.
    /// </summary>
    public SoundEffectInstance[] _sndI2 = new SoundEffectInstance[CtrxEngine.NUM_SOUNDS];

    /// <summary>
    /// Songs.
    /// </summary>
    public Song[] _song = new Song[12];

    /// <summary>
    /// Current song index.
    /// </summary>
    public int _songIdx = -1;

    /// <summary>
    /// Menu song index.
    /// </summary>
    public int _songMenuIdx = -1;

    /// <summary>
    /// Game song index.
    /// </summary>
    public int _songGameIdx = -1;

    /// <summary>
    /// The current media state.
    /// </summary>
    public MediaState _mediaState = MediaState.Playing;

    /// <summary>
    /// Used by rotateRect().
    /// </summary>
    private Rectangle _rectDrawBlock = new Rectangle();

    /// <summary>
    /// Used by drawEmptyBoard();
    /// </summary>
    private Vector2 _vDummy1 = new Vector2();

    /// <summary>
    /// Used by drawEmptyBoard();
    /// </summary>
    private Vector2 _vDummy2 = new Vector2();

    /// <summary>
    /// Demo state from the previous input call. Demo is true in trial mode once the level index
    /// reaches DEMO_LEVELS and the game is not over; with 2 that is the third level.
    /// </summary>
    private bool _wasDemoOver;

    /// <summary>
    /// Constructor.
    /// </summary>
    public GameplayScreen() : base()
    {
        /* allocated game engine */
        _ge = new CtrxEngine();

        /* set random seed */
        _ge.setRandomSeed((int)(DateTime.Now.Ticks));

        /* [ignore] set registered status */
        _ge.setRegistered(true);
    }

    /// <summary>
    /// Overridable method for loading this screen's content.
    /// </summary>
    public override void loadContent()
    {
        // Content loads once. Later calls keep the existing textures, sounds and songs.
        if (_texBorderBoard != null) return;

        ContentManager cm = Manager.Game.Content;

        /* load textures */
        _texBorderBoard = cm.Load<Texture2D>("Textures/border_board");
        _texBorderPreview = cm.Load<Texture2D>("Textures/border_preview");
        _texBlocksEmpty = cm.Load<Texture2D>("Textures/blocks_empty");
        _texBlocksEmptyP = cm.Load<Texture2D>("Textures/blocks_empty_p");

        // Five of the seven texture slots are filled here. BLOCK_TYPE_PILLVCS is assigned in
        // onBeginTransitionIn.
        _texBlocks[CtrxEngine.BLOCK_TYPE_VIRUS] = cm.Load<Texture2D>("Textures/blocks_1");
        _texBlocks[CtrxEngine.BLOCK_TYPE_PILLHS] = cm.Load<Texture2D>("Textures/blocks_3");
        _texBlocks[CtrxEngine.BLOCK_TYPE_PILLVP] = cm.Load<Texture2D>("Textures/blocks_4");
        _texBlocks[CtrxEngine.BLOCK_TYPE_PILLHP] = cm.Load<Texture2D>("Textures/blocks_5");
        _texBlocks[CtrxEngine.BLOCK_TYPE_PILLVS] = cm.Load<Texture2D>("Textures/blocks_6");

        /* load sound effects */
        _snd[CtrxEngine.SOUND_DESTROY] = cm.Load<SoundEffect>("Audio/sfx_destroy");
        _snd[CtrxEngine.SOUND_DESTROY_TARGET] = cm.Load<SoundEffect>("Audio/sfx_destroy_target");
        _snd[CtrxEngine.SOUND_LEVEL] = cm.Load<SoundEffect>("Audio/sfx_level");
        _snd[CtrxEngine.SOUND_MOVE] = cm.Load<SoundEffect>("Audio/sfx_move");
        _snd[CtrxEngine.SOUND_ROTATE] = cm.Load<SoundEffect>("Audio/sfx_rotate");
        _snd[CtrxEngine.SOUND_SLAM] = cm.Load<SoundEffect>("Audio/sfx_slam");

        /* load music */
        _song[0] = cm.Load<Song>("Audio/Ice");
        // Slots 0 and 1 are menu songs and slots 2 to 11 are game songs. playSong relies on this
        // split and shuffles only the game slots.
        _song[1] = cm.Load<Song>("Audio/PadWorld 05");
        _song[2] = cm.Load<Song>("Audio/AnalogWorld 04");
        _song[3] = cm.Load<Song>("Audio/AnalogWorld 08");
        _song[4] = cm.Load<Song>("Audio/Anne Clarke");
        _song[5] = cm.Load<Song>("Audio/Ausfahrt");
        _song[6] = cm.Load<Song>("Audio/MC-834");
        _song[7] = cm.Load<Song>("Audio/Micronox");
        _song[8] = cm.Load<Song>("Audio/Particles");
        _song[9] = cm.Load<Song>("Audio/RhythmWorld 04");
        _song[10] = cm.Load<Song>("Audio/Schnudel Pad");
        _song[11] = cm.Load<Song>("Audio/Vince & Andy");


        /* turn off song repetition */
        MediaPlayer.IsRepeating = false;
    }

    /// <summary>
    /// Overridable method for unloading this screen's content.
    /// </summary>
    public override void unloadContent()
    {
    }


    /// <summary>
    /// Overridable method for handling user input.
    /// </summary>
    public override void input()
    {
        /* only apply demo level */
        bool demo = Guide.IsTrialMode &&
                    _ge.isStateGameOver() == false &&
                    DEMO_LEVELS <= _ge.getLevel();

        // When a purchase ends trial mode while the demo-over screen is shown, control returns to
        // the last active pad. This undoes the -1 set when the demo ended.
        if (_wasDemoOver && Guide.IsTrialMode == false)
        {
            Manager.InputManager.setControllingIndex(Manager.InputManager.getLastIndex());
        }

        // While playing, START or the disconnection of the controlling pad opens the pause menu. A
        // controlling index of -1 means no pad controls the game, so a disconnection is not
        // checked.
        InputManager im = Manager.InputManager;

        /* check for pause key; only if playing normal */
        if (_ge.isStateGameOver() == false && demo == false)
        {
            /* no demo */
            if (im.isKeyDownEvent(InputManager.KEY_START) ||
                (im.getControllingIndex() != -1 && im.isConnected(im.getControllingIndex()) == false))
            {
                /* add CR paused */
                Manager.Add(new PauseMenuScreen(), 10);
            }

            /* input for the gameplay */
            if (im.isKeyDownEvent(InputManager.KEY_LEFT) || im.isKeyRepeatEvent(InputManager.KEY_LEFT))
            {
                _ge.playerMoveLeft();
            }

            if (im.isKeyDownEvent(InputManager.KEY_RIGHT) || im.isKeyRepeatEvent(InputManager.KEY_RIGHT))
            {
                _ge.playerMoveRight();
            }

            if (im.isKeyDownEvent(InputManager.KEY_LB) || im.isKeyDownEvent(InputManager.KEY_A))
            {
                _ge.playerRotateLeft();
            }

            if (im.isKeyDownEvent(InputManager.KEY_RB) || im.isKeyDownEvent(InputManager.KEY_B))
            {
                _ge.playerRotateRight();
            }

            // A slam starts when one trigger goes down while the other is up. It ends only when a
            // release leaves neither trigger held, so rolling from one trigger to the other keeps
            // a single slam going.
            if ((im.isKeyDownEvent(InputManager.KEY_LT) && im.isKeyDown(InputManager.KEY_RT) == false) ||
                (im.isKeyDownEvent(InputManager.KEY_RT) && im.isKeyDown(InputManager.KEY_LT) == false))
            {
                _ge.playerSlamBegin();
            }

            if ((im.isKeyUpEvent(InputManager.KEY_LT) && im.isKeyDown(InputManager.KEY_RT) == false) ||
                (im.isKeyUpEvent(InputManager.KEY_RT) && im.isKeyDown(InputManager.KEY_LT) == false))
            {
                _ge.playerSlamEnd();
            }
        }
            /* check for game over or demo mode */
        else if (_ge.isDone() || demo)
        {
            /* clear controlling index */
            Manager.InputManager.setControllingIndex(-1);

            // Play again also hands control back to the last active pad.
            if (im.isKeyDownEvent(InputManager.KEY_A))
            {
                /* play again */
                _ge.newGame();

                /* restore controlling index */
                Manager.InputManager.setControllingIndex(Manager.InputManager.getLastIndex());
            }
            else if (im.isKeyDownEvent(InputManager.KEY_B))
            {
                /* main menu */
                _paused = false;
                // Removes the screen directly below this one at once, then this screen with a
                // transition.
                Manager.Remove(Manager.Screens[Manager.Screens.Length - 2], 0);
                Manager.Remove(this, 10);
            }
            else if (im.isKeyDownEvent(InputManager.KEY_X))
            {
                /* try to get the game */
                if (demo)
                {
                    /* try to buy game only if they have an unlock key */
                    int i = Manager.InputManager.getLastX();

                    // If the player given by getLastX may not buy content, CantBuyScreen explains
                    // sign-in and permissions and retries from there.
                    if (XnaUtils.canPlayerPurchaseContent((PlayerIndex)i))
                    {
                        /* show marketplace */
                        Guide.ShowMarketplace((PlayerIndex)i);
                    }
                    else
                    {
                        /* user needs unlock key */
                        Manager.Add(new CantBuyScreen(i), 10);
                    }
                }
            }
        }

        /* update */
        _wasDemoOver = demo;
    }

    /// <summary>
    /// Overridable method for updating this screen.
    /// </summary>
    /// <param name="transition">Transition amount; -1 mean transitioning out, 1 means transitioning in, 0 means fully displayed.</param>
    public override void update(float transition)
    {
        /* only apply demo level */
        bool demo = Guide.IsTrialMode &&
                    _ge.isStateGameOver() == false &&
                    DEMO_LEVELS <= _ge.getLevel();

        /* check for window deactivation */
        if (!Concentrix.Game._isActive &&
            _ge.isDone() == false && demo == false)
        {
            /* add CR paused */
            Manager.Add(new PauseMenuScreen(), 10);
        }

        /* process game logic */
        if (_paused == false && demo == false)
        {
            // The engine is frozen when demo is over as well as when paused.
            _ge.processFrame();

            /* play sounds */
            playSoundEffects();
        }

        /* play song */
        playSong(true);

        /* update presence */
        if (!_paused)
        {
            // Every signed-in gamer gets the same presence. The level is shown 1-based.
            for (int i = 0; i != Gamer.SignedInGamers.Count; ++i)
            {
                if (_ge.isDone() || demo)
                {
                    Gamer.SignedInGamers[i].Presence.PresenceMode = GamerPresenceMode.AtMenu;
                }
                else
                {
                    Gamer.SignedInGamers[i].Presence.PresenceMode = GamerPresenceMode.Level;
                    Gamer.SignedInGamers[i].Presence.PresenceValue = _ge.getLevel() + 1;
                }
            }
        }
    }

    /// <summary>
    /// Overridable method for drawing this screen.
    /// </summary>
    /// <param name="transition">Transition amount; -1 mean transitioning out, 1 means transitioning in, 0 means fully displayed.</param>
    public override void draw(float transition)
    {
        SpriteBatch sb = Manager.SpriteBatch;

        /* only apply demo level */
        bool demo = Guide.IsTrialMode &&
                    _ge.isStateGameOver() == false &&
                    DEMO_LEVELS <= _ge.getLevel();

        /* draw the empty board */
        drawEmptyBoard(transition);

        /* update happens before draw, so stop if we are no longer active and we don't need the block overlay */
        if (Enabled == false) return;

        /* draw the board */
        sb.Begin(SpriteSortMode.Immediate,
                 BlendState.AlphaBlend,
                 null, null, null, null,
                 Matrix.CreateTranslation(BOARD_X, BOARD_Y, 0));
        drawBoardBlocks();
        sb.End();

        /* preview offset */
        int offset = (CtrxEngine.BOARD_HEIGHT - CtrxEngine.PREVIEW_HEIGHT) * (315 / CtrxEngine.BOARD_HEIGHT);

        /* draw the preview */
        sb.Begin(SpriteSortMode.Immediate,
                 BlendState.AlphaBlend,
                 null, null, null, null,
                 Matrix.CreateTranslation(PREVIEW_X - offset, PREVIEW_Y - offset, 0));
        drawPreviewBlocks();
        sb.End();

        /* draw the score information */
        drawScore();

        /* draw message text */
        if (_ge.isStateGameOver() || demo)
        {
            /* tweak */
            int spacing = (int)(Manager.LargeFont.LineSpacing * 1.2);

            string s = demo ? "Demo Over" : "Game Over";
            Vector2 v = Manager.SuperFont.MeasureString(s);

            // Centred on (632, 368), which is BOARD_X + 315 and BOARD_Y + 315, the board centre
            // used by rotateRect.
            v.X = 632 - v.X / 2;
            v.Y = 368 - v.Y / 2;

            sb.Begin();
            /* draw game over message */
            ScreenManager.drawString(sb, Manager.SuperFont, s, v, Color.White, Color.Black, 2, 1.0f);

            if (demo)
            {
                // Each demo line steps down half a line and right by half a line, giving a
                // staircase.
                v.Y += spacing * 1.75f;
                v.X += (spacing / 2);

                ScreenManager.drawString(sb, Manager.MediumFont, "The trial version is limited to two levels.", v, Color.White, Color.Black, 2, 1.0f);

                v.Y += spacing / 2;
                v.X += (spacing / 2);

                ScreenManager.drawString(sb, Manager.MediumFont, "Unlock the full game to continue.", v, Color.White, Color.Black, 2, 1.0f);

                v.Y += spacing / 2;
                v.X += (spacing / 2);

                ScreenManager.drawString(sb, Manager.MediumFont, "You can also play again, or", v, Color.White, Color.Black, 2, 1.0f);

                v.Y += spacing / 2;
                v.X += (spacing / 2);

                ScreenManager.drawString(sb, Manager.MediumFont, "try another mode.", v, Color.White, Color.Black, 2, 1.0f);
            }

            if (_ge.isDone() || demo)
            {
                /* hard-coded positions relative to max res */
                v.X = 1280 / 2;
                v.Y = 616;

                /* draw play-again control */
                sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnA, v, Color.White);
                v.X += 40;
                ScreenManager.drawString(sb, Manager.MediumFont, "Play Again", v, Color.White, Color.Black, 1, 1.0f);

                /* draw main-menu control */
                v.X = 1280 * 2 / 3;
                v.Y = 616;
                sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnB, v, Color.White);
                v.X += 40;
                ScreenManager.drawString(sb, Manager.MediumFont, "Main Menu", v, Color.White, Color.Black, 1, 1.0f);

                if (demo)
                {
                    /* get pulsating background color */
                    Color c1 = ((BackgroundScreen)Manager.Screens[0]).HueFG;
                    // Milliseconds is only the 0-999 part of the total time, so the pulse repeats
                    // every second. The colour shifts up to a quarter toward white on the positive
                    // half of the wave and toward black on the negative half.
                    float f = ScreenManager._gameTime.TotalGameTime.Milliseconds;
                    float f2 = (float)Math.Sin((f / 1000) * 2 * Math.PI);
                    Color c2 = f2 < 0 ? Color.Black : Color.White;
                    Color c3 = Color.Lerp(c1, c2, Math.Abs(f2) * 0.25f);

                    /* draw unlock full game control */
                    v.X = 321;
                    v.Y = 616;
                    sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnX, v, Color.White);
                    v.X += 40;
                    ScreenManager.drawString(sb, Manager.MediumFont, "Unlock Full Game", v, c3, Color.Black, 1, 1.0f);
                }
            }

            /* sb.End */
            sb.End();
        }
        else if (_ge.isStateClear())
        {
            string s = "Level Clear";
            Vector2 v = Manager.LargeFont.MeasureString(s);

            v.X = 632 - v.X / 2;
            v.Y = 368 - v.Y / 2;

            sb.Begin();
            /* draw level clear message */
            ScreenManager.drawString(sb, Manager.LargeFont, s, v, Color.White, Color.Black, 2, 1.0f);
            sb.End();
        }
    }

    /// <summary>
    /// Overridable method for performing operations of begin transitioning on.
    /// </summary>
    public override void onBeginTransitionIn()
    {
        // This texture comes from BackgroundScreen, which must be Screens[0]. It is assigned on
        // the first transition in only.
        if (_texBlocks[CtrxEngine.BLOCK_TYPE_PILLVCS] == null)
        {
            _texBlocks[CtrxEngine.BLOCK_TYPE_PILLVCS] = ((BackgroundScreen)Manager.Screens[0])._texBlocks;
        }
    }

    /// <summary>
    /// Overridable method for performing operations of end transitioning on.
    /// </summary>
    public override void onEndTransitionIn()
    {
        Enabled = true;
        _paused = false;
        // Fast key repeat is on only in pill mode, and it is cleared again in
        // onBeginTransitionOut.
        Manager.InputManager.setFastRepeat(_ge.isPlayModePill());
    }

    /// <summary>
    /// Overridable method for performing operations of begin transitioning out.
    /// </summary>
    public override void onBeginTransitionOut()
    {
        Enabled = false;

        // A screen on top means this game is paused beneath it. Otherwise this screen is being
        // removed and _paused stays as it was.
        if (Manager.Screens[Manager.Screens.Length - 1] != this)
        {
            /* there is a screen above us */
            _paused = true;
        }

        /* clear rapid repeat */
        Manager.InputManager.setFastRepeat(false);
    }

    /// <summary>
    /// Draws the empty game board.
    /// </summary>
    public void drawEmptyBoard(float transition)
    {
        SpriteBatch sb = Manager.SpriteBatch;

        sb.Begin();

        // ugh
        float alpha = 1.0f - Math.Abs(transition);

        if (_paused)
        {
            alpha = 255;
        }

        Color cWhite = new Color(Color.White, alpha);
        Color cBG = new Color(((BackgroundScreen)Manager.Screens[0]).HueFG, alpha);

        _vDummy1.X = BOARD_X - BORDER_OFFSET;
        _vDummy1.Y = BOARD_Y - BORDER_OFFSET;
        sb.Draw(_texBorderBoard, _vDummy1, cWhite);

        _vDummy1.X = PREVIEW_X - BORDER_OFFSET;
        _vDummy1.Y = PREVIEW_Y - BORDER_OFFSET;
        sb.Draw(_texBorderPreview, _vDummy1, cWhite);

        _vDummy1.X = BOARD_X;
        _vDummy1.Y = BOARD_Y;
        sb.Draw(_texBlocksEmpty, _vDummy1, cBG);

        _vDummy1.X = PREVIEW_X;
        _vDummy1.Y = PREVIEW_Y;
        sb.Draw(_texBlocksEmptyP, _vDummy1, cBG);

        sb.End();
    }

    /// <summary>
    /// Draws the game board.
    /// </summary>
    public void drawBoardBlocks()
    {
        for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
        {
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
            {
                // -1 marks an empty cell.
                int bcolor = _ge.getBlockType(y, x);

                if (bcolor != -1)
                {
                    // Non-pill modes, and pill-mode cells matching none of the tests, use PILLVCS.
                    int btype = CtrxEngine.BLOCK_TYPE_PILLVCS;

                    if (_ge.isPlayModePill())
                    {
                        if (_ge.isBlockVirus(y, x))
                        {
                            btype = CtrxEngine.BLOCK_TYPE_VIRUS;
                        }
                        else if (_ge.isBlockPillHP(y, x))
                        {
                            btype = CtrxEngine.BLOCK_TYPE_PILLHP;
                        }
                        else if (_ge.isBlockPillHS(y, x))
                        {
                            btype = CtrxEngine.BLOCK_TYPE_PILLHS;
                        }
                        else if (_ge.isBlockPillVP(y, x))
                        {
                            btype = CtrxEngine.BLOCK_TYPE_PILLVP;
                        }
                        else if (_ge.isBlockPillVS(y, x))
                        {
                            btype = CtrxEngine.BLOCK_TYPE_PILLVS;
                        }
                    }

                    // Marked cells flash while deleting. Their colour steps through the ROYGBIV
                    // order by frame state, and frame state 0 skips the flash.
                    bool delete = _ge.isStateDelete() &&
                                  _ge.getFrameState() != 0 &&
                                  _ge.isBlockMarked(CtrxEngine.MARK_MISC, y, x);

                    drawBlock(y, x, btype, bcolor, delete);
                }
            }
        }
    }

    /// <summary>
    /// Draws the preview.
    /// </summary>
    public void drawPreviewBlocks()
    {
        for (int y = 0; y != CtrxEngine.PREVIEW_HEIGHT; ++y)
        {
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
            {
                int bcolor = _ge.getPreviewBlockType(y, x);

                if (bcolor != -1)
                {
                    int btype = CtrxEngine.BLOCK_TYPE_PILLVCS;

                    if (_ge.isPlayModePill())
                    {
                        // A cell whose nextCol neighbour is filled gets PILLHP; otherwise it gets
                        // PILLHS.
                        btype = (_ge.getPreviewBlockType(y, CtrxEngine.nextCol(x)) == -1
                            ? CtrxEngine.BLOCK_TYPE_PILLHS
                            : CtrxEngine.BLOCK_TYPE_PILLHP);
                    }

                    /* fix y for preview offset */
                    drawBlock(y + (CtrxEngine.BOARD_HEIGHT - CtrxEngine.PREVIEW_HEIGHT), x, btype, bcolor, false);
                }
            }
        }
    }

    /// <summary>
    /// Draws a single block.
    /// </summary>
    /// <param name="by"></param>
    /// <param name="bx"></param>
    /// <param name="btype"></param>
    /// <param name="bcolor"></param>
    /// <param name="delete"></param>
    private void drawBlock(int by, int bx, int btype, int bcolor, bool delete)
    {
        SpriteBatch sb = Manager.SpriteBatch;

        Texture2D tex = _texBlocks[btype];

        Rectangle r = _rectDrawBlock;

        // The Span tables are indexed with the row flipped, so engine row 0 uses Span row
        // BOARD_HEIGHT - 1.
        int y = CtrxEngine.BOARD_HEIGHT - 1 - by;

        int spany1 = Span.y1[y];
        // Span.x1[y] has one entry per pixel line of the row, covering spany1 to spany2 inclusive.
        int spany2 = spany1 + Span.x1[y].Length - 1;

        /* alternate color for delete */
        Color c = delete ? _clut[_clutROYGBIV[(bcolor + _ge.getFrameState()) % 7]] : _clut[bcolor];

        /* virus blending, hacky :( */
        if (btype == CtrxEngine.BLOCK_TYPE_VIRUS && !delete)
        {
            // Viruses pulse over a 60-frame cycle, blending up to a third toward white and then
            // toward black.
            float f1 = (_ge.getFrame() % 60) / 60f;
            float f2 = (float)(Math.Sin((f1) * 2 * Math.PI));
            Color c2 = f2 < 0 ? Color.Black : Color.White;
            c = Color.Lerp(_clut[bcolor], c2, (float)(Math.Abs(f2) / 3.0));
        }

        /* y */
        for (int Y = spany1; Y <= spany2; Y++)
        {
            int spanx1 = Span.x1[y][Y - spany1];
            int spanx2 = Span.x2[y][Y - spany1];

            /* create rectangle */
            r.X = spanx1;
            r.Y = Y;
            r.Width = spanx2 - spanx1 + 1;
            // Every pixel line becomes a one-pixel-high rectangle. After rotation the same
            // rectangle is used as both source and destination, so the block texture is sampled at
            // the block's own board position.
            r.Height = 1;

            /* rotate the rectangle 45/90 degrees */
            rotateRect(ref r, bx);

            /* draw the rectangle */
            sb.Draw(tex, r, r, c);
        }
    }

    /// <summary>
    /// Rotates a rectangle of a block into the position of its column.
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="bc"></param>
    private static void rotateRect(ref Rectangle rect, int bc)
    {
        /* get the block configuration */
        int x1 = rect.X - 315;
        // Switches to board-centre coordinates with y pointing up, so the screen point (315, 315)
        // becomes (0, 0).
        int y1 = 315 - rect.Y - rect.Height;

        int x2 = x1 + rect.Width;
        int y2 = y1 + rect.Height;

        // On even columns a line starting on the diagonal x == y loses one pixel at its left end.
        if (x1 == y1 &&
            0 == (bc % 2))
        {
            x1++;
        }

        int rx1 = 0;
        int ry1 = 0;
        int rx2 = 0;
        int ry2 = 0;

        // Columns outside 0-7 leave every corner at 0, which gives an empty rectangle at (315,
        // 315).
        switch (bc)
        {
            case 0:
                {
                    /* rightside up */
                    rx1 = x1;
                    ry1 = y1;
                    rx2 = x2;
                    ry2 = y2;
                }
                break;

            case 1:
                {
                    /* clockwise 90 */
                    rx1 = y1;
                    ry1 = x1;
                    rx2 = y2;
                    ry2 = x2;
                }
                break;

            case 2:
                {
                    /* clockwise 45 */
                    rx1 = -y2;
                    ry1 = x1;
                    rx2 = -y1;
                    ry2 = x2;
                }
                break;

            case 3:
                {
                    /* counter-clockwise 90 */
                    rx1 = -x2;
                    ry1 = y1;
                    rx2 = -x1;
                    ry2 = y2;
                }
                break;

            case 4:
                {
                    /* reverse */
                    rx1 = -x2;
                    ry1 = -y2;
                    rx2 = -x1;
                    ry2 = -y1;
                }

                break;
            case 5:
                {
                    /* counter-clockwise 45 */
                    rx1 = -y2;
                    ry1 = -x2;
                    rx2 = -y1;
                    ry2 = -x1;
                }
                break;

            case 6:
                {
                    /* clockwise -45 */
                    rx1 = y1;
                    ry1 = -x2;
                    rx2 = y2;
                    ry2 = -x1;
                }
                break;

            case 7:
                {
                    /* clockwise -90 */
                    rx1 = x1;
                    ry1 = -y2;
                    rx2 = x2;
                    ry2 = -y1;
                }
                break;
        }

        // Back to screen coordinates with y down. Since ry1 + Height = ry2, the top edge is 315 -
        // ry2.
        rect.Width = (rx2 - rx1);
        rect.Height = (ry2 - ry1);

        rect.X = 315 + rx1;
        rect.Y = 315 - ry1 - rect.Height;
    }

    /// <summary>
    /// Draws the score information.
    /// </summary>
    private void drawScore()
    {
        SpriteBatch sb = Manager.SpriteBatch;

        sb.Begin();

        // Vector2 is a struct, so these are copies and the shared fields stay unchanged.
        Vector2 v1 = _vDummy1;
        Vector2 v2 = _vDummy2;

        Color cBG = ((BackgroundScreen)Manager.Screens[0]).HueFG;

        /* score */
        v1.X = 214;
        v1.Y = 64;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 STRING_SCORE,
                                 v1,
                                 Color.White,
                                 Color.Black,
                                 1,
                                 1.0f);
        v2.X = v1.X + Manager.MediumFont.MeasureString(STRING_SCORE).X + 8;
        v2.Y = v1.Y;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 _ge.getScore().ToString(),
                                 v2,
                                 cBG,
                                 Color.Black,
                                 1,
                                 1.0f);

        /* level */
        v1.Y += 30;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 STRING_LEVEL,
                                 v1,
                                 Color.White,
                                 Color.Black,
                                 1,
                                 1.0f);
        v2.X = v1.X + Manager.MediumFont.MeasureString(STRING_LEVEL).X + 8;
        v2.Y = v1.Y;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 (_ge.getLevel() + 1).ToString(),
                                 v2,
                                 cBG,
                                 Color.Black,
                                 1,
                                 1.0f);

        /* count */
        int count = _ge.getCountRemaining();

        string s1;

        // -1 means there is no remaining count, so the total from getCount is shown instead.
        if (count != -1)
        {
            /* remaining */
            s1 = "Remaining";
        }
        else
        {
            /* total */
            s1 = "Total";
            count = _ge.getCount();
        }

        string s2;

        if (_ge.isPlayModePill())
        {
            s2 = STRING_REMAINING_VIRUSES;
        }
        else if (_ge.isPlayModeBlock())
        {
            s2 = STRING_REMAINING_BLOCKS;
        }
        else
        {
            s2 = STRING_REMAINING_LINES;
        }

        v1.Y += 30;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 s1,
                                 v1,
                                 Color.White,
                                 Color.Black,
                                 1,
                                 1.0f);

        v1.Y += 30;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 s2,
                                 v1,
                                 Color.White,
                                 Color.Black,
                                 1,
                                 1.0f);
        v2.X = v1.X + Manager.MediumFont.MeasureString(s2).X + 8;
        v2.Y = v1.Y;
        ScreenManager.drawString(sb,
                                 Manager.MediumFont,
                                 count.ToString(),
                                 v2,
                                 cBG,
                                 Color.Black,
                                 1,
                                 1.0f);

        sb.End();
    }

    /// <summary>
    /// Plays queued sound effects.
    /// </summary>
    private void playSoundEffects()
    {
        /* play non-animating sounds */
        for (int i = 0; i != CtrxEngine.NUM_SOUNDS; ++i)
        {
            // SOUND_CASCADE is never played here, but clearAllSounds still discards it.
            if ((i != CtrxEngine.SOUND_CASCADE) && _ge.isSound(i))
            {
                playSoundEffect(i);
            }
        }

        /* clear all */
        _ge.clearAllSounds();
    }

    public void playSoundEffect(int n)
    {
        // With effects volume at zero, nothing plays and no instance is created.
        if (SettingsScreen._volEffects == 0) return;

        // Each sound alternates between two instances so a repeat can overlap the previous play.
        // The first two calls create the instances; later calls stop and restart the older one.
        if (_sndI[n] == null)
        {
            _sndI[n] = _snd[n].CreateInstance();
            _sndI[n].Play();
            SoundEffectInstance temp = _sndI[n];
            _sndI[n] = _sndI2[n];
            _sndI2[n] = temp;
        }
        else
        {
            _sndI[n].Stop();
            _sndI[n].Play();
            SoundEffectInstance temp = _sndI[n];
            _sndI[n] = _sndI2[n];
            _sndI2[n] = temp;
        }
    }

    public void playSong(bool isGame)
    {
        // Does nothing before loadContent has run or while the music volume is 0.
        if (_song[0] == null ||
            SettingsScreen._volMusic == 0) return;

        /* turn off song repetition */
        MediaPlayer.IsRepeating = false;

        // On the first call, one of the two menu songs is picked and game slots 2-11 are shuffled,
        // once only.
        if (_songIdx == -1)
        {
            /* start with menu song */
            _songMenuIdx = _random.Next(2);
            _songIdx = _songMenuIdx;
            MediaPlayer.Play(_song[_songIdx]);

            /* shuffle games songs */
            for (int i = 2; i != _song.Length; ++i)
            {
                // j ranges from 2 to 11, so the menu songs never move.
                int j = 2 + _random.Next(_song.Length - 2);
                Song t = _song[i];
                _song[i] = _song[j];
                _song[j] = t;
            }

            /* advance next game song */
            _songGameIdx = _song.Length - 1;
        }
        else if (isGame == true && _songIdx < 2)
        {
            /* advance game music */
            _songGameIdx = 2 + ((_songGameIdx - 1) % (_song.Length - 2));
            // From 11 this gives 2 + (10 % 10) = 2, from 2 it gives 3, and from 10 it gives 11.
            // Game songs therefore cycle through slots 2-11, starting at slot 2.
            _songIdx = _songGameIdx;

            MediaPlayer.Play(_song[_songIdx]);
        }
        else if (isGame == false && 2 <= _songIdx)
        {
            /* advance menu music */
            _songMenuIdx = (_songMenuIdx + 1) % 2;
            // Menu songs alternate between slots 0 and 1.
            _songIdx = _songMenuIdx;

            MediaPlayer.Play(_song[_songIdx]);
        }
        else if (_mediaState == MediaState.Playing && MediaPlayer.State == MediaState.Stopped)
        {
            // A song that ended by itself, seen as Playing on the last call and Stopped now, is
            // followed by the next song of the same kind.
            if (isGame)
            {
                /* advance game song */
                _songGameIdx = 2 + ((_songGameIdx - 1) % (_song.Length - 2));
                _songIdx = _songGameIdx;
            }
            else
            {
                /* advance menu song */
                _songMenuIdx = (_songMenuIdx + 1) % 2;
                _songIdx = _songMenuIdx;
            }

            MediaPlayer.Play(_song[_songIdx]);
        }

        // Saved for the end-of-song check on the next call.
        _mediaState = MediaPlayer.State;
    }
}
