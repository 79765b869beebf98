/*
 * Runs a three-page help screen that uses the gameplay screen's engine to show a live demo board
 * behind the text. Entering the screen, or paging with A, Left or Right, calls
 * configureGameEngine. It sets the page's play mode, steps a new game until a marker appears, then
 * paints a fixed board. Each frame, update flashes a few cells of that board in cycling types and
 * makes random moves and rotations of the falling shape. draw renders the board through
 * drawGameEngine, then the page text and button hints, sliding or fading them by the transition
 * value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


public class HelpScreen : Screen, MenuHandler
{

	private MenuManager _mm = new MenuManager();
	/// <summary>
	/// draw rewrites the alpha of these colours every frame for the fade, and _highlight also takes
	/// its RGB from the background hue.
	/// </summary>
	private Color _stroke = new Color(Color.Black, 255);
	private Color _fill = new Color(Color.White, 255);
	private Color _highlight = new Color();
	/// <summary>
	/// Single reusable position for every string and button drawn; each use overwrites it first.
	/// </summary>
	private Vector2 _v1 = new Vector2();
	/// <summary>
	/// Current page, 1 to 3; it selects the play mode, board layout, flashing pattern and text.
	/// </summary>
	private int _help = 1;


	/// <summary>
	/// Counts frames up to _countNext, when the demo makes its next random move.
	/// </summary>
	private int _count = 0;
	private int _countNext = 60;
	private Random _random = new Random();
	/// <summary>
	/// _delCount is the frame within the current flash cycle; _delColor steps through 0 to 6 each
	/// frame and is the block type painted into flashing cells.
	/// </summary>
	private int _delCount = 0;
	private int _delColor = 0;

	public override void loadContent()
	{
	}

	public override void unloadContent()
	{
	}

	public override void input()
	{
		if (Visible)
		{
			InputManager input = Manager.InputManager;

			_mm.input(input);

			// B leaves the screen; otherwise A or Right pages forward and Left pages back, and
			// held arrows keep paging through isKeyRepeatEvent.
			if (input.isKeyDownEvent(InputManager.KEY_B))
				Manager.Remove(this, 10);
			else if (input.isKeyDownEvent(InputManager.KEY_A) || input.isKeyDownEvent(InputManager.KEY_RIGHT) || input.isKeyRepeatEvent(InputManager.KEY_RIGHT))
			{
				GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
				gameplayScreen.playSoundEffect(MainMenuScreen.SND_SCREEN);

				// Forward wrap: 1→2, 2→3, 3→1. The -1 makes the page 0-based, the +1 advances it,
				// and % 3 + 1 returns to 1-based.
				_help = (_help - 1 + 1) % 3 + 1;
				// Rebuilding the board is what changes the demo; without it the text would change
				// but the previous page's board would remain.
				configureGameEngine();
			}
			else if (input.isKeyDownEvent(InputManager.KEY_LEFT) || input.isKeyRepeatEvent(InputManager.KEY_LEFT))
			{
				GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
				gameplayScreen.playSoundEffect(MainMenuScreen.SND_SCREEN);

				// Backward wrap that adds 2 instead of subtracting 1, so the operand never goes
				// negative: 1→3, 2→1, 3→2.
				_help = (_help - 1 + 2) % 3 + 1;
				configureGameEngine();
			}
		}
	}

	public override void update(float transition)
	{
		GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		CtrxEngine ge = gameplayScreen._ge;

		// Pre-increment then modulo, so flashing cells take a new type every frame, cycling 0 to
		// 6.
		_delColor = (++_delColor) % 7;

		if (_help == 1)
		{
			// Page 1 runs a 240-frame cycle in four 60-frame phases: three cells sharing first
			// index 1, then three sharing second index 4, then a diagonal, then none. Cells
			// leaving a flash go back to type 1, which is the value configureGameEngine laid in
			// all of them.
			_delCount = (++_delCount) % 240;
			if (_delCount < 60)
			{
				ge.setBlockType(1, 3, _delColor);
				ge.setBlockType(1, 4, _delColor);
				ge.setBlockType(1, 5, _delColor);
			}
			else if (_delCount < 120)
			{
				ge.setBlockType(1, 3, 1);
				ge.setBlockType(1, 5, 1);
				ge.setBlockType(0, 4, _delColor);
				ge.setBlockType(1, 4, _delColor);
				ge.setBlockType(2, 4, _delColor);
			}
			else if (_delCount < 180)
			{
				ge.setBlockType(0, 4, 1);
				ge.setBlockType(1, 4, 1);
				ge.setBlockType(2, 4, _delColor);
				ge.setBlockType(1, 5, _delColor);
				ge.setBlockType(0, 6, _delColor);
			}
			else
			{
				ge.setBlockType(2, 4, 1);
				ge.setBlockType(1, 5, 1);
				ge.setBlockType(0, 6, 1);
			}
		}
		else if (_help == 2)
		{
			// Page 2 runs a 120-frame cycle: for 60 frames every cell with first index 1 flashes,
			// and for the next 60 frames those cells show the same types configureGameEngine laid
			// there.
			_delCount = (++_delCount) % 120;
			if (_delCount < 60)
			{
				for (int x = 0; x != 8; ++x)
					ge.setBlockType(1, x, _delColor);
			}
			else
			{
				ge.setBlockType(1, 0, 2);
				ge.setBlockType(1, 1, 5);
				ge.setBlockType(1, 2, 5);
				ge.setBlockType(1, 3, 5);
				ge.setBlockType(1, 4, 6);
				ge.setBlockType(1, 5, 1);
				ge.setBlockType(1, 6, 1);
				ge.setBlockType(1, 7, 4);
			}
		}
		else
		{
			// Page 3 runs a 180-frame cycle: four cells sharing first index 1 flash, then four
			// sharing second index 4, then a 60-frame rest with those cells at type 1.
			_delCount = (++_delCount) % 180;
			if (_delCount < 60)
			{
				ge.setBlockType(1, 3, _delColor);
				ge.setBlockType(1, 4, _delColor);
				ge.setBlockType(1, 5, _delColor);
				ge.setBlockType(1, 6, _delColor);
			}
			else if (_delCount < 120)
			{
				ge.setBlockType(1, 3, 1);
				ge.setBlockType(1, 5, 1);
				ge.setBlockType(1, 6, 1);
				ge.setBlockType(0, 4, _delColor);
				ge.setBlockType(1, 4, _delColor);
				ge.setBlockType(2, 4, _delColor);
				ge.setBlockType(3, 4, _delColor);
			}
			else
			{
				ge.setBlockType(0, 4, 1);
				ge.setBlockType(1, 4, 1);
				ge.setBlockType(2, 4, 1);
				ge.setBlockType(3, 4, 1);
			}
		}

		// Every _countNext frames a random r in 0..4 is drawn. Values 0 and 1 move right or left
		// with the move sound and wait 30 frames. Values 2 and 3 rotate with the rotate sound and
		// wait 60. A 4 does nothing and waits 15. Example: r = 2 rotates right, and the next
		// choice comes 60 frames later.
		if (++_count == _countNext)
		{
			_count = 0;
			int r = _random.Next(5);

			switch (r)
			{
			case 0:
				ge.playerMoveRight();
				break;
			case 1:
				ge.playerMoveLeft();
				break;
			case 2:
				ge.playerRotateRight();
				break;
			case 3:
				ge.playerRotateLeft();
				break;
			}

			if (r == 4)
				_countNext = 15;
			else
			{
				gameplayScreen.playSoundEffect(r < 2 ? CtrxEngine.SOUND_MOVE : CtrxEngine.SOUND_ROTATE);
				_countNext = r < 2 ? 30 : 60;
			}
		}

		// Called every frame with false; what that does is decided inside GameplayScreen.
		gameplayScreen.playSong(false);
	}

	public override void draw(float transition)
	{
		drawGameEngine(transition);

		string title = _help == 1 ? "Help 1/3" : _help == 2 ? "Help 2/3" : "Help 3/3";
		string next = "More";
		string back = "Back";
		string prev = null;

		SpriteBatch spriteBatch = Manager.SpriteBatch;
		spriteBatch.Begin();

		Viewport viewport = Manager.GraphicsDevice.Viewport;
		int pixelMoveX = 0;

		// The slide offset grows with the square of a negative transition: at -0.5 on a 1280-wide
		// viewport, 0.25 × 1280 × 0.75 = 240 pixels. The title moves left by it and the other text
		// moves right.
		if (transition < 0f)
			pixelMoveX = (int)((float)Math.Pow(transition, 2) * viewport.Width * 3f / 4f);

		// Screens[0] is cast to BackgroundScreen here and for the button textures, so that screen
		// must be first in the list.
		Color hueFG = ((BackgroundScreen)Manager.Screens[0]).HueFG;
		_highlight.R = hueFG.R;
		_highlight.G = hueFG.G;
		_highlight.B = hueFG.B;
		float alpha;

		// On a positive transition all three colours fade as 1 − t²: at t = 0.5 alpha is 0.75,
		// which is 191 as a byte. Otherwise they are opaque.
		if (0f < transition)
		{
			alpha = 1f - (float)Math.Pow(transition, 2);
			_stroke.A = (byte)(alpha * 255);
			_fill.A = (byte)(alpha * 255);
			_highlight.A = (byte)(alpha * 255);
		}
		else
		{
			_stroke.A = 255;
			_fill.A = 255;
			_highlight.A = 255;
		}

		int lsBig = (int)(1.2 * Manager.LargeFont.LineSpacing);

		// Outlines are dropped while fading in; otherwise the title gets width 3 and the other
		// text width 2.
		int strokeWidth = 0f < transition ? 0 : 3;

		_v1.X = -pixelMoveX + viewport.Width / 4f;
		_v1.Y = MainMenuScreen.TITLE_Y;
		ScreenManager.drawString(spriteBatch, Manager.SuperFont, title, _v1, _fill, _stroke, strokeWidth, 1f);

		strokeWidth = 0f < transition ? 0 : 2;

		string nextShape = "next";

		_v1.X = pixelMoveX + GameplayScreen.PREVIEW_X + 55;
		_v1.Y = 80;
		ScreenManager.drawString(spriteBatch, Manager.MediumFont, nextShape, _v1, _fill, _stroke, strokeWidth, 1f);
		nextShape = "shape";
		_v1.X -= 8;
		_v1.Y += 22;
		ScreenManager.drawString(spriteBatch, Manager.MediumFont, nextShape, _v1, _fill, _stroke, strokeWidth, 1f);

		string mode = _help == 1 ? "[ RingTrix, BlokTrix, RainTrix," : _help == 2 ? "[ QuarTrix, TriTrix ]" : "[ ClearTrix ]";

		_v1.X = pixelMoveX + viewport.Width / 4f + 213;
		_v1.Y = MainMenuScreen.TITLE_Y + lsBig * 1.5f;

		// The lists for pages 2 and 3 fit on one line shifted 50 pixels right. Page 1 continues
		// its list on a second line, 182 pixels further right and half a big line spacing down.
		if (_help != 1)
			_v1.X += 50;

		ScreenManager.drawString(spriteBatch, Manager.MediumFont, mode, _v1, _fill, _stroke, strokeWidth, 1f);

		if (_help == 1)
		{
			mode = "RadTrix, CoolTrix ]";
			_v1.X += 182;
			_v1.Y += lsBig / 2;
			ScreenManager.drawString(spriteBatch, Manager.MediumFont, mode, _v1, _fill, _stroke, strokeWidth, 1f);
		}

		mode = "Move and rotate the falling shape...";
		_v1.X = pixelMoveX + viewport.Width / 4f - viewport.Width / 16f;
		// lsBig is truncated by its int cast and lsBig / 2 is integer division, so this line sits
		// about one and a half big line spacings plus 3 pixels above y 368.
		_v1.Y = 368 - lsBig - lsBig / 2 - 3;
		ScreenManager.drawString(spriteBatch, Manager.MediumFont, mode, _v1, _fill, _stroke, strokeWidth, 1f);

		mode = _help == 1 ? "...to get 3 in a row or column of the same color." : _help == 2 ? "...to form an unbroken ring around the board." : "...to get 4 in a row or column of the same color.";
		_v1.X = pixelMoveX + viewport.Width / 4f + 120;
		_v1.Y = 498;
		ScreenManager.drawString(spriteBatch, Manager.MediumFont, mode, _v1, _fill, _stroke, strokeWidth, 1f);
		mode = _help == 1 ? "In some play modes, diagonals also count!" : _help == 2 ? "Try to complete multiple rings at once!" : "Clear a level by destroying all the targets.";
		_v1.Y += lsBig / 2;
		_v1.X += 32;
		ScreenManager.drawString(spriteBatch, Manager.MediumFont, mode, _v1, _fill, _stroke, strokeWidth, 1f);

		// Button hints appear only when transition is at or below zero, and they do not slide.
		// prev is null here, so the X hint is not drawn.
		if (transition <= 0f)
		{
			if (next != null)
			{
				_v1.X = MainMenuScreen.BTN_A_X;
				_v1.Y = MainMenuScreen.BTN_A_Y;
				spriteBatch.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnA, _v1, Color.White);

				_v1.X += 40;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont, next, _v1, Color.White, Color.Black, 1, 1f);
			}
			if (back != null)
			{
				_v1.X = MainMenuScreen.BTN_B_X;
				_v1.Y = MainMenuScreen.BTN_B_Y;
				spriteBatch.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnB, _v1, Color.White);

				_v1.X += 40;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont, back, _v1, Color.White, Color.Black, 1, 1f);
			}
			if (prev != null)
			{
				_v1.X = MainMenuScreen.BTN_X_X;
				_v1.Y = MainMenuScreen.BTN_X_Y;
				spriteBatch.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnX, _v1, Color.White);

				_v1.X += 40;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont, prev, _v1, _highlight, Color.Black, 1, 1f);
			}
		}

		spriteBatch.End();
	}

	private void drawGameEngine(float transition)
	{
		SpriteBatch spriteBatch = Manager.SpriteBatch;
		GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;

		// The empty board is drawn at every transition value, but blocks and preview only when
		// transition is exactly zero, so they are absent while sliding or fading.
		gameplayScreen.drawEmptyBoard(transition);

		if (transition == 0)
		{
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Matrix.CreateTranslation(GameplayScreen.BOARD_X, GameplayScreen.BOARD_Y, 0));
			gameplayScreen.drawBoardBlocks();
			spriteBatch.End();

			// 315 / BOARD_HEIGHT is integer division, so the per-unit size is truncated before
			// being multiplied by the height difference. The result shifts the preview up and left
			// by the same amount.
			int previewOffset = (CtrxEngine.BOARD_HEIGHT - CtrxEngine.PREVIEW_HEIGHT) * (315 / CtrxEngine.BOARD_HEIGHT);
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Matrix.CreateTranslation(GameplayScreen.PREVIEW_X - previewOffset, GameplayScreen.PREVIEW_Y - previewOffset, 0));
			gameplayScreen.drawPreviewBlocks();
			spriteBatch.End();
		}
	}

	private void configureGameEngine()
	{
		GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		CtrxEngine ge = gameplayScreen._ge;

		ge.setPlayMode(_help == 1 ? CtrxEngine.PLAYMODE_RINGTRIX : _help == 2 ? CtrxEngine.PLAYMODE_TETRIX : CtrxEngine.PLAYMODE_DRTRIX);
		ge.newGame();

		// Steps the fresh game one frame at a time until any of the eight cells at first index
		// BOARD_HEIGHT − 4 carries MARK_MISC. There is no frame limit, so the loop ends only once
		// the engine sets that mark.
		while (true)
		{
			bool resetDone = false;

			for (int x = 0; x != 8; ++x)
				if (ge.isBlockMarked(CtrxEngine.MARK_MISC, CtrxEngine.BOARD_HEIGHT - 4, x))
				{
					resetDone = true;
					break;
				}

			if (resetDone)
				break;

			ge.processFrame();
		}

		// Then overwrites chosen cells with a fixed layout per page; update's flashing for pages 1
		// and 2 restores the types set here.
		if (_help == 1)
		{
			ge.setBlockType(0, 0, 1);
			ge.setBlockType(1, 0, 0);
			ge.setBlockType(0, 2, 0);
			ge.setBlockType(1, 2, 0);
			ge.setBlockType(2, 2, 2);
			ge.setBlockType(3, 2, 0);
			ge.setBlockType(0, 3, 2);
			ge.setBlockType(1, 3, 1);
			ge.setBlockType(0, 4, 1);
			ge.setBlockType(1, 4, 1);
			ge.setBlockType(2, 4, 1);
			ge.setBlockType(0, 5, 0);
			ge.setBlockType(1, 5, 1);
			ge.setBlockType(0, 6, 1);
			ge.setBlockType(1, 6, 2);
			ge.setBlockType(2, 6, 2);
			ge.setBlockType(0, 7, 0);
			ge.setBlockType(1, 7, 2);
			ge.setBlockType(2, 7, 0);
			ge.setBlockType(3, 7, 2);
		}
		else if (_help == 2)
		{
			ge.setBlockType(0, 0, 2);
			ge.setBlockType(1, 0, 2);
			ge.setBlockType(2, 0, 2);
			ge.setBlockType(3, 0, 0);
			ge.setBlockType(3, 0, 0);
			ge.setBlockType(0, 1, 2);
			ge.setBlockType(1, 1, 5);
			ge.setBlockType(2, 1, 0);
			ge.setBlockType(3, 1, 0);
			ge.setBlockType(4, 1, 3);
			ge.setBlockType(5, 1, 3);
			ge.setBlockType(0, 2, 5);
			ge.setBlockType(1, 2, 5);
			ge.setBlockType(2, 2, 0);
			ge.setBlockType(3, 2, 3);
			ge.setBlockType(4, 2, 3);
			ge.setBlockType(1, 3, 5);
			ge.setBlockType(2, 3, 6);
			ge.setBlockType(0, 4, 6);
			ge.setBlockType(1, 4, 6);
			ge.setBlockType(2, 4, 6);
			ge.setBlockType(0, 5, 1);
			ge.setBlockType(1, 5, 1);
			ge.setBlockType(0, 6, 1);
			ge.setBlockType(1, 6, 1);
			ge.setBlockType(0, 7, 4);
			ge.setBlockType(1, 7, 4);
			ge.setBlockType(2, 7, 4);
			ge.setBlockType(3, 7, 4);
		}
		else
		{
			// Page 3 first sets the 10 × 8 area to type -1 and clears MARK_VIRUS there, so virus
			// marks come only from the cells set below.
			for (int y = 0; y != 10; ++y)
				for (int x = 0; x != 8; ++x)
				{
					ge.setBlockType(y, x, -1);
					ge.setBlockMarked(CtrxEngine.MARK_VIRUS, y, x, false);
				}

			ge.setBlockType(0, 0, 0);
			ge.setBlockMarked(CtrxEngine.MARK_PILLH, 0, 0, true);
			ge.setBlockType(2, 0, 0);
			ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 2, 0, true);
			ge.setBlockType(3, 0, 0);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 3, 0, true);
			ge.setBlockType(4, 0, 0);
			ge.setBlockType(6, 0, 0);
			ge.setBlockType(0, 1, 2);
			ge.setBlockType(4, 2, 2);
			ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 4, 2, true);
			ge.setBlockType(5, 2, 2);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 5, 2, true);
			ge.setBlockType(6, 2, 2);
			ge.setBlockType(0, 3, 0);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 0, 3, true);
			ge.setBlockType(1, 3, 1);
			ge.setBlockType(0, 4, 1);
			ge.setBlockMarked(CtrxEngine.MARK_PILLH, 0, 4, true);
			ge.setBlockType(1, 4, 1);
			ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 1, 4, true);
			ge.setBlockType(2, 4, 1);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 2, 4, true);
			ge.setBlockType(3, 4, 1);
			ge.setBlockType(0, 5, 0);
			ge.setBlockType(1, 5, 1);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 1, 5, true);
			ge.setBlockType(2, 5, 2);
			ge.setBlockType(0, 6, 2);
			ge.setBlockMarked(CtrxEngine.MARK_PILLV, 0, 6, true);
			ge.setBlockType(1, 6, 0);
			ge.setBlockType(7, 6, 0);
			ge.setBlockMarked(CtrxEngine.MARK_PILLH, 7, 6, true);
			ge.setBlockType(5, 7, 2);
			ge.setBlockMarked(CtrxEngine.MARK_VIRUS, 5, 7, true);
			ge.setBlockType(6, 7, 2);
			ge.setBlockMarked(CtrxEngine.MARK_PILLH, 6, 7, true);
			ge.setBlockType(7, 7, 2);
		}

		// Restarts the flash cycle at its first phase for the new page.
		_delCount = 0;
	}

	public override void onBeginTransitionIn()
	{
		Enabled = true;
		Visible = true;
		GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		gameplayScreen.playSoundEffect(MainMenuScreen.SND_SCREEN);
		gameplayScreen.onBeginTransitionIn();

		// Every entry starts on page 1, whichever page was shown when the screen was last left.
		_help = 1;
		configureGameEngine();
	}

	public override void onEndTransitionOut()
	{
		Enabled = false;
		Visible = false;
	}

	/// <summary>
	/// MenuHandler callback; it plays the navigation sound and ignores the old index.
	/// </summary>
	public void onSelectedIndexChanged(int oldSelectedIndex)
	{
		GameplayScreen gameplayScreen = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		gameplayScreen.playSoundEffect(MainMenuScreen.SND_MENU_NAV);
	}

	/// <summary>
	/// Does nothing, because paging is handled directly in input.
	/// </summary>
	public void onAction()
	{
	}

	private string[] _items = new string[]
	{
		"game by Alex Sample",
		"music by Quiet Harbor"
	};
}
