// Replacement for the Basic4ppc runtime's enhanced controls (namespace Dbasic.EnhancedControls):
// Windows Forms controls that call the b4p's subs "<name>_<event>" where they exist. Written from
// how src/ uses them.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
  public interface IEnhancedControl
  {
    void AddRunTimeEvent(string eventName, string sub);
  }

  internal static class Subs
  {
    // Calls the b4p's sub of that name where it exists.
    public static void Call(b4p main, string sub, params object[] args)
    {
      Delegate handler = main.htSubs[sub] as Delegate;
      if (handler != null)
      {
        handler.DynamicInvoke(args);
      }
    }
  }

  public class CEnhancedObject
  {
    private readonly b4p main;
    private readonly Hashtable runTimeEvents = new Hashtable();
    // library object -> its name
    public Hashtable htShemotAzamim = new Hashtable();

    public CEnhancedObject(b4p main)
    {
      this.main = main;
    }

    public object GetControlStringOrRef(string module, string name)
    {
      return main.htControls[("__" + module + "_" + name).ToLower(b4p.cul)];
    }

    public void AddRunTimeEvent(object control, string name, string eventName, string sub)
    {
      runTimeEvents[name + "_" + eventName.ToLower(b4p.cul)] = sub;
    }

    // The one handler of library objects' events: MainMenu.MenuItem's Click, ControlEvents' GotFocus.
    public void MetapelEruim(object sender, EventArgs e)
    {
      string name = htShemotAzamim[sender] as string;
      if (name == null)
      {
        return;
      }
      foreach (string eventName in new string[] { "_click", "_gotfocus" })
      {
        Subs.Call(main, (runTimeEvents[name + eventName] as string) ?? name + eventName);
      }
    }
  }

  public class CEnhancedForm : Form
  {
    private readonly b4p main;
    public string name;
    public bool cancelClose;
    public Graphics graphics;

    public CEnhancedForm(b4p main)
    {
      this.main = main;
      BackgroundImage = new Bitmap(Width, Height);
      graphics = Graphics.FromImage(BackgroundImage);
    }

    public void AddEvents()
    {
      FormClosing += delegate
      {
        if (!main.quitFlag)
        {
          Subs.Call(main, name + "_close");
        }
      };
    }

    public void show()
    {
      if (main.mainForm == null)
      {
        main.mainForm = this;
      }
      main.shownForm = this;
      Show();
    }

    public void close()
    {
      Close();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      cancelClose = false;
      base.OnFormClosing(e);
      if (main.quitFlag)
      {
        return;
      }
      if (cancelClose || this != main.mainForm)
      {
        // a form other than the main one is only hidden, so that show() can show it again
        e.Cancel = true;
        if (!cancelClose)
        {
          Hide();
        }
      }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      base.OnFormClosed(e);
      if (this == main.mainForm)
      {
        main.CloseProgram();
      }
    }
  }

  public class CEnhancedTextBox : TextBox, IText, IEnhancedControl
  {
    private readonly b4p main;
    private string keyPressSub;
    public string name;
    public bool handled;

    public CEnhancedTextBox(b4p main)
    {
      this.main = main;
    }

    public bool multiline
    {
      get { return Multiline; }
      set { Multiline = value; }
    }

    public void AddEvents()
    {
      KeyPress -= OnKey;
      KeyPress += OnKey;
    }

    public void AddRunTimeEvent(string eventName, string sub)
    {
      if (eventName.ToLower(b4p.cul) == "keypress")
      {
        keyPressSub = sub;
        AddEvents();
      }
    }

    private void OnKey(object sender, KeyPressEventArgs e)
    {
      main.sender = name;
      handled = false;
      Subs.Call(main, keyPressSub ?? name + "_keypress", e.KeyChar.ToString());
      e.Handled = handled;
    }
  }

  public class CEnhancedLabel : Label
  {
    public string name;

    public CEnhancedLabel(b4p main)
    {
    }
  }

  public class CEnhancedTimer : Timer
  {
    private readonly b4p main;
    public string name;

    public CEnhancedTimer(b4p main)
    {
      this.main = main;
    }

    public void AddEvents()
    {
      Tick += delegate { Subs.Call(main, name + "_tick"); };
    }
  }

  public class CEnhancedMenu : MenuItem
  {
    private readonly b4p main;
    public string name;

    public CEnhancedMenu(b4p main)
    {
      this.main = main;
    }

    // Puts the item on the menu bar of the form of that name.
    public void AddToObject(string formName)
    {
      Form form = (Form)main.htControls[formName];
      if (form.Menu == null)
      {
        form.Menu = new System.Windows.Forms.MainMenu();
      }
      form.Menu.MenuItems.Add(this);
    }

    public void AddEvents()
    {
      Click += delegate { Subs.Call(main, name + "_click"); };
    }
  }
}
