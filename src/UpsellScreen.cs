/*
 * Shows a trial-mode prompt to unlock the full game, with feature lines, two message lines and
 * A/B/X button prompts. Each input call first removes the screen once Guide reports the game is no
 * longer in trial mode. A exits the game, B removes the screen, and X either opens the marketplace
 * for the player who pressed it or pushes a CantBuyScreen when that player cannot purchase. update
 * keeps the song playing. draw shares ControlsScreen's scheme: a negative transition slides
 * content sideways, a positive one fades alpha, and a single position field is reused for every
 * element.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

public class UpsellScreen : Screen, MenuHandler
{
	private MenuManager _mm = new MenuManager();

	private Color _stroke = new Color(Color.Black, 255);
	private Color _fill = new Color(Color.White, 255);
	private Color _highlight;
	private Vector2 _v1;

	/// <summary>
	/// These lines are drawn top to bottom, each stepped one line height down and 32 pixels right
	/// of the one before.
	/// </summary>
	private string[] _items = new string[]
	{
		"8 challenging play modes,", "12 original music tracks,",
		"experience Concentrix!"
	};

	public override void loadContent()
	{
	}
	
	public override void unloadContent() {}

	public override void input()
	{
		// The check runs before the Visible test, so the purchase state is polled on every input
		// call.
		if (!Guide.IsTrialMode)
			Manager.Remove(this, 10);

		if (Visible)
		{
			_mm.input(Manager.InputManager);

			if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_A))
			{
				Manager.Game.Exit();
			}
			else if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B))
			{
				Manager.Remove(this, 10);
			}
			else if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_X))
			{
				// The marketplace is opened for the player index that last pressed X, not for a
				// fixed controller.
				int playerIndex = Manager.InputManager.getLastX();
				if (XnaUtils.canPlayerPurchaseContent((PlayerIndex)playerIndex))
				{
					Guide.ShowMarketplace((PlayerIndex)playerIndex);
				}
				else
				{
					Manager.Add(new CantBuyScreen(playerIndex), 10);
				}
			}
		}
	}

	public override void update(float transition)
	{
		((Concentrix.Game)Manager.Game)._gameplayScreen.playSong(false);
	}

	public override void draw(float transition)
	{
		const string header = "Unlock Full Game";
		const string msg1 = "Visit   www.gamestudio.example   for more";
		const string msg2 = "great games and free downloadable content";
		const string btnA = "Exit";
		const string btnB = "Main Menu";
		const string btnX = "Unlock Full Game";

		SpriteBatch sb = Manager.SpriteBatch;
		sb.Begin();

		Viewport vp = Manager.GraphicsDevice.Viewport;

		int adj = 0;
		if (transition < 0)
		{
			adj = (int)(Math.Pow(transition, 2) * vp.Width * 3 / 4);
		}

		Color color = ((BackgroundScreen)Manager.Screens[0]).HueFG;
		_highlight.R = color.R;
		_highlight.G = color.G;
		_highlight.B = color.B;

		if (transition > 0)
		{
			float a = 1 - (float)Math.Pow(transition, 2);
			_stroke.A = (byte)(a * 255);
			_fill.A = (byte)(a * 255);
			_highlight.A = (byte)(a * 255);
		}
		else
		{
			_stroke.A = 255;
			_fill.A = 255;
			_highlight.A = 255;
		}

		// The line step is 1.2 times the large font's spacing. For example, a spacing of 40 gives
		// a step of 48.
		int inc = (int)(1.2 * Manager.LargeFont.LineSpacing);
		int strokeWidth = transition > 0 ? 0 : 3;

		_v1.X = -adj + vp.Width / 4f;
		_v1.Y = MainMenuScreen.TITLE_Y;
		_v1.X -= vp.Width / 16f;
		ScreenManager.drawString(sb, Manager.SuperFont, header, _v1, _fill, _stroke, strokeWidth, 1.0f);

		_v1.X = adj + vp.Width / 3f;
		_v1.Y = vp.Height * 0.3f;
		int numItems = _items.Length;

		// The start point is pulled back by a sixteenth of the width plus 32. Since the loop adds
		// 32 after each line, the three items land at base - 32, base and base + 32.
		_v1.X -= vp.Width / 16f;
		_v1.X -= 32;
		
		for (int i = 0; i != numItems; ++i)
		{
			Color c = _fill;
			float uiscale = 1.0f;
			ScreenManager.drawString(sb, Manager.LargeFont, _items[i], _v1, c, _stroke, strokeWidth, uiscale);
			_v1.Y += inc;
			_v1.X += 32;
		}

		// The smaller message text uses a thinner outline of 2.
		strokeWidth = transition > 0 ? 0 : 2;

		if (msg1 != null)
		{
			_v1.X = adj + vp.Width / 4f;
			// Y continues from below the last item, which is 0.3 * height plus three steps, and
			// then drops half a step.
			_v1.Y += inc / 2;

			ScreenManager.drawString(sb, Manager.MediumFont, msg1, _v1, _fill, _stroke, strokeWidth, 1.0f);
		}

		if (msg2 != null)
		{
			_v1.Y += inc / 2;
			// The second message is indented 64 pixels past the first.
			_v1.X += 64;
			ScreenManager.drawString(sb, Manager.MediumFont, msg2, _v1, _fill, _stroke, strokeWidth, 1.0f);
		}

		if (transition <= 0)
		{
			if (btnA != null)
			{
				_v1.X = MainMenuScreen.BTN_A_X;
				_v1.Y = MainMenuScreen.BTN_A_Y;

				sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnA, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont, btnA, _v1,
					Color.White, Color.Black, 1, 1.0f);
			}

			if (btnB != null)
			{
				_v1.X = MainMenuScreen.BTN_B_X;
				_v1.Y = MainMenuScreen.BTN_B_Y;
				
				sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnB, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont, btnB, _v1,
					Color.White, Color.Black, 1, 1.0f);
			}

			if (btnX != null)
			{
				_v1.X = MainMenuScreen.BTN_X_X;
				_v1.Y = MainMenuScreen.BTN_X_Y;

				sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnX, _v1, Color.White);
				_v1.X += 40;

				// Milliseconds is only the 0-999 millisecond part of the total time, so the sine
				// completes one cycle per second.
				float milliseconds = ScreenManager._gameTime.TotalGameTime.Milliseconds;
				float s = (float)Math.Sin(milliseconds / 1000f * 2.0f * Math.PI);
				Color c = (s < 0 ? Color.Black : Color.White);

				// The X label pulses around the highlight hue, blending up to 25% toward white
				// while the sine is positive and toward black while it is negative. At 250 ms, s =
				// 1, so the color is 25% of the way to white.
				Color fill = Color.Lerp(_highlight, c, Math.Abs(s) * 0.25f);

				ScreenManager.drawString(sb, Manager.MediumFont, btnX, _v1,
					fill, Color.Black, 1, 1.0f);
			}
		}

		sb.End();
	}

	public override void onBeginTransitionIn()
	{
		Enabled = true;
		Visible = true;

		((Concentrix.Game)Manager.Game)._gameplayScreen.playSoundEffect(MainMenuScreen.SND_SCREEN);
	}

	public override void onEndTransitionOut()
	{
		Enabled = false;
		Visible = false;
	}

	public void onSelectedIndexChanged(int oldSelectedIndex)
	{
		((Concentrix.Game)Manager.Game)._gameplayScreen.playSoundEffect(MainMenuScreen.SND_MENU_NAV);
	}

	public void onAction()
	{
		// NA
	}
}
