/// <summary>
/// Callbacks a screen implements for menu selection changes and actions.
/// </summary>
public interface MenuHandler
{
	void onSelectedIndexChanged(int oldSelectedIndex);
	void onAction();
}
