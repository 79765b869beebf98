using System;

/// <summary>
/// The game engine: a board of rings, the falling piece, matches, levels and sounds.
/// Row 0 is the outer ring, where blocks come to rest; pieces appear in the innermost
/// rows and fall outward. Columns wrap around the ring.
/// </summary>
public class CtrxEngine
{
    /* board */

    /// <summary>
    /// Number of columns around a ring.
    /// </summary>
    public const int BOARD_WIDTH = 8;

    /// <summary>
    /// Number of rings.
    /// </summary>
    public const int BOARD_HEIGHT = 15;

    /// <summary>
    /// Number of rings shown in the preview.
    /// </summary>
    public const int PREVIEW_HEIGHT = 4;

    /* block types, the textures blocks_1 .. blocks_6 */

    public const int BLOCK_TYPE_VIRUS = 1;
    public const int BLOCK_TYPE_PILLVCS = 2;
    public const int BLOCK_TYPE_PILLHS = 3;
    public const int BLOCK_TYPE_PILLVP = 4;
    public const int BLOCK_TYPE_PILLHP = 5;
    public const int BLOCK_TYPE_PILLVS = 6;

    /* marks, bit flags per cell */

    /// <summary>
    /// The falling piece's cells, and the cells being destroyed.
    /// </summary>
    public const int MARK_MISC = 1;
    public const int MARK_VIRUS = 2;
    public const int MARK_PILLH = 4;
    public const int MARK_PILLV = 8;

    /* sounds */

    public const int SOUND_CASCADE = 0;
    public const int SOUND_DESTROY = 1;
    public const int SOUND_DESTROY_TARGET = 2;
    public const int SOUND_LEVEL = 3;
    public const int SOUND_MOVE = 4;
    public const int SOUND_ROTATE = 5;
    public const int SOUND_SLAM = 6;
    public const int NUM_SOUNDS = 7;

    /* play modes, in the menu's order */

    public const int PLAYMODE_RINGTRIX = 0;
    public const int PLAYMODE_BLOKTRIX = 1;
    public const int PLAYMODE_RAINTRIX = 2;
    public const int PLAYMODE_RADTRIX = 3;
    public const int PLAYMODE_COOLTRIX = 4;
    public const int PLAYMODE_TETRIX = 5;
    public const int PLAYMODE_TRITRIX = 6;
    public const int PLAYMODE_DRTRIX = 7;

    /* states */

    private const int STATE_FALL = 0;
    private const int STATE_DELETE = 1;
    private const int STATE_CLEAR = 2;
    private const int STATE_GAMEOVER = 3;

    /* timing, in frames */

    private const int FRAMES_DELETE = 20;
    private const int FRAMES_CLEAR = 60;
    private const int FRAMES_DONE = 30;

    /// <summary>
    /// Levels with a goal, starting from 0; after them the count has no goal.
    /// </summary>
    private const int GOAL_LEVELS = 9;

    /// <summary>
    /// The seven tetrads, as (row, column) offsets; a row higher is further in.
    /// </summary>
    private static int[][] _tetrads =
    {
        new int[] { 0, 0, 0, 1, 0, 2, 0, 3 },   // I
        new int[] { 0, 0, 0, 1, -1, 0, -1, 1 }, // O
        new int[] { 0, 0, 0, 1, 0, 2, -1, 1 },  // T
        new int[] { 0, 0, 0, 1, 0, 2, -1, 0 },  // L
        new int[] { 0, 0, 0, 1, 0, 2, -1, 2 },  // J
        new int[] { 0, 1, 0, 2, -1, 0, -1, 1 }, // S
        new int[] { 0, 0, 0, 1, -1, 1, -1, 2 }, // Z
    };

    /// <summary>
    /// The straight and the bent triad.
    /// </summary>
    private static int[][] _triads =
    {
        new int[] { 0, 0, 0, 1, 0, 2 },
        new int[] { 0, 0, 0, 1, -1, 0 },
    };

    /// <summary>
    /// Three blocks side by side along a ring.
    /// </summary>
    private static int[] _ring = { 0, 0, 0, 1, 0, 2 };

    /// <summary>
    /// Three blocks stacked in one column.
    /// </summary>
    private static int[] _stack = { 0, 0, -1, 0, -2, 0 };

    /// <summary>
    /// A dyad lying along a ring.
    /// </summary>
    private static int[] _dyad = { 0, 0, 0, 1 };

