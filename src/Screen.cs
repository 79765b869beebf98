using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Every hook below is an empty virtual, so a subclass overrides only the callbacks it needs and
/// skipping the rest is safe.
/// </summary>
public abstract class Screen
{
	/// <summary>
	/// Stays null until something assigns Manager; nothing in this class sets it, so code here must
	/// not expect it during construction.
	/// </summary>
	private ScreenManager _manager;
	
	/// <summary>
	/// ScreenManager that is managing this screen
	/// </summary>
	public ScreenManager Manager { set { _manager = value; } get { return _manager; } }

	/// <summary>
	/// Determines if the screen will receive input, update and accept transitions.
	/// </summary>
	public bool Enabled {  set { _enabled = value; } get { return _enabled; } }
	/// <summary>
	/// Defaults to true, so a new screen is enabled without an explicit assignment.
	/// </summary>
	private bool _enabled = true;

	/// <summary>
	/// Determines if the screen will be drawn.
	/// </summary>
	public bool Visible { set { _visible = value; } get { return _visible; } }
	/// <summary>
	/// Defaults to true, so a new screen is visible unless hidden explicitly.
	/// </summary>
	private bool _visible = true;

	/// <summary>
	/// Loads content for the screen. This is called when the screen is first added.
	/// </summary>
	public virtual void loadContent() { }
	
	/// <summary>
	/// Unloads content for the screen. This is called when the screen is first removed.
	/// </summary>
	public virtual void unloadContent() { }

	/// <summary>
	/// Hook for receiving polled input from the ScreenManager.
	/// </summary>
	public virtual void input() { }

	/// <summary>
	/// Updates the screen.
	/// </summary>
	/// <param name="transition">Transition value from -1 to +1.</param>
	public virtual void update(float transition) { }

	/// <summary>
	/// Draws the screen.
	/// </summary>
	/// <param name="transition">Transition value from -1 to +1.</param>
	public virtual void draw(float transition) { }

	/// <summary>
	/// A callback from ScreenManager which is called when the screen
	/// is first added and when it is first visible.
	/// </summary>
	public virtual void onBeginTransitionIn() { }

	/// <summary>
	/// A callback from ScreenManager which is called when the screen
	/// obscures another screen after the transition in is complete.
	/// </summary>
	public virtual void onEndTransitionIn() { }

	/// <summary>
	/// A callback from ScreenManager which is called when the screen
	/// is first removed and is visible but no longer obscuring another screen.
	/// </summary>
	public virtual void onBeginTransitionOut() { }

	/// <summary>
	/// A callback from ScreenManager which is called when the screen
	/// is completely invisible and ready to be destroyed and not before
	/// onBeginTransitionOut.
	/// </summary>
	public virtual void onEndTransitionOut() { }

}
