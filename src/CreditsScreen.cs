/*
 * Draws a static credits page and closes it when B is pressed. update keeps requesting the
 * non-game song. draw shares its layout with the other menu screens. The title slides left and the
 * text slides right by the same offset when transition is negative, everything fades in while it
 * is positive, and the button prompts appear only once the fade-in is over.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The CreditsScreen
/// </summary>
public class CreditsScreen : Screen, MenuHandler
{
	private MenuManager _mm = new MenuManager();

	private Color _stroke = new Color(Color.Black, 255);
	private Color _fill = new Color(Color.White, 255);
	private Color _highlight = new Color();
	private Vector2 _v1 = new Vector2();

	private string[] _items = {
		"game by Alex Example",
		"music by Sample Sound"
	};

	public override void loadContent()
	{
	}

	public override void unloadContent() { }

	public override void input()
	{
		if (Visible) {
			_mm.input(Manager.InputManager);
			if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B)) {
				// Removal is requested every time B is pressed while the screen is visible; no
				// flag guards repeated requests.
				Manager.Remove(this, 10);
			}
		}
	}

	public override void update(float transition)
	{
		GameplayScreen gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		gs.playSong(false);
	}

	public override void draw(float transition)
	{
		string title = "Credits";
		string desc1 = "Visit   www.gamestudio.example   for more";
		string desc2 = "great games and free downloadable content";
		string btnA = null;
		string btnB = "Back";
		string btnX = null;

		SpriteBatch sb = Manager.SpriteBatch;
		sb.Begin();
		Viewport vp = Manager.GraphicsDevice.Viewport;

		int menuOffset = 0;
		// Leaving slide, growing with the square of the negative transition and reaching three
		// quarters of the viewport width at -1.
		if (transition < 0) {
			menuOffset = (int)(Math.Pow(transition, 2)
					* vp.Width * 3 / 4);
		}

		Color cfg = ((BackgroundScreen)Manager.Screens[0]).HueFG;
		_highlight.R = cfg.R;
		_highlight.G = cfg.G;
		_highlight.B = cfg.B;

		// fade in menu
		if (0 < transition) {
			// Fade-in alpha; a transition of 0.5 gives (byte)(0.75 * 255) = 191.
			float alpha = 1 - (float)Math.Pow(transition, 2);
			_stroke.A = (byte)(alpha * 255);
			_fill.A = (byte)(alpha * 255);
			_highlight.A = (byte)(alpha * 255);
		} else {
			_stroke.A = 255;
			_fill.A = 255;
			_highlight.A = 255;
		}

		int lsBig = (int)(Manager.LargeFont.LineSpacing * 1.2);

		int strokeWidth = 0 < transition ? 0 : 3;
		_v1.X = -menuOffset + vp.Width / 4f;
		_v1.Y = MainMenuScreen.TITLE_Y;
		ScreenManager.drawString(sb, Manager.SuperFont,
				title, _v1, _fill, _stroke, strokeWidth);

		_v1.X = menuOffset + vp.Width / 3f;
		_v1.Y = vp.Height * 0.3f;
		int count = _items.Length;
		for (int i = 0; i != count; i++) {
			Color fill = _fill;
			float scale = 1;
			ScreenManager.drawString(sb, Manager.LargeFont,
					_items[i], _v1, fill, _stroke, strokeWidth, scale);
			// Each credit line moves down by one and a half lsBig; a LargeFont line spacing of 40
			// gives lsBig 48 and a 72 pixel step.
			_v1.Y += lsBig;
			_v1.Y += lsBig / 2;      // extra separation
		}

		if (desc1 != null) {
			// The description outline is 2 pixels, thinner than the title's 3, and is dropped
			// while fading in.
			strokeWidth = 0 < transition ? 0 : 2;
			_v1.X = menuOffset + vp.Width / 4f;
			_v1.Y += lsBig / 2;      // extra separation
			ScreenManager.drawString(sb, Manager.MediumFont,
					desc1, _v1, _fill, _stroke, strokeWidth);
			if (desc2 != null) {
				_v1.Y += lsBig / 2;
				// The second description line is indented 64 pixels to the right of the first.
				_v1.X += 64;
				ScreenManager.drawString(sb, Manager.MediumFont,
						desc2, _v1, _fill, _stroke, strokeWidth);
			}
		}

		// draw version number
		_v1.X = menuOffset + vp.Width / 4f;
		// The version text sits on the button row, at a quarter of the width plus the slide
		// offset, and is drawn even during the fade-in.
		_v1.Y = MainMenuScreen.BTN_A_Y;
		ScreenManager.drawString(sb, Manager.SmallFont,
				"v 1.0", _v1, _fill, _stroke, 1);


		// The background screen, always at index 0, supplies the button icon textures.
		if (transition <= 0) {
			BackgroundScreen bs = (BackgroundScreen)Manager.Screens[0];
			if (btnA != null) {
				_v1.X = MainMenuScreen.BTN_A_X;
				_v1.Y = MainMenuScreen.BTN_A_Y;
				sb.Draw(bs._texBtnA, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont,
						btnA, _v1, Color.White, Color.Black, 1);
			}

			if (btnB != null) {
				_v1.X = MainMenuScreen.BTN_B_X;
				_v1.Y = MainMenuScreen.BTN_B_Y;
				sb.Draw(bs._texBtnB, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont,
						btnB, _v1, Color.White, Color.Black, 1);
			}

			if (btnX != null) {
				_v1.X = MainMenuScreen.BTN_X_X;
				_v1.Y = MainMenuScreen.BTN_X_Y;
				sb.Draw(bs._texBtnX, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont,
						btnX, _v1, _highlight, Color.Black, 1);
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
	}
}
