using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public class ControlsScreen : Screen, MenuHandler
{
	private MenuManager _mm = new MenuManager();
	private Texture2D _texController;

	private Color _c1 = new Color(Color.Black, 255);
	private Color _c2 = new Color(Color.White, 255);
	private Color _c3;
	private Vector2 _v1;

	public override void loadContent()
	{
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
		if (!(Manager.Screens[Manager.Screens.Length - 2] is PauseMenuScreen))
		{
			((Concentrix.Game)Manager.Game)._gameplayScreen.playSong(false);
		}
	}

	public override void draw(float transition)
	{
		const string header = "Controls";
		string cancel = null;
		string confirm = "Back";

		SpriteBatch sb = Manager.SpriteBatch;
		sb.Begin();

		Viewport vp = Manager.GraphicsDevice.Viewport;

		int adj = 0;
		if (transition < 0)
		{
			adj = (int)(Math.Pow(transition, 2) * vp.Width * 3 / 4);
		}

		Color color = ((BackgroundScreen)Manager.Screens[0]).HueFG;
		_c3.R = color.R;
		_c3.G = color.G;
		_c3.B = color.B;

		if (transition > 0)
		{
			float a = 1 - (float)Math.Pow(transition, 2);
			_c1.A = (byte)(a * 255);
			_c2.A = (byte)(a * 255);
			_c3.A = (byte)(a * 255);
		}
		else
		{
			_c1.A = 255;
			_c2.A = 255;
			_c3.A = 255;
		}

		int ta = transition > 0 ? 0 : 3;

		_v1.X = -adj + vp.Width / 4f;
		_v1.Y = MainMenuScreen.TITLE_Y;
		ScreenManager.drawString(sb, Manager.SuperFont, header, _v1, _c2, _c1, ta, 1.0f);

		if (transition <= 0)
		{
			if (cancel != null)
			{
				_v1.X = MainMenuScreen.BTN_A_X;
				_v1.Y = MainMenuScreen.BTN_A_Y;

				sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnA, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont, cancel, _v1,
					Color.White, Color.Black, 1, 1.0f);
			}

			if (confirm != null)
			{
				_v1.X = MainMenuScreen.BTN_B_X;
				_v1.Y = MainMenuScreen.BTN_B_Y;

				sb.Draw(((BackgroundScreen)Manager.Screens[0])._texBtnB, _v1, Color.White);
				_v1.X += 40;
				ScreenManager.drawString(sb, Manager.MediumFont, confirm, _v1,
					Color.White, Color.Black, 1, 1.0f);
			}
		}

		_v1.X = -138 + adj + vp.Width / 3f;
		_v1.Y = vp.Height * 0.2f;
		sb.Draw(_texController, _v1, _c2);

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
