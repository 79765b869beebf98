/*
 * Drives CtrxEngine only through its public methods, checking falling, wrapping, matches,
 * cascades, rings, levels, game over, rotation and targets. Each test seeds a game with newGame,
 * paints cells with set, slams the current piece down with land, and steps processFrame past the
 * 20-frame delete and 60-frame clear waits. marked reads MARK_MISC, which the engine sets on both
 * the falling piece and cells waiting to be destroyed. Test parallelization is turned off for the
 * assembly.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The rules of CtrxEngine that the play modes rest on.
/// </summary>
public class EngineTests
{
    static CtrxEngine newGame(int mode)
    {
        var ge = new CtrxEngine();
        // A fixed seed repeats the same preview pieces and target placements on every run, which
        // the exact scores and positions below rely on.
        ge.setRandomSeed(7);
        ge.setPlayMode(mode);
        ge.newGame();
        return ge;
    }

    static void frames(CtrxEngine ge, int n)
    {
        for (int i = 0; i != n; ++i)
            ge.processFrame();
    }

    /// <summary>
    /// Slams the piece until it lands.
    /// </summary>
    static void land(CtrxEngine ge)
    {
        // Clearing first keeps an earlier slam sound from ending the loop at once; the engine sets
        // SOUND_SLAM only when a piece lands while slamming.
        ge.clearAllSounds();
        ge.playerSlamBegin();
        for (int i = 0; i != 100 && !ge.isSound(CtrxEngine.SOUND_SLAM); ++i)
            ge.processFrame();
        ge.playerSlamEnd();
    }

    static void set(CtrxEngine ge, int color, params int[] cells)
    {
        for (int i = 0; i != cells.Length; i += 2)
            ge.setBlockType(cells[i], cells[i + 1], color);
    }

    static bool marked(CtrxEngine ge, params int[] cells)
    {
        bool all = true;
        for (int i = 0; i != cells.Length; i += 2)
            all &= ge.isBlockMarked(CtrxEngine.MARK_MISC, cells[i], cells[i + 1]);
        return all;
    }

    [Fact]
    public void PieceFallsMovesAcrossColumnZeroAndLands()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_RINGTRIX);
        // The RingTrix piece starts on preview row 3, which maps to board row 14, in columns
        // START_COL to START_COL + 2.
        Assert.True(marked(ge, 14, 1, 14, 2, 14, 3));

        // At level 0 the piece falls once every Math.Max(3, 15 - 0) = 15 frames, so 15 frames move
        // it exactly one row.
        frames(ge, 15);
        Assert.True(marked(ge, 13, 1, 13, 2, 13, 3));

        // Moving right subtracts a column with wrapping, so two moves take columns 1, 2, 3 to 7,
        // 0, 1.
        ge.playerMoveRight();
        ge.playerMoveRight();
        Assert.True(ge.isSound(CtrxEngine.SOUND_MOVE));
        Assert.True(marked(ge, 13, 7, 13, 0, 13, 1));
        Assert.Equal(-1, ge.getBlockType(13, 3));

        set(ge, 5, 0, 7);
        // The block at (0, 7) stops the whole piece at row 1, leaving (0, 0) empty; once the piece
        // lands, a new one appears at row 14.
        land(ge);
        Assert.True(ge.isSound(CtrxEngine.SOUND_SLAM));
        Assert.NotEqual(-1, ge.getBlockType(1, 0));
        Assert.False(marked(ge, 1, 7) || marked(ge, 1, 0));
        Assert.Equal(-1, ge.getBlockType(0, 0));
        Assert.True(marked(ge, 14, 1, 14, 2, 14, 3));
    }

    [Theory]
    [InlineData(CtrxEngine.PLAYMODE_RINGTRIX, false)]
    [InlineData(CtrxEngine.PLAYMODE_RADTRIX, true)]
    [InlineData(CtrxEngine.PLAYMODE_COOLTRIX, true)]
    public void RingMatchWrapsPastColumnSevenAndDiagonalsCountInSomeModes(int mode, bool diagonals)
    {
        var ge = newGame(mode);
        set(ge, 5, 0, 6, 0, 7, 0, 0);
        set(ge, 6, 2, 5, 3, 6, 4, 7);

        // The colour-5 line crosses from column 7 to column 0; the colour-6 line steps one row in
        // and one column on, which counts only in the modes that check diagonals.
        land(ge);

        Assert.True(ge.isStateDelete());
        Assert.True(marked(ge, 0, 6, 0, 7, 0, 0));
        Assert.False(marked(ge, 0, 5));
        Assert.Equal(diagonals, marked(ge, 2, 5, 3, 6, 4, 7));
    }

    [Fact]
    public void CascadeScoresWithTheChainCount()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_RINGTRIX);
        set(ge, 5, 0, 5, 0, 6, 0, 7);
        set(ge, 6, 1, 5, 1, 6, 0, 4);

        // The first delete scores 3 blocks x 10 x (level 0 + 1) x chain 1 = 30. The two colour-6
        // blocks then drop beside (0, 4), making a second line and the cascade sound.
        land(ge);
        frames(ge, 20);
        Assert.Equal(30, ge.getScore());
        Assert.True(ge.isStateDelete());
        Assert.True(ge.isSound(CtrxEngine.SOUND_CASCADE));
        Assert.True(marked(ge, 0, 4, 0, 5, 0, 6));

        // With chain 2 the second line scores 3 x 10 x 1 x 2 = 60.
        frames(ge, 20);
        Assert.Equal(30 + 60, ge.getScore());
        Assert.Equal(6, ge.getCount());
        Assert.Equal(-1, ge.getBlockType(1, 5));
        Assert.False(ge.isStateDelete());
    }

    [Fact]
    public void LevelClearsAtTheGoalAndGoalsEndAfterLevelNine()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_BLOKTRIX);

        for (int level = 0; level != 9; ++level)
        {
            // Nine rows of three give 27 matched cells, past the goal of 25, so one landing clears
            // each level.
            for (int y = 0; y != 9; ++y)
                set(ge, 5, y, 5, y, 6, y, 7);
            Assert.Equal(25, ge.getCountRemaining());

            land(ge);
            frames(ge, 20);
            Assert.True(ge.isStateClear());
            Assert.True(ge.isSound(CtrxEngine.SOUND_LEVEL));
            Assert.Equal(0, ge.getCountRemaining());

            ge.clearAllSounds();
            frames(ge, 60);
            Assert.Equal(level + 1, ge.getLevel());
            Assert.Equal(-1, ge.getBlockType(8, 5));
        }

        // The level is now 9, equal to GOAL_LEVELS, so no goal remains.
        Assert.Equal(-1, ge.getCountRemaining());
        Assert.True(9 * 27 <= ge.getCount());
    }

    [Fact]
    public void PieceThatCannotAppearEndsTheGame()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_TRITRIX);
        // Columns 1 to 3 are filled so that the landed piece clears no ring and the next piece
        // finds its cells already taken.
        for (int y = 0; y != 14; ++y)
            for (int x = 1; x != 4; ++x)
                if (ge.getBlockType(y, x) == -1)
                    set(ge, 5, y, x);

        land(ge);
        Assert.True(ge.isStateGameOver());
        Assert.False(ge.isDone());

        frames(ge, 30);
        Assert.True(ge.isDone());
    }

    [Theory]
    [InlineData(CtrxEngine.PLAYMODE_TETRIX)]
    [InlineData(CtrxEngine.PLAYMODE_BLOKTRIX)]
    public void RotationTurnsThePieceAndIsRefusedWhereBlocked(int mode)
    {
        var ge = newGame(mode);
        frames(ge, 30);
        ge.playerRotateLeft();
        Assert.True(ge.isSound(CtrxEngine.SOUND_ROTATE));
        ge.clearAllSounds();

        // Every empty cell is filled, so the rotation must be refused. placePiece then puts the
        // piece back on its old cells, and their marks match the snapshot.
        var before = new int[CtrxEngine.BOARD_HEIGHT, CtrxEngine.BOARD_WIDTH];
        for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
            {
                if (ge.getBlockType(y, x) == -1)
                    ge.setBlockType(y, x, 6);
                before[y, x] = ge.isBlockMarked(CtrxEngine.MARK_MISC, y, x) ? 1 : 0;
            }

        ge.playerRotateRight();
        Assert.False(ge.isSound(CtrxEngine.SOUND_ROTATE));
        for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
                Assert.Equal(before[y, x] == 1, ge.isBlockMarked(CtrxEngine.MARK_MISC, y, x));
    }

    [Fact]
    public void RingsAreDestroyedAndTheRowsInsideMoveOutForEachRingBelow()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_TRITRIX);
        for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
            set(ge, x % 7, 0, x, 2, x);
        set(ge, 3, 1, 6, 3, 7);

        // Rings 0 and 2 are full. destroy works from the inside outward: removing ring 2 moves (3,
        // 7) to (2, 7), and removing ring 0 moves it to (1, 7), scoring 300 for two rings.
        land(ge);
        Assert.True(ge.isStateDelete());
        Assert.True(marked(ge, 0, 0, 2, 7));
        Assert.False(marked(ge, 1, 6));

        frames(ge, 20);
        Assert.Equal(300, ge.getScore());
        Assert.Equal(2, ge.getCount());
        Assert.Equal(3, ge.getBlockType(0, 6));
        Assert.Equal(3, ge.getBlockType(1, 7));
        Assert.Equal(-1, ge.getBlockType(3, 7));
        Assert.Equal(3, ge.getCountRemaining());
    }

    [Fact]
    public void TargetsNeedFourInALineAndTheLastOneClearsTheLevel()
    {
        var ge = newGame(CtrxEngine.PLAYMODE_DRTRIX);
        Assert.Equal(4, ge.getCountRemaining());
        for (int y = 0; y != 10; ++y)
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
                ge.setBlockType(y, x, -1);

        set(ge, 0, 0, 5, 1, 5, 2, 5);
        ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 0, 5, true);
        set(ge, 1, 5, 7);
        ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 5, 7, true);
        Assert.Equal(2, ge.getCountRemaining());

        // Three in a column are fewer than the four ClearTrix needs, so no delete starts.
        land(ge);
        Assert.False(ge.isStateDelete());

        /* a lying dyad: its first half makes four, its second half is left behind */
        set(ge, 0, 3, 5);
        set(ge, 2, 3, 6);
        ge.setBlockMarked(CtrxEngine.MARK_PILLH, 3, 5, true);
        // The delete scores (100 + 3 x 10) x 1 x 1 = 130. Clearing (3, 5) removes its MARK_PILLH,
        // so (3, 6) falls alone to row 0 with no pill marks, while the target at (5, 7) stays in
        // place.
        land(ge);
        Assert.True(ge.isStateDelete());
        frames(ge, 20);

        Assert.True(ge.isSound(CtrxEngine.SOUND_DESTROY_TARGET));
        Assert.Equal(130, ge.getScore());
        Assert.Equal(1, ge.getCountRemaining());
        Assert.Equal(2, ge.getBlockType(0, 6));
        Assert.False(ge.isBlockPillHS(0, 6) || ge.isBlockPillHP(0, 6) || ge.isBlockPillVP(0, 6));
        Assert.Equal(-1, ge.getBlockType(3, 6));
        Assert.True(ge.isBlockVirus(5, 7));

        set(ge, 1, 2, 7, 3, 7, 4, 7);
        land(ge);
        frames(ge, 20);
        Assert.True(ge.isStateClear());
        Assert.Equal(0, ge.getCountRemaining());

        // Level 1 places 4 x (1 + 1) = 8 targets.
        frames(ge, 60);
        Assert.Equal(1, ge.getLevel());
        Assert.Equal(8, ge.getCountRemaining());
    }
}
