using System;
using System.Collections.Generic;

/// <summary>
/// A simple menu manager that is independent from rendering.
/// </summary>
public class MenuManager
{
    private List<string> _items = new List<string>();
    private int _sel;

    private MenuHandler _mh;

    #region Publics
    /// <summary>
    /// Creates a simple menu item list manager.
    /// </summary>
    public MenuManager()
    {
    }

    /// <summary>
    /// The items in the menu.
    /// </summary>
    public string[] Items
    {
        // ToArray returns a copy, so changing the returned array never changes the menu.
        get { return _items.ToArray(); }
    }

    /// <summary>
    /// The index of the currently selected menu item.
    /// </summary>
    public int SelectedIndex
    {
        get { return _sel; }
    }

    /// <summary>
    /// The current menu handler, if any.
    /// </summary>
    public MenuHandler MenuHandler
    {
        get { return _mh; }
        set { _mh = value; }
    }

    /// <summary>
    /// Add an item to the menu.
    /// </summary>
    public void add(string name)
    {
        _items.Add(name);
    }

    /// <summary>
    /// Select the given menu index.
    /// </summary>
    public void selectIndex(int n)
    {
        // The old index is kept so the handler receives the previous selection and reads the new
        // one from SelectedIndex. The handler is called even when n equals the current index.
        int i = _sel;

        _sel = n;

        if (_mh != null)
        {
            _mh.onSelectedIndexChanged(i);
        }
    }
    #endregion

    #region Privates
    /// <summary>
    /// Select next menu index.
    /// </summary>
    private void selectNext()
    {
        int i = _sel;

        _sel++;

        // Stepping past the last item wraps to the first: with three items, index 2 becomes 0.
        // With one item the index stays 0, but the handler is still told.
        if (_items.Count <= _sel)
        {
            _sel = 0;
        }

        if (_mh != null)
        {
            _mh.onSelectedIndexChanged(i);
        }
    }
    /// <summary>
    /// Select previous menu index.
    /// </summary>
    private void selectPrevious()
    {
        int i = _sel;

        _sel--;

        // Stepping before the first item wraps to the last: with three items, index 0 becomes 2.
        if (_sel < 0)
        {
            _sel = _items.Count - 1;
        }

        if (_mh != null)
        {
            _mh.onSelectedIndexChanged(i);
        }
    }

    /// <summary>
    /// Handle input
    /// </summary>
    /// <param name="im"></param>
    public void input(InputManager im)
    {
        // Up and Down act on a press and on key repeat, so holding them scrolls. A acts only on
        // the press, so holding it fires once. At most one of the three is handled per call, Up
        // first.
        if (im.isKeyDownEvent(InputManager.KEY_UP) || im.isKeyRepeatEvent(InputManager.KEY_UP))
        {
            selectPrevious();
        }
        else if (im.isKeyDownEvent(InputManager.KEY_DOWN) || im.isKeyRepeatEvent(InputManager.KEY_DOWN))
        {
            selectNext();
        }
        else if (im.isKeyDownEvent(InputManager.KEY_A))
        {
            if (_mh != null)
            {
                _mh.onAction();
            }
        }
    }
    #endregion
}