    /// <summary>
    /// The column where a new piece's leftmost block appears.
    /// </summary>
    private const int START_COL = 1;

    /* member data */

    private RandomX _random = new RandomX();
    private int _playMode = PLAYMODE_RINGTRIX;
    private bool _registered;

    private int[,] _block = new int[BOARD_HEIGHT, BOARD_WIDTH];
    private int[,] _mark = new int[BOARD_HEIGHT, BOARD_WIDTH];

    /// <summary>
    /// The falling piece's cells: rows, columns, colours and pill marks; none when empty.
    /// </summary>
    private int[] _pieceY = new int[0];
    private int[] _pieceX = new int[0];
    private int[] _pieceC = new int[0];
    private int[] _pieceM = new int[0];

    /// <summary>
    /// The next piece, laid out as it will appear.
    /// </summary>
    private int[,] _preview = new int[PREVIEW_HEIGHT, BOARD_WIDTH];

    private int _state;
    private int _stateFrame;
    private int _frame;
    private int _fallFrame;
    private bool _slam;
    private int _chain;
    private int _score;
    private int _level;
    private int _count;
    private int _countLevel;
    private bool[] _sound = new bool[NUM_SOUNDS];

    #region Publics
    /// <summary>
    /// Seeds the random generator.
    /// </summary>
    public void setRandomSeed(int seed)
    {
        _random.setSeed(seed);
    }

    /// <summary>
    /// Keeps the registered flag.
    /// </summary>
    public void setRegistered(bool registered)
    {
        _registered = registered;
    }

    /// <summary>
    /// Picks the play mode for the next game.
    /// </summary>
    public void setPlayMode(int playMode)
    {
        _playMode = playMode;
    }

    /// <summary>
    /// True for the five match modes.
    /// </summary>
    public bool isPlayModeBlock()
    {
        return _playMode <= PLAYMODE_COOLTRIX;
    }

    /// <summary>
    /// True for ClearTrix, the dyads and targets.
    /// </summary>
    public bool isPlayModePill()
    {
        return _playMode == PLAYMODE_DRTRIX;
    }

    /// <summary>
    /// Starts a new game: an empty board, a piece falling and the next in the preview.
    /// </summary>
    public void newGame()
    {
        _score = 0;
        _level = 0;
        _count = 0;
        _frame = 0;
        _slam = false;
        clearAllSounds();
        newPreview();
        newLevel();
    }

    /// <summary>
    /// Advances the game by one frame.
    /// </summary>
    public void processFrame()
    {
        ++_frame;
        ++_stateFrame;

        if (_state == STATE_FALL)
        {
            if (_slam || Math.Max(3, 15 - _level) <= ++_fallFrame)
            {
                _fallFrame = 0;

                if (!movePiece(-1, 0))
                    land();
            }
        }
        else if (_state == STATE_DELETE && _stateFrame == FRAMES_DELETE)
        {
            destroy();
        }
        else if (_state == STATE_CLEAR && _stateFrame == FRAMES_CLEAR)
        {
            ++_level;
            newLevel();
        }
    }

    public int getFrame() { return _frame; }
    public int getScore() { return _score; }
    public int getLevel() { return _level; }
    public int getCount() { return _count; }

    /// <summary>
    /// What is left of the level's goal: targets in ClearTrix; -1 past the levels with a goal.
    /// </summary>
    public int getCountRemaining()
    {
        if (isPlayModePill())
            return countTargets();

        if (GOAL_LEVELS <= _level)
            return -1;

        return Math.Max(0, getGoal() - _countLevel);
    }

    public bool isStateDelete() { return _state == STATE_DELETE; }
    public bool isStateClear() { return _state == STATE_CLEAR; }
    public bool isStateGameOver() { return _state == STATE_GAMEOVER; }

    /// <summary>
    /// True once the game over has been shown for a second.
    /// </summary>
    public bool isDone()
    {
        return _state == STATE_GAMEOVER && FRAMES_DONE <= _stateFrame;
    }

    /// <summary>
    /// Steps through 1..6 and 0 while destroying, every 2 frames; 0 otherwise.
    /// </summary>
    public int getFrameState()
    {
        return _state == STATE_DELETE ? (_stateFrame / 2 + 1) % 7 : 0;
    }

    public bool isSound(int sound) { return _sound[sound]; }

    public void clearAllSounds()
    {
        Array.Clear(_sound, 0, NUM_SOUNDS);
    }

    public int getBlockType(int y, int x) { return _block[y, x]; }

