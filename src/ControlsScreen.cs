/*
 * Shows a static controller diagram with a "Controls" header and a Back prompt, as one screen in
 * the ScreenManager stack. loadContent points the menu manager's callbacks at this screen and
 * loads the controller texture. Each frame, input forwards polled input to the menu manager, and B
 * removes the screen. The signed transition value drives the drawing: a negative value slides the
 * header left and the controller right, and a positive value fades everything by lowering alpha.
 * Color and position are held in fields that each draw call overwrites.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class ControlsScreen : Screen, MenuHandler
{
	private MenuManager _mm = new MenuManager();
	private Texture2D _texController;

	private Color _stroke = new Color(Color.Black, 255);
	private Color _fill = new Color(Color.White, 255);
	private Color _highlight;
	private Vector2 _v1;

	public override void loadContent()
	{
		// The menu manager reports selection changes and actions through MenuHandler, so this
		// screen's onSelectedIndexChanged plays the navigation sound.
		_mm.MenuHandler = this;

		ContentManager content = Manager.Game.Content;
		_texController = content.Load<Texture2D>("Textures/controller");
	}
	
	public override void unloadContent() {}

	public override void input()
	{
		if (Visible)
		{
			_mm.input(Manager.InputManager);

			if (Manager.InputManager.isKeyDownEvent(InputManager.KEY_B))
			{
				Manager.Remove(this, 10);
			}
		}
	}

	public override void update(float transition)
	{
		// The song is started only when the screen directly beneath this one is not
		// PauseMenuScreen. The index Length - 2 needs at least two screens on the stack.
		if (!(Manager.Screens[Manager.Screens.Length - 2] is PauseMenuScreen))
		{
			((Concentrix.Game)Manager.Game)._gameplayScreen.playSong(false);
		}
	}

	public override void draw(float transition)
	{
		const string header = "Controls";
		string btnA = null;
		string btnB = "Back";

		SpriteBatch sb = Manager.SpriteBatch;
		sb.Begin();

		Viewport vp = Manager.GraphicsDevice.Viewport;

		int adj = 0;
		if (transition < 0)
		{
			// The slide offset grows with the square of the transition. For example, with
			// transition -0.5 and a width of 1280, it is 0.25 * 1280 * 3 / 4 = 240.
			adj = (int)(Math.Pow(transition, 2) * vp.Width * 3 / 4);
		}

		// The highlight hue comes from the BackgroundScreen at stack index 0, and the cast throws
		// if another screen sits there.
		Color color = ((BackgroundScreen)Manager.Screens[0]).HueFG;
		_highlight.R = color.R;
		_highlight.G = color.G;
		_highlight.B = color.B;

		if (transition > 0)
		{
			// The alpha falls off with the square of the transition. For example, transition 0.5
			// gives a = 0.75, which is stored as byte 191.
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

		// While fading out, the text is drawn with no outline.
		int strokeWidth = transition > 0 ? 0 : 3;

		_v1.X = -adj + vp.Width / 4f;
		_v1.Y = MainMenuScreen.TITLE_Y;
		ScreenManager.drawString(sb, Manager.SuperFont, header, _v1, _fill, _stroke, strokeWidth, 1.0f);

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
		}

		// The controller moves by +adj while the header moves by -adj, so they slide apart. With a
		// width of 1280 and no transition, the controller sits at x = 426.7 - 138 = 288.7.
		_v1.X = -138 + adj + vp.Width / 3f;
		_v1.Y = vp.Height * 0.2f;
		sb.Draw(_texController, _v1, _fill);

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
