/*
 * Builds the title menu, with four items or five when the game is a trial, and rebuilds it
 * whenever the trial state no longer matches the item count. drawMenu is public and takes a title,
 * a MenuManager, an optional two-column layout, descriptions and A/B labels. It uses the shared
 * layout and sound constants that the other screens also read. onAction dispatches on the item
 * text rather than its index, so the optional unlock item does not shift the other actions. Unlock
 * opens the marketplace or CantBuyScreen, and Exit in a trial shows UpsellScreen first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// The MainMenuScreen
/// </summary>
public class MainMenuScreen : Screen, MenuHandler
{
	/// <summary>
	/// Pixel positions for the title and the button prompts, also read by other screens.
	/// </summary>
	public const int TITLE_Y = 48;

	public const int BTN_A_X = 640;
	public const int BTN_A_Y = 616;
	public const int BTN_B_X = 853;
	public const int BTN_B_Y = 616;
	public const int BTN_X_X = 321;
	public const int BTN_X_Y = 616;

	private Color _stroke = new Color(Color.Black, 255); // outline
	private Color _fill = new Color(Color.White, 255); // fill
	private Color _highlight = new Color();
	private Vector2 _v1 = new Vector2();

	/// <summary>
	/// Sound identifiers passed to GameplayScreen.playSoundEffect.
	/// </summary>
	public const int SND_MENU_NAV = 4;
	public const int SND_SCREEN = 1;
	public const int SND_PLAY = 3;

	private MenuManager _mm;

	public override void loadContent()
	{
		// A new MenuManager is created so that a reload from update replaces the items instead of
		// appending to them.
		_mm = new MenuManager();
		_mm.MenuHandler = this;
		_mm.add("Play Game");  // 0
		_mm.add("How to Play");    // 1
		_mm.add("Options");    // 2
		if (Guide.IsTrialMode) {
			_mm.add("Unlock Full Game");    // 3
		}
		_mm.add("Exit");    // 3 or 4
	}

	public override void unloadContent() { }

	public override void input()
	{
		_mm.input(Manager.InputManager);
	}

	public override void update(float transition)
	{
		// The expected count includes "Unlock Full Game" only in trial mode.
		if (_mm.Items.Length != (Guide.IsTrialMode ? 5 : 4)) {
			// just in case Trial mode status changes
			loadContent();    // reload with new numbers
		}
		GameplayScreen gs = ((Concentrix.Game)Manager.Game)._gameplayScreen;
		gs.playSong(false);
	}

	public override void draw(float transition)
	{
		string title = "Concentrix";
		drawMenu(transition, title, _mm, false, null, null, "Select", null);
	}

	public void drawMenu(float transition, string title,
		MenuManager mm, bool dual, string desc1, string desc2,
		string btnA, string btnB)
	{
		SpriteBatch spriteBatch = Manager.SpriteBatch;
		spriteBatch.Begin();
		Viewport vp = Manager.GraphicsDevice.Viewport;

		int menuOffset = 0;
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
			float alpha = 1 - (float)Math.Pow(transition, 2);
			_stroke.A = (byte)(alpha * 255);
			_fill.A = (byte)(alpha * 255);
			_highlight.A = (byte)(alpha * 255);
		} else {
			_stroke.A = 255;
			_fill.A = 255;
			_highlight.A = 255;
		}

		// animate option hilight
		float animate = 1f + (float)Math.Sin((Manager.Frame % 30)
				/ 30f * 2 * Math.PI) * 0.025f;

		int lsBig = (int)(Manager.LargeFont.LineSpacing * 1.2);

		int strokeWidth = 0 < transition ? 0 : 3;
		_v1.X = -menuOffset + vp.Width / 4f;
		_v1.Y = TITLE_Y;
		ScreenManager.drawString(spriteBatch, Manager.SuperFont,
				title, _v1, _fill, _stroke, strokeWidth);
		// Only the screen titled "Concentrix" shows the trial tag, so other screens calling
		// drawMenu do not.
		if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode
				&& title == "Concentrix") {
			_v1.Y += lsBig * 1.5f;
			_v1.X += vp.Width / 3f;
			ScreenManager.drawString(spriteBatch, Manager.MediumFont,
					"TRIAL VERSION", _v1, _fill, _stroke, strokeWidth);
		}

		_v1.X = menuOffset + vp.Width / 3f;
		_v1.Y = vp.Height * 0.3f;
		// In dual mode the first half of the items, rounded down, go in the left column; five
		// items give 2 on the left and 3 in the right column at 3/5 of the width.
		int count = dual ? mm.Items.Length / 2 : mm.Items.Length;
		for (int i = 0; i != count; i++) {
			Color fill = i == mm.SelectedIndex ? _highlight : _fill;
			float scale = i == mm.SelectedIndex ? animate : 1;
			ScreenManager.drawString(spriteBatch, Manager.LargeFont,
					mm.Items[i], _v1, fill, _stroke, strokeWidth, scale);
			_v1.Y += lsBig;
		}

		if (dual) {
			_v1.X = menuOffset + vp.Width * 3 / 5f;
			_v1.Y = vp.Height * 0.3f;
			count = mm.Items.Length;
			for (int i = mm.Items.Length / 2; i != count; i++) {
				Color fill = i == mm.SelectedIndex ? _highlight : _fill;
				float scale = i == mm.SelectedIndex ? animate : 1;
				ScreenManager.drawString(spriteBatch, Manager.LargeFont,
						mm.Items[i], _v1, fill, _stroke, strokeWidth, scale);
				_v1.Y += lsBig;
			}
		}

		if (desc1 != null) {
			strokeWidth = 0 < transition ? 0 : 2;
			_v1.X = menuOffset + vp.Width / 4f;
			// A lone description gets an extra quarter line of gap; a second line is indented 32
			// pixels.
			if (desc2 == null) {
				_v1.Y += lsBig / 4;         // additional separation
			}
			ScreenManager.drawString(spriteBatch, Manager.MediumFont,
					desc1, _v1, _fill, _stroke, strokeWidth);
			if (desc2 != null) {
				_v1.Y += lsBig / 2;
				_v1.X += 32;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont,
						desc2, _v1, _fill, _stroke, strokeWidth);
			}
		}

		if (transition <= 0) {
			BackgroundScreen bs = (BackgroundScreen)Manager.Screens[0];
			if (btnA != null) {
				_v1.X = BTN_A_X;
				_v1.Y = BTN_A_Y;
				spriteBatch.Draw(bs._texBtnA, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont,
						btnA, _v1, Color.White, Color.Black, 1);
			}

			if (btnB != null) {
				_v1.X = BTN_B_X;
				_v1.Y = BTN_B_Y;
				spriteBatch.Draw(bs._texBtnB, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(spriteBatch, Manager.MediumFont,
						btnB, _v1, Color.White, Color.Black, 1);
			}
		}
		spriteBatch.End();
	}

	public override void onBeginTransitionIn()
	{
		Enabled = true;
		Visible = true;
		// The entry sound plays only when this screen is not the top of the stack.
		if (Manager.Screens[Manager.Screens.Length - 1] != this)
			((Concentrix.Game)Manager.Game)._gameplayScreen.playSoundEffect(SND_SCREEN);
	}

	public override void onEndTransitionIn()
	{
		// Runs once the entry transition ends and marks every signed-in gamer as at the menu.
		for (int i = 0; i != Gamer.SignedInGamers.Count; i++) {
			Gamer.SignedInGamers[i].Presence.PresenceMode
					= GamerPresenceMode.AtMenu;
		}
	}

	public override void onEndTransitionOut()
	{
		Enabled = false;
		Visible = false;
	}

	public void onSelectedIndexChanged(int oldSelectedIndex)
	{
		((Concentrix.Game)Manager.Game)._gameplayScreen.playSoundEffect(SND_MENU_NAV);
	}

	public void onAction()
	{
		// Items are matched by text, so entries must keep exactly these strings.
		string item = _mm.Items[_mm.SelectedIndex];
		if (item == "Play Game") {
			Manager.Add(new PlayModeMenuScreen(), 10);
		} else if (item == "How to Play") {
			Manager.Add(new HelpScreen(), 10);
		} else if (item == "Options") {
			Manager.Add(new OptionsMenuScreen(), 10);
		} else if (item == "Unlock Full Game") {
			// The controller that last gave input is treated as the purchasing player.
			int playerIndex = Manager.InputManager.getLastIndex();
			if (XnaUtils.canPlayerPurchaseContent((PlayerIndex)(playerIndex)))
				Guide.ShowMarketplace((PlayerIndex)(playerIndex));
			else
				Manager.Add(new CantBuyScreen(playerIndex), 10);
		} else if (item == "Exit") {
			if (Guide.IsTrialMode)
				Manager.Add(new UpsellScreen(), 10);
			else
				Manager.Game.Exit();
		}
	}
}