    /// <summary>
    /// Sets a cell's colour; an emptied cell loses its marks.
    /// </summary>
    public void setBlockType(int y, int x, int color)
    {
        _block[y, x] = color;

        if (color == -1)
            _mark[y, x] = 0;
    }

    public bool isBlockMarked(int mark, int y, int x)
    {
        return (_mark[y, x] & mark) != 0;
    }

    public void setBlockMarked(int mark, int y, int x, bool on)
    {
        _mark[y, x] = on ? _mark[y, x] | mark : _mark[y, x] & ~mark;
    }

    public bool isBlockVirus(int y, int x) { return isBlockMarked(MARK_VIRUS, y, x); }
    public bool isBlockPillHP(int y, int x) { return isBlockMarked(MARK_PILLH, y, x); }
    public bool isBlockPillHS(int y, int x) { return isBlockMarked(MARK_PILLH, y, prevCol(x)); }
    public bool isBlockPillVP(int y, int x) { return isBlockMarked(MARK_PILLV, y, x); }
    public bool isBlockPillVS(int y, int x) { return 0 < y && isBlockMarked(MARK_PILLV, y - 1, x); }

    /// <summary>
    /// The next piece's colour at a preview row, which stands for board row y + BOARD_HEIGHT - PREVIEW_HEIGHT.
    /// </summary>
    public int getPreviewBlockType(int y, int x)
    {
        return _preview[y, x];
    }

    /// <summary>
    /// The column next to x.
    /// </summary>
    public static int nextCol(int x)
    {
        return (x + 1) % BOARD_WIDTH;
    }

    /// <summary>
    /// Moves the piece a column counter-clockwise: leftward at the top, where it appears.
    /// </summary>
    public void playerMoveLeft()
    {
        if (movePiece(0, 1))
            _sound[SOUND_MOVE] = true;
    }

    public void playerMoveRight()
    {
        if (movePiece(0, -1))
            _sound[SOUND_MOVE] = true;
    }

    public void playerRotateLeft()
    {
        rotatePiece(true);
    }

    public void playerRotateRight()
    {
        rotatePiece(false);
    }

    /// <summary>
    /// The piece falls every frame until playerSlamEnd.
    /// </summary>
    public void playerSlamBegin()
    {
        _slam = true;
    }

    public void playerSlamEnd()
    {
        _slam = false;
    }
    #endregion

    #region Privates
    private static int prevCol(int x)
    {
        return (x + BOARD_WIDTH - 1) % BOARD_WIDTH;
    }

    /// <summary>
    /// What a level's goal asks for: 25 blocks in the match modes, 5 rings in QuarTrix and TriTrix.
    /// </summary>
    private int getGoal()
    {
        return isPlayModeBlock() ? 25 : 5;
    }

    private int countTargets()
    {
        int n = 0;

        foreach (int m in _mark)
            if ((m & MARK_VIRUS) != 0) ++n;

        return n;
    }

    private bool isFree(int y, int x)
    {
        return 0 <= y && y < BOARD_HEIGHT && _block[y, x] == -1;
    }

    /// <summary>
    /// Empties the board, places ClearTrix's targets and brings in the next piece.
    /// </summary>
    private void newLevel()
    {
        for (int y = 0; y != BOARD_HEIGHT; ++y)
            for (int x = 0; x != BOARD_WIDTH; ++x)
                setBlockType(y, x, -1);

        _countLevel = 0;
        _pieceY = new int[0];

        if (isPlayModePill())
            placeTargets();

        spawnPiece();
    }

    /// <summary>
    /// Places 4 x (level + 1) targets, at most 40, with no three of one colour in a line.
    /// </summary>
    private void placeTargets()
    {
        for (int n = Math.Min(40, 4 * (_level + 1)); n != 0; )
        {
            int y = _random.nextInt(10);
            int x = _random.nextInt(BOARD_WIDTH);

            if (_block[y, x] != -1) continue;

            _block[y, x] = _random.nextInt(3);

            if (3 <= runLength(y, x, 0, 1) || 3 <= runLength(y, x, 1, 0))
            {
                _block[y, x] = -1;
                continue;
            }

            _mark[y, x] = MARK_VIRUS;
            --n;
        }
    }

    /// <summary>
    /// Length of the line of one colour through a cell, in a direction and its opposite.
    /// </summary>
    private int runLength(int y, int x, int dy, int dx)
    {
        return run(y, x, dy, dx) + run(y, x, -dy, -dx) - 1;
    }

