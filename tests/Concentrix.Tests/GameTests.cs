/*
 * Plays every screen of the real game from key presses. Each test hands GameDriver.run a local
 * iterator whose yields say how many frames to wait, while type, hold and until queue keys or a
 * condition for the driver to meet first. Once resumed, the script asserts on the screen stack,
 * the engine's board, level and frame, and the media player. Helpers write blocks straight into
 * the engine to force landings and level clears. Static state such as Guide.IsTrialMode outlives
 * one game, so the test that changes it restores it in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Xunit;

/// <summary>
/// Each job of the screens, played in the real game with key presses.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Counts the cells of the falling piece, or else the resting ones.
    /// </summary>
    static int cellCount(CtrxEngine ge, bool falling)
    {
        int n = 0;
        // A cell of type -1 is empty. A filled cell counts when its MARK_MISC mark equals falling,
        // so true counts the piece and false counts the resting blocks.
        for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
            for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
                if (ge.getBlockType(y, x) != -1 && ge.isBlockMarked(CtrxEngine.MARK_MISC, y, x) == falling) ++n;
        return n;
    }

    /// <summary>
    /// Lays 27 blocks of one colour that the next landing destroys, clearing a match level,
    /// slams the piece and waits for the next level.
    /// </summary>
    static int clearLevel(GameDriver d)
    {
        var ge = d.Engine;
        // Read before the board is touched, so the wait ends on the level after the one being
        // played, e.g. 1 while playing level 0.
        int next = ge.getLevel() + 1;
        // Nine rows by three columns, x 5 to 7, give the 27 blocks of colour 5, written into the
        // engine rather than played.
        for (int y = 0; y != 9; ++y)
            for (int x = 5; x != 8; ++x)
                ge.setBlockType(y, x, 5);
        // hold queues space down for 20 frames and then up; its return of 15 is dropped, since the
        // caller yields until's cap instead.
        d.hold("space", 20);
        // Returns the default cap of 900 frames for the caller to yield; the level itself is
        // asserted by the caller.
        return d.until(() => ge.getLevel() == next);
    }

    [Fact]
    public void StartsWithTheBackgroundAndTheMainMenu()
    {
        // run rethrows what the script threw, so an assert failing inside steps fails the test
        // once the game has exited.
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 20;
            Assert.Equal(2, d.Screens.Length);
            Assert.IsType<BackgroundScreen>(d.Screens[0]);
            Assert.IsType<MainMenuScreen>(d.Screens[1]);
        }
    }

    /// <summary>
    /// Each row gives a play mode index, the cell count of its falling piece, and whether the
    /// engine reports block mode and pill mode; modes 5 and 6 are neither.
    /// </summary>
    [Theory]
    [InlineData(0, 3, true, false)]
    [InlineData(1, 4, true, false)]
    [InlineData(2, 3, true, false)]
    [InlineData(3, 3, true, false)]
    [InlineData(4, 3, true, false)]
    [InlineData(5, 4, false, false)]
    [InlineData(6, 3, false, false)]
    [InlineData(7, 2, false, true)]
    public void EachPlayModeStartsFromTheMenuAndLandsASlammedPiece(int mode, int cells, bool block, bool pill)
    {
        GameDriver.run(steps);
        IEnumerable<int> steps(GameDriver d)
        {
            // Seeded before the first yield, before any frame runs, so every run deals from the
            // same seed and the cell counts hold.
            d.Engine.setRandomSeed(1);
            yield return 10;
            yield return d.type("a");
            var keys = new List<string>();
            // Modes 4 to 7 lie in a second column reached with Right, then mode % 4 Downs pick the
            // row; mode 6 gives Right, Down, Down, a.
            if (4 <= mode) keys.Add("Right");
            for (int i = 0; i != mode % 4; ++i) keys.Add("Down");
            keys.Add("a");
            yield return d.type(keys.ToArray());

            Assert.Same(d.Gameplay, d.Top);
            var ge = d.Engine;
            Assert.Equal(block, ge.isPlayModeBlock());
            Assert.Equal(pill, ge.isPlayModePill());
            Assert.Equal(cells, cellCount(ge, true));
            int resting = cellCount(ge, false);

            d.hold("space", 20);
            // Either more resting cells or a score above zero shows the piece landed, and a
            // falling piece of the same size shows the next one is in play.
            yield return d.until(() => (resting < cellCount(ge, false) || 0 < ge.getScore()) && cellCount(ge, true) == cells);
            // until also ends at its cap, so the condition is asserted again here.
            Assert.True(resting < cellCount(ge, false) || 0 < ge.getScore());
            Assert.Equal(cells, cellCount(ge, true));
        }
    }

    [Fact]
    public void ClearTrixGameOverGoesBackToTheMenuWithTheMenusKeyRepeat()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            // The input manager's private repeat delay is read by reflection to compare the menu's
            // value with the game's.
            var repeatDelay = typeof(InputManager).GetField("_drep", BindingFlags.NonPublic | BindingFlags.Instance);
            yield return 10;
            object menuDelay = repeatDelay.GetValue(d.Manager.InputManager);
            yield return d.type("a", "Right", "Down", "Down", "Down", "a");
            var ge = d.Engine;
            Assert.True(ge.isPlayModePill());
            // Pill mode runs with a key repeat delay other than the menu's.
            Assert.NotEqual(menuDelay, repeatDelay.GetValue(d.Manager.InputManager));

            /* two colours that no dyad has, alternating, fill all but the piece */
            for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
                for (int x = 0; x != CtrxEngine.BOARD_WIDTH; ++x)
                    if (!ge.isBlockMarked(CtrxEngine.MARK_MISC, y, x))
                        ge.setBlockType(y, x, 3 + (x + y) % 2);
            // With the board filled, the game reaches its end, waited for up to 900 frames.
            yield return d.until(() => ge.isDone());
            yield return d.type("b");
            // After b the stack is back to the background and main menu, and the menu's repeat
            // delay must be restored.
            yield return d.until(() => d.Screens.Length == 2);
            Assert.IsType<MainMenuScreen>(d.Top);
            Assert.Equal(menuDelay, repeatDelay.GetValue(d.Manager.InputManager));
        }
    }

    [Fact]
    public void MainMenuMovesTheHighlightAndPicks()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("Down", "Down");
            // The navigation sound may sit in either of two sound instance arrays, so one of them
            // must be set.
            Assert.NotNull(d.Gameplay._sndI[MainMenuScreen.SND_MENU_NAV] ?? d.Gameplay._sndI2[MainMenuScreen.SND_MENU_NAV]);
            yield return d.type("a");
            Assert.IsType<OptionsMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void PlayModeMenuJumpsColumnsGoesBackAndStartsTheGameMusic()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("a", "b");
            Assert.IsType<MainMenuScreen>(d.Top);
            // Going back keeps a menu song, index 0 or 1; game songs start at 2.
            Assert.True(d.Gameplay._songIdx < 2);

            // Right then Left returns to the first column, so three Downs pick mode 3, whose piece
            // covers row 12, column 1.
            yield return d.type("a", "Right", "Left", "Down", "Down", "Down", "a");
            Assert.Same(d.Gameplay, d.Top);
            Assert.True(d.Engine.isBlockMarked(CtrxEngine.MARK_MISC, 12, 1));
            Assert.True(2 <= d.Gameplay._songIdx);
            yield return d.until(() => MediaPlayer.State == MediaState.Playing);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }
    }

    [Fact]
    public void PauseFreezesTheBoardAndOffersResumeControlsSettingsAndExit()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            // a, a starts the first mode, and Return, the Start key here, pauses the game and the
            // music with it.
            yield return d.type("a", "a", "Return");
            Assert.IsType<PauseMenuScreen>(d.Top);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            int frame = d.Engine.getFrame();
            yield return 30;
            Assert.Equal(frame, d.Engine.getFrame());

            yield return d.type("a");
            Assert.Same(d.Gameplay, d.Top);
            Assert.True(frame < d.Engine.getFrame());

            // The pause menu keeps its highlight across submenus: one Down reaches controls, the
            // next settings, the next exit.
            yield return d.type("Return", "Down", "a");
            Assert.IsType<ControlsScreen>(d.Top);
            yield return d.type("b", "Down", "a", "Right");
            Assert.IsType<SettingsScreen>(d.Top);
            yield return d.until(() => MediaPlayer.State == MediaState.Playing);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            yield return d.type("b", "Down", "a");
            Assert.IsType<MainMenuScreen>(d.Top);
            Assert.Equal(2, d.Screens.Length);
        }
    }

    [Fact]
    public void HowToPlayTurnsThroughThreePagesOfAnimatedBoards()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("Down", "a");
            Assert.IsType<HelpScreen>(d.Top);
            Assert.True(d.Engine.isPlayModeBlock());
            // The first help page shows a block piece marked somewhere in columns 0 to 7 of the
            // fourth row from the bottom.
            Assert.Contains(Enumerable.Range(0, 8), x => d.Engine.isBlockMarked(CtrxEngine.MARK_MISC, CtrxEngine.BOARD_HEIGHT - 4, x));
            int color = d.Engine.getBlockType(1, 4);
            // The board animates, so the colour at row 1, column 4 changes within the cap.
            yield return d.until(() => color != d.Engine.getBlockType(1, 4));
            Assert.NotEqual(color, d.Engine.getBlockType(1, 4));

            // a and Right both turn to the next page; the second page has neither mode, the third
            // has pill mode with a virus.
            yield return d.type("a");
            Assert.False(d.Engine.isPlayModeBlock() || d.Engine.isPlayModePill());
            yield return d.type("Right");
            Assert.True(d.Engine.isPlayModePill());
            Assert.True(d.Engine.isBlockVirus(2, 0));
            yield return d.type("Left", "Left");
            Assert.True(d.Engine.isPlayModeBlock());
            yield return d.type("b");
            Assert.IsType<MainMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void OptionsControlsShowsAndGoesBack()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("Down", "Down", "a", "a");
            Assert.IsType<ControlsScreen>(d.Top);
            yield return d.type("b");
            Assert.IsType<OptionsMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void OptionsSettingsSetsMusicAndEffectsVolume()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            // Options, then its second item, settings; three Rights leave music at 10, a player
            // volume of 1.0.
            yield return d.type("Down", "Down", "a", "Down", "a", "Right", "Right", "Right");
            Assert.IsType<SettingsScreen>(d.Top);
            Assert.Equal(10, SettingsScreen._volMusic);
            Assert.Equal(1.0f, MediaPlayer.Volume);

            // Ten Lefts bring music to 0, one step each, and volume 0 stops the player; one Right
            // starts it again.
            yield return d.type(Enumerable.Repeat("Left", 10).ToArray());
            Assert.Equal(0, SettingsScreen._volMusic);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            yield return d.type("Right");
            yield return d.until(() => MediaPlayer.State == MediaState.Playing);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            // The second row sets effects: level 7 is a master volume of 0.7, compared to three
            // places.
            yield return d.type("Down", "Left");
            Assert.Equal(7, SettingsScreen._volEffects);
            Assert.Equal(0.7f, SoundEffect.MasterVolume, 3);
            yield return d.type("b");
            Assert.IsType<OptionsMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void OptionsScreenSaverHidesTheMenuUntilBOrStart()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            // The third options item starts the screen saver, which hides the top screen.
            yield return d.type("Down", "Down", "a", "Down", "Down", "a");
            Assert.False(d.Top.Visible);
            yield return d.type("b");
            Assert.True(d.Top.Visible);
            // After b the highlight stays on the saver, so a starts it again; Return ends it as b
            // does.
            yield return d.type("a");
            Assert.False(d.Top.Visible);
            yield return d.type("Return");
            Assert.True(d.Top.Visible);
        }
    }

    [Fact]
    public void OptionsCreditsShowsAndGoesBack()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("Down", "Down", "a", "Up", "a");
            Assert.IsType<CreditsScreen>(d.Top);
            yield return d.type("b");
            Assert.IsType<OptionsMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void TrialStopsAtTheThirdLevelWithDemoOver()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("a", "a");
            // Two cleared levels bring the trial to level 2, where the engine's frame stops
            // advancing.
            yield return clearLevel(d);
            yield return clearLevel(d);
            Assert.Equal(2, d.Engine.getLevel());
            int frame = d.Engine.getFrame();
            yield return 10;
            Assert.Equal(frame, d.Engine.getFrame());

            yield return d.type("x");
            Assert.IsType<CantBuyScreen>(d.Top);
            // b and then a restart play from level 0, with frames advancing again.
            yield return d.type("b", "a");
            Assert.Same(d.Gameplay, d.Top);
            Assert.Equal(0, d.Engine.getLevel());
            frame = d.Engine.getFrame();
            yield return 10;
            Assert.True(frame < d.Engine.getFrame());

            yield return clearLevel(d);
            yield return clearLevel(d);
            yield return d.type("b");
            Assert.IsType<MainMenuScreen>(d.Top);
        }
    }

    [Fact]
    public void TrialUnlockLeadsToSignInAndExitToTheUpsellWhoseAExits()
    {
        // Set just before the final key, so it proves the script reached the upsell's a.
        bool asked = false;
        var driver = GameDriver.run(steps);
        Assert.True(asked);
        // That a exits the game before the script can resume, so the script never finishes.
        Assert.False(driver.Finished);

        IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("Down", "Down", "Down", "a", "x");
            Assert.IsType<CantBuyScreen>(d.Top);
            yield return d.type("b", "Down", "a");
            Assert.IsType<UpsellScreen>(d.Top);
            yield return d.type("x");
            Assert.IsType<CantBuyScreen>(d.Top);
            yield return d.type("b", "b");
            Assert.IsType<MainMenuScreen>(d.Top);
            yield return d.type("a");
            Assert.IsType<UpsellScreen>(d.Top);
            asked = true;
            yield return d.type("a");
        }
    }

    [Fact]
    public void FullGamePlaysPastTheThirdLevelAndExitsAtOnce()
    {
        // Trial mode is static and read by later tests, so finally restores it even if the run
        // throws.
        Guide.IsTrialMode = false;
        try
        {
            var driver = GameDriver.run(steps);
            Assert.False(driver.Finished);
        }
        finally
        {
            Guide.IsTrialMode = true;
        }

        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            yield return d.type("a", "a");
            for (int level = 0; level != 3; ++level)
                yield return clearLevel(d);
            Assert.Equal(3, d.Engine.getLevel());
            int frame = d.Engine.getFrame();
            yield return 10;
            Assert.True(frame < d.Engine.getFrame());

            // The keys pause and pick exit; the game leaves at once, before these thirty frames
            // are waited out.
            yield return d.type("Return", "Up", "a", "Up", "a");
            yield return 30;
        }
    }

    [Fact]
    public void MenuAndGameSongsPlayAndMoveOnWhenOneEnds()
    {
        GameDriver.run(steps);
        static IEnumerable<int> steps(GameDriver d)
        {
            yield return 10;
            int song = d.Gameplay._songIdx;
            // Menu songs are 0 and 1; when one ends the other plays, so the index turns to 1 -
            // song.
            Assert.InRange(song, 0, 1);
            yield return d.until(() => MediaPlayer.State == MediaState.Playing);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            yield return d.until(() => d.Gameplay._songIdx != song);
            Assert.Equal(1 - song, d.Gameplay._songIdx);

            yield return d.type("a", "a");
            song = d.Gameplay._songIdx;
            // A game song is one of 2 to 11, and when it ends a different one of them starts.
            Assert.InRange(song, 2, 11);
            yield return d.until(() => d.Gameplay._songIdx != song);
            Assert.InRange(d.Gameplay._songIdx, 2, 11);
            Assert.NotEqual(song, d.Gameplay._songIdx);
        }
    }
}
