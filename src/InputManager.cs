/*
 * Merges keyboard keys and up to four gamepads into fourteen logical buttons and turns them into
 * press, release and repeat events. update must run once per frame before any query. It advances
 * the frame counter, clears the previous frame's change flags and ORs the keyboard with each
 * connected pad it may read. It then feeds every button through setKeyDown, which records changes
 * and which key is repeating. The query methods read only that stored state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


public class InputManager
{
	/// <summary>
	/// Logical button indices into _key and _chg; KEY_RT is the highest, so both arrays are sized
	/// KEY_RT + 1.
	/// </summary>
	public const int KEY_LEFT = 0;
	public const int KEY_RIGHT = 1;
	public const int KEY_UP = 2;
	public const int KEY_DOWN = 3;
	public const int KEY_A = 4;
	public const int KEY_B = 5;
	public const int KEY_X = 6;
	public const int KEY_Y = 7;
	public const int KEY_START = 8;
	public const int KEY_BACK = 9;
	public const int KEY_LB = 10;
	public const int KEY_RB = 11;
	public const int KEY_LT = 12;
	public const int KEY_RT = 13;

	private bool[] _connected = new bool[InputManager.NUM_INPUTS];
	private bool[] _key = new bool[InputManager.KEY_RT + 1];
	private bool[] _chg = new bool[InputManager.KEY_RT + 1];
	/// <summary>
	/// -1 reads every connected pad; any other value restricts reading to that pad index.
	/// </summary>
	private int _controllingIdx = -1;
	/// <summary>
	/// _lastIdx and _lastX are the pad that most recently held A or X, counting only pads that were
	/// read; both stay -1 until one does.
	/// </summary>
	private int _lastIdx = -1;
	private int _lastX = -1;
	/// <summary>
	/// _t is the frame counter. _krep is the single key allowed to repeat and _trep the frame it
	/// went down; both are -1 when there is none.
	/// </summary>
	private int _t;
	private int _krep = -1;
	private int _trep = -1;
	/// <summary>
	/// Frames before the first repeat and between repeats; setFastRepeat switches both between the
	/// slow pair and the fast pair.
	/// </summary>
	private int _drep = InputManager.REPEAT_DELAY_SLOW;
	private int _rrep = InputManager.REPEAT_RATE_SLOW;

	private const int REPEAT_DELAY_SLOW = 10;
	private const int REPEAT_RATE_SLOW = 5;
	private const int REPEAT_DELAY_FAST = 5;
	private const int REPEAT_RATE_FAST = 3;

	private const int NUM_INPUTS = 4;


	public void setFastRepeat(bool fast)
	{
		_drep = fast ? InputManager.REPEAT_DELAY_FAST : InputManager.REPEAT_DELAY_SLOW;
		_rrep = fast ? InputManager.REPEAT_RATE_FAST : InputManager.REPEAT_RATE_SLOW;
	}

	public void update()
	{
		++_t;

		// Change flags last for one update only, so press and release events must be read in the
		// same frame.
		for (int i = 0; i != _key.Length; ++i)
			_chg[i] = false;

		KeyboardState keyboard = Keyboard.GetState();

		bool left = keyboard.IsKeyDown(Keys.Left);
		bool right = keyboard.IsKeyDown(Keys.Right);
		bool up = keyboard.IsKeyDown(Keys.Up);
		bool down = keyboard.IsKeyDown(Keys.Down);
		bool a = keyboard.IsKeyDown(Keys.A);
		bool b = keyboard.IsKeyDown(Keys.B);
		bool x = keyboard.IsKeyDown(Keys.X);
		bool y = keyboard.IsKeyDown(Keys.Y);
		bool start = keyboard.IsKeyDown(Keys.Enter);
		bool back = keyboard.IsKeyDown(Keys.Escape);
		bool lb = keyboard.IsKeyDown(Keys.OemComma);
		bool rb = keyboard.IsKeyDown(Keys.OemPeriod);
		bool lt = keyboard.IsKeyDown(Keys.Space);
		bool rt = keyboard.IsKeyDown(Keys.LeftAlt);

		for (int i = 0; i != InputManager.NUM_INPUTS; ++i)
		{
			GamePadState g = GamePad.GetState((PlayerIndex)i);

			_connected[i] = g.IsConnected;

			if (g.IsConnected)
			{
				if (_controllingIdx == -1 || _controllingIdx == i)
				{
					left |= g.DPad.Left == ButtonState.Pressed;
					right |= g.DPad.Right == ButtonState.Pressed;
					up |= g.DPad.Up == ButtonState.Pressed;
					down |= g.DPad.Down == ButtonState.Pressed;
					// The left stick counts as a direction beyond 0.5 on either axis. The larger
					// axis wins, and a tie goes to up or down. Example: X = 0.6, Y = -0.3 sets
					// right only.
					if (0.5f <= Math.Abs(g.ThumbSticks.Left.Y) || 0.5f <= Math.Abs(g.ThumbSticks.Left.X))
					{
						if (Math.Abs(g.ThumbSticks.Left.Y) < Math.Abs(g.ThumbSticks.Left.X))
						{
							if (g.ThumbSticks.Left.X < 0.0f)
								left = true;
							else
								right = true;
						}
						else if (g.ThumbSticks.Left.Y < 0.0f)
							down = true;
						else
							up = true;
					}

					a |= g.Buttons.A == ButtonState.Pressed;
					b |= g.Buttons.B == ButtonState.Pressed;
					x |= g.Buttons.X == ButtonState.Pressed;
					y |= g.Buttons.Y == ButtonState.Pressed;
					start |= g.Buttons.Start == ButtonState.Pressed;
					back |= g.Buttons.Back == ButtonState.Pressed;
					lb |= g.Buttons.LeftShoulder == ButtonState.Pressed;
					rb |= g.Buttons.RightShoulder == ButtonState.Pressed;
					lt |= 0.5f <= g.Triggers.Left;
					rt |= 0.5f <= g.Triggers.Right;

					if (g.Buttons.A == ButtonState.Pressed)
						_lastIdx = i;
					if (g.Buttons.X == ButtonState.Pressed)
						_lastX = i;
				}
			}
		}

		setKeyDown(InputManager.KEY_LEFT, left);
		setKeyDown(InputManager.KEY_RIGHT, right);
		setKeyDown(InputManager.KEY_UP, up);
		setKeyDown(InputManager.KEY_DOWN, down);
		setKeyDown(InputManager.KEY_A, a);
		setKeyDown(InputManager.KEY_B, b);
		setKeyDown(InputManager.KEY_X, x);
		setKeyDown(InputManager.KEY_Y, y);
		setKeyDown(InputManager.KEY_START, start);
		setKeyDown(InputManager.KEY_BACK, back);
		setKeyDown(InputManager.KEY_LB, lb);
		setKeyDown(InputManager.KEY_RB, rb);
		setKeyDown(InputManager.KEY_LT, lt);
		setKeyDown(InputManager.KEY_RT, rt);
	}

	public bool isConnected(int idx)
	{
		return _connected[idx];
	}

	public void setControllingIndex(int idx)
	{
		_controllingIdx = idx;
	}

	public int getControllingIndex()
	{
		return _controllingIdx;
	}

	public int getLastIndex()
	{
		return _lastIdx;
	}

	public int getLastX()
	{
		return _lastX;
	}

	public bool isKeyDown(int key)
	{
		return _key[key];
	}

	private void setKeyDown(int key, bool down)
	{
		// Only a change of state sets _chg. A new press makes this key the repeating one,
		// replacing any earlier key. Releasing another key leaves the current repeat running. If
		// two keys go down in one update, the one set later in update's call order wins.
		if (_key[key] != down)
		{
			_chg[key] = true;

			if (down)
			{
				_krep = key;
				_trep = _t;
			}
			else if (_krep == key)
			{
				_krep = -1;
				_trep = -1;
			}
		}

		_key[key] = down;
	}

	public bool isKeyDownEvent(int key)
	{
		return _chg[key] && _key[key];
	}

	public bool isKeyUpEvent(int key)
	{
		return _chg[key] && !_key[key];
	}

	public bool isKeyRepeatEvent(int key)
	{
		// Fires at _trep + _drep and then every _rrep frames while the key is held. Slow example:
		// pressed at frame 100, events at 110, 115, 120…; fast: 105, 108, 111.
		return _krep == key && _trep + _drep <= _t && (_t - (_trep + _drep)) % _rrep == 0;
	}
}