    /// <summary>
    /// Length of the line of one colour from a cell onward, columns wrapping.
    /// </summary>
    private int run(int y, int x, int dy, int dx)
    {
        int c = _block[y, x];
        int n = 0;

        while (n != BOARD_WIDTH && 0 <= y && y < BOARD_HEIGHT && c != -1 && _block[y, x] == c)
        {
            ++n;
            y += dy;
            x = (x + dx + BOARD_WIDTH) % BOARD_WIDTH;
        }

        return n;
    }

    /// <summary>
    /// Draws the next piece into the preview.
    /// </summary>
    private void newPreview()
    {
        int[] shape;
        int shapeColor = -1;

        switch (_playMode)
        {
            case PLAYMODE_BLOKTRIX:
                shape = _tetrads[_random.nextInt(_tetrads.Length)];
                break;
            case PLAYMODE_RAINTRIX:
                shape = _triads[_random.nextInt(_triads.Length)];
                break;
            case PLAYMODE_RADTRIX:
                shape = _stack;
                break;
            case PLAYMODE_TETRIX:
                shapeColor = _random.nextInt(_tetrads.Length);
                shape = _tetrads[shapeColor];
                break;
            case PLAYMODE_TRITRIX:
                shapeColor = _random.nextInt(_triads.Length);
                shape = _triads[shapeColor];
                break;
            case PLAYMODE_DRTRIX:
                shape = _dyad;
                break;
            default:
                shape = _ring;
                break;
        }

        for (int y = 0; y != PREVIEW_HEIGHT; ++y)
            for (int x = 0; x != BOARD_WIDTH; ++x)
                _preview[y, x] = -1;

        for (int i = 0; i != shape.Length; i += 2)
        {
            int color = shapeColor != -1 ? shapeColor : _random.nextInt(isPlayModePill() ? 3 : 4);
            _preview[PREVIEW_HEIGHT - 1 + shape[i], START_COL + shape[i + 1]] = color;
        }
    }

    /// <summary>
    /// Brings the preview's piece onto the board, or ends the game where its cells are taken.
    /// </summary>
    private void spawnPiece()
    {
        int n = 0;

        foreach (int c in _preview)
            if (c != -1) ++n;

        int[] py = new int[n], px = new int[n], pc = new int[n], pm = new int[n];

        n = 0;
        for (int y = PREVIEW_HEIGHT - 1; 0 <= y; --y)
            for (int x = 0; x != BOARD_WIDTH; ++x)
                if (_preview[y, x] != -1)
                {
                    py[n] = y + BOARD_HEIGHT - PREVIEW_HEIGHT;
                    px[n] = x;
                    pc[n] = _preview[y, x];
                    pm[n] = isPlayModePill() && n == 0 ? MARK_PILLH : 0;
                    ++n;
                }

        _state = STATE_FALL;
        _stateFrame = 0;
        _fallFrame = 0;
        _chain = 0;

        if (!placePiece(py, px, pc, pm))
        {
            _state = STATE_GAMEOVER;
            return;
        }

        newPreview();
    }

    /// <summary>
    /// Takes the piece off the board, and puts it back at the given cells if they are free.
    /// </summary>
    private bool placePiece(int[] py, int[] px, int[] pc, int[] pm)
    {
        for (int i = 0; i != _pieceY.Length; ++i)
            setBlockType(_pieceY[i], _pieceX[i], -1);

        bool free = true;

        for (int i = 0; i != py.Length; ++i)
            free &= isFree(py[i], px[i]);

        if (free)
        {
            _pieceY = py;
            _pieceX = px;
            _pieceC = pc;
            _pieceM = pm;
        }

        for (int i = 0; i != _pieceY.Length; ++i)
        {
            _block[_pieceY[i], _pieceX[i]] = _pieceC[i];
            _mark[_pieceY[i], _pieceX[i]] = MARK_MISC | _pieceM[i];
        }

        return free;
    }

    /// <summary>
    /// Moves the falling piece by rows and columns where its cells are free.
    /// </summary>
    private bool movePiece(int dy, int dx)
    {
        int n = _pieceY.Length;

        if (_state != STATE_FALL || n == 0)
            return false;

        int[] py = new int[n], px = new int[n];

        for (int i = 0; i != n; ++i)
        {
            py[i] = _pieceY[i] + dy;
            px[i] = (_pieceX[i] + dx + BOARD_WIDTH) % BOARD_WIDTH;
        }

        return placePiece(py, px, _pieceC, _pieceM);
    }

