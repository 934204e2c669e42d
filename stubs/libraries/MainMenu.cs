// Replacement for the Basic4ppc library MainMenu: a form's menu bar of Windows Forms menu items.
// Written from how src/ calls it.
using System;

namespace MainMenu
{
  public class MainMenu
  {
    private System.Windows.Forms.MainMenu menu;

    public MainMenu(int size)
    {
    }

    public void NewMainMenu()
    {
      menu = new System.Windows.Forms.MainMenu();
    }

    public void AddMenuItem(object controlRef)
    {
      menu.MenuItems.Add((System.Windows.Forms.MenuItem)controlRef);
    }

    public void AddMainMenu(System.Windows.Forms.Form form)
    {
      form.Menu = menu;
    }
  }

  public class MenuItem
  {
    private System.Windows.Forms.MenuItem item;
    private bool raisesClick;
    public event EventHandler Click;

    public object ControlRef
    {
      get { return item; }
    }

    public void NewMenuItem(string text, bool enabled, bool isChecked, bool radioCheck, bool raisesClick)
    {
      item = new System.Windows.Forms.MenuItem(text);
      item.Enabled = enabled;
      item.Checked = isChecked;
      item.RadioCheck = radioCheck;
      this.raisesClick = raisesClick;
      item.Click += delegate(object sender, EventArgs e)
      {
        if (this.raisesClick && Click != null)
        {
          Click(this, e);
        }
      };
    }

    // Adds a submenu item.
    public void AddMenuItem(object controlRef)
    {
      item.MenuItems.Add((System.Windows.Forms.MenuItem)controlRef);
    }
  }
}