    /// <summary>
    /// Rotates the falling piece as its mode says.
    /// </summary>
    private void rotatePiece(bool left)
    {
        int n = _pieceY.Length;

        if (_state != STATE_FALL || n == 0)
            return;

        int[] py = (int[])_pieceY.Clone(), px = (int[])_pieceX.Clone();
        int[] pc = (int[])_pieceC.Clone(), pm = (int[])_pieceM.Clone();

        if (_playMode == PLAYMODE_RINGTRIX || _playMode == PLAYMODE_RADTRIX || _playMode == PLAYMODE_COOLTRIX)
        {
            /* shift the colours one place along the piece */
            for (int i = 0; i != n; ++i)
                pc[i] = _pieceC[(i + (left ? 1 : n - 1)) % n];
        }
        else if (isPlayModePill())
        {
            /* turn the dyad as a capsule turns, its left or lower half staying */
            bool lying = pm[0] == MARK_PILLH;
            bool swap = lying != left;

            pc[0] = _pieceC[swap ? 1 : 0];
            pc[1] = _pieceC[swap ? 0 : 1];
            py[1] = py[0] + (lying ? 1 : 0);
            px[1] = lying ? px[0] : nextCol(px[0]);
            pm[0] = lying ? MARK_PILLV : MARK_PILLH;
        }
        else
        {
            /* a quarter turn on the grid, keeping the piece's top left corner */
            int top = int.MinValue, leftmost = int.MaxValue, top2 = int.MinValue, leftmost2 = int.MaxValue;

            for (int i = 0; i != n; ++i)
            {
                int dx = (_pieceX[i] - _pieceX[0] + BOARD_WIDTH + 4) % BOARD_WIDTH - 4;
                int dy = _pieceY[i] - _pieceY[0];

                py[i] = left ? dx : -dx;
                px[i] = left ? -dy : dy;

                top = Math.Max(top, _pieceY[i]);
                leftmost = Math.Min(leftmost, _pieceX[0] + dx);
                top2 = Math.Max(top2, py[i]);
                leftmost2 = Math.Min(leftmost2, px[i]);
            }

            for (int i = 0; i != n; ++i)
            {
                py[i] += top - top2;
                px[i] = (px[i] + leftmost - leftmost2 + 2 * BOARD_WIDTH) % BOARD_WIDTH;
            }
        }

        if (placePiece(py, px, pc, pm))
            _sound[SOUND_ROTATE] = true;
    }

    /// <summary>
    /// The piece comes to rest and matches are checked.
    /// </summary>
    private void land()
    {
        for (int i = 0; i != _pieceY.Length; ++i)
            setBlockMarked(MARK_MISC, _pieceY[i], _pieceX[i], false);

        _pieceY = new int[0];

        if (_slam)
            _sound[SOUND_SLAM] = true;

        checkMatches();
    }

    /// <summary>
    /// Marks the cells that match and holds the delete state; otherwise ends the turn.
    /// </summary>
    private void checkMatches()
    {
        bool[,] hit = new bool[BOARD_HEIGHT, BOARD_WIDTH];
        bool any = false;
        int len = isPlayModePill() ? 4 : 3;
        bool diagonals = _playMode == PLAYMODE_RADTRIX || _playMode == PLAYMODE_COOLTRIX;

        for (int y = 0; y != BOARD_HEIGHT; ++y)
        {
            bool full = true;

            for (int x = 0; x != BOARD_WIDTH; ++x)
                full &= _block[y, x] != -1;

            for (int x = 0; x != BOARD_WIDTH; ++x)
            {
                if (isPlayModeBlock() || isPlayModePill())
                {
                    any |= markRun(hit, y, x, 0, 1, len);
                    any |= markRun(hit, y, x, 1, 0, len);

                    if (diagonals)
                    {
                        any |= markRun(hit, y, x, 1, 1, len);
                        any |= markRun(hit, y, x, 1, -1, len);
                    }
                }
                else if (full)
                {
                    /* an unbroken ring */
                    hit[y, x] = any = true;
                }
            }
        }

        if (any)
        {
            for (int y = 0; y != BOARD_HEIGHT; ++y)
                for (int x = 0; x != BOARD_WIDTH; ++x)
                    if (hit[y, x])
                        setBlockMarked(MARK_MISC, y, x, true);

            if (0 < _chain++)
                _sound[SOUND_CASCADE] = true;

            _state = STATE_DELETE;
            _stateFrame = 0;
        }
        else if (isPlayModePill() ? countTargets() == 0 : _level < GOAL_LEVELS && getGoal() <= _countLevel)
        {
            _sound[SOUND_LEVEL] = true;
            _state = STATE_CLEAR;
            _stateFrame = 0;
        }
        else
        {
            spawnPiece();
        }
    }

    /// <summary>
    /// Marks the line of one colour from a cell onward if it is long enough.
    /// </summary>
    private bool markRun(bool[,] hit, int y, int x, int dy, int dx, int len)
    {
        int n = run(y, x, dy, dx);

        for (int i = 0; len <= n && i != n; ++i)
            hit[y + i * dy, (x + i * dx + 2 * BOARD_WIDTH) % BOARD_WIDTH] = true;

        return len <= n;
    }

    /// <summary>
    /// Empties the marked cells, scores them and lets blocks fall into the gaps.
    /// </summary>
    private void destroy()
    {
        _sound[SOUND_DESTROY] = true;

        if (!isPlayModeBlock() && !isPlayModePill())
        {
            int rings = 0;

            for (int y = BOARD_HEIGHT - 1; 0 <= y; --y)
            {
                if (!isBlockMarked(MARK_MISC, y, 0))
                    continue;

                /* the rows inside the ring move one row outward */
                ++rings;
                for (int i = y; i != BOARD_HEIGHT - 1; ++i)
                    for (int x = 0; x != BOARD_WIDTH; ++x)
                    {
                        _block[i, x] = _block[i + 1, x];
                        _mark[i, x] = _mark[i + 1, x];
                    }
                for (int x = 0; x != BOARD_WIDTH; ++x)
                    setBlockType(BOARD_HEIGHT - 1, x, -1);
            }

            _score += new int[] { 0, 100, 300, 500, 800 }[Math.Min(4, rings)] * (_level + 1);
            _count += rings;
            _countLevel += rings;
        }
        else
        {
            int points = 0;

            for (int y = 0; y != BOARD_HEIGHT; ++y)
            {
                for (int x = 0; x != BOARD_WIDTH; ++x)
                {
                    if (!isBlockMarked(MARK_MISC, y, x))
                        continue;

                    if (isBlockVirus(y, x))
                    {
                        _sound[SOUND_DESTROY_TARGET] = true;
                        points += 100;
                        ++_count;
                    }
                    else
                    {
                        points += 10;

                        if (isPlayModeBlock())
                        {
                            ++_count;
                            ++_countLevel;
                        }
                    }

                    setBlockType(y, x, -1);
                }
            }

            _score += points * (_level + 1) * _chain;
            fall();
        }

        checkMatches();
    }

    /// <summary>
    /// Lets blocks fall after a delete: each on its own in the match modes; in ClearTrix
    /// targets stay, a lying dyad falls only when neither half rests, a standing one whole.
    /// </summary>
    private void fall()
    {
        /* a half whose other half is gone loses its pill marks */
        for (int y = 0; y != BOARD_HEIGHT; ++y)
            for (int x = 0; x != BOARD_WIDTH; ++x)
            {
                if (isBlockPillHP(y, x) && _block[y, nextCol(x)] == -1)
                    setBlockMarked(MARK_PILLH, y, x, false);
                if (isBlockPillVP(y, x) && (y == BOARD_HEIGHT - 1 || _block[y + 1, x] == -1))
                    setBlockMarked(MARK_PILLV, y, x, false);
            }

        for (bool moved = true; moved; )
        {
            moved = false;

            for (int y = 1; y != BOARD_HEIGHT; ++y)
            {
                for (int x = 0; x != BOARD_WIDTH; ++x)
                {
                    if (_block[y, x] == -1 || _block[y - 1, x] != -1 || isBlockVirus(y, x) ||
                        isBlockPillHS(y, x) || isBlockPillVS(y, x))
                        continue;

                    if (isBlockPillHP(y, x))
                    {
                        if (_block[y - 1, nextCol(x)] != -1)
                            continue;
                        dropCell(y, nextCol(x));
                    }

                    dropCell(y, x);

                    if (isBlockPillVP(y - 1, x))
                        dropCell(y + 1, x);

                    moved = true;
                }
            }
        }
    }

    /// <summary>
    /// Moves a cell one row outward.
    /// </summary>
    private void dropCell(int y, int x)
    {
        _block[y - 1, x] = _block[y, x];
        _mark[y - 1, x] = _mark[y, x];
        setBlockType(y, x, -1);
    }
    #endregion
}
