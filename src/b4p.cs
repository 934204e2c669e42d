/*
 * Holds the program's shared state and runtime helpers. The constructor finds the program folder
 * and runs initialize, _globals and __main_app_start in that order. If a form has been assigned to
 * shownForm, it then runs the message loop on it. htControls maps names to controls and library
 * objects, htSubs maps names to sub delegates, and htStreams holds open readers and writers by
 * key. The comparison helpers treat an empty string as equal to "0" on one or both sides.
 * ShowError pauses running timers while asking whether to go on, and CloseProgram releases
 * streams, forms and controls.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using Dbasic;
using Dbasic.EnhancedControls;
namespace Dbasic
{
  public partial class b4p
  {
    /// <summary>
    /// All work happens in the constructor, including the message loop, so Main returns when the
    /// program ends.
    /// </summary>
    static void Main(string[] args)
    {
      new b4p(args);
    }
    public System.Drawing.Color transColor = System.Drawing.Color.Violet;
    public System.Drawing.SolidBrush foreBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Violet);

    public Dbasic.EnhancedControls.CEnhancedForm mainForm;
    public Dbasic.EnhancedControls.CEnhancedForm shownForm;
    public Dbasic.EnhancedControls.CEnhancedObject CEnhancedObject;
    public Hashtable htSubs = new Hashtable();

    public CHtControls htControls = new CHtControls();
    public System.Collections.CaseInsensitiveComparer caseNotCompare;
    public System.Collections.Comparer caseCompare;
    public CCompareNumbers numbersCompare;
    /// <summary>
    /// en-US with user overrides off, used for every number parse and format so "." stays the
    /// decimal separator whatever the device settings.
    /// </summary>
    public static CultureInfo cul = new CultureInfo("en-US", false);

    public static double scaleX = 1d;
    public static double scaleY = 1d;
    public bool quitFlag = false;
    public System.Text.ASCIIEncoding ae = new System.Text.ASCIIEncoding();
    private Other Other;

    /// <summary>
    /// Carries a method's locals across the self-call made by its catch block. One array serves
    /// every method that does this, and the re-entered call reads it at the top.
    /// </summary>
    private string[] localVars;
    public static double fixX = 1d, fixY = 1d;
    /// <summary>
    /// __io_mykey uses this as the htControls key of the box that received the key.
    /// </summary>
    public string sender = "";

    public String dateFormat;
    public String timeFormat;
    public System.Collections.Hashtable htStreams = new System.Collections.Hashtable();
    public String b4pdir;
    public static System.String cPPC;

    public System.Threading.Thread tdRunning;
    public static bool autoScale = false;
    public System.Exception lastError = null;

    /// <summary>
    /// Re-entry stages: 0 in normal calls. A catch block sets the stage that failed, and the
    /// re-entered call clears it.
    /// </summary>
    private int err__updater_getdown = 0;
    private int err__emailer_softwaremessage = 0;
    private int err__updater_check = 0;
    private int err__updater_anyannouncements = 0;
    private int err__emailer_sendthemessage_click = 0;
    private string[] var__main_args = null;
    private Random rnd = new Random();
    private string var__updater_onlycheck = "";
    /// <summary>
    /// Lines of the last version file, kept as object and cast to string[] at each use.
    /// </summary>
    private object var__updater_temp = null;
    private string var__updater_pversion = "";
    private string var__updater_myappname = "";
    private string var__updater_upd = "";
    private string var__updater_myappexe = "";
    CEnhancedForm __emailer_form1;
    CEnhancedTextBox __emailer_textbox2;
    private string var__emailer_usertext = "";
    private string var__emailer_cm = "";
    CEnhancedTextBox __emailer_textbox1;
    private string var__emailer_textname = "";
    CEnhancedMenu __emailer_cancelmessage;
    CEnhancedMenu __emailer_sendthemessage;
    private string var__emailer_s = "";
    CEnhancedForm __updater_features;
    CEnhancedTextBox __updater_updates;
    CEnhancedMenu __updater_closefeatures;
    ControlEvents.ControlEvents __emailer_emailere;
    private HTTP.WebResponse __emailer_response;
    private HTTP.WebRequest __emailer_request;
    private Bitwise.Bitwise __emailer_bw;
    private Hardware.Hardware __updater_hw;
    private FTP.FTP __updater_files;
    /// <summary>
    /// Input mode of the io console: "0", "1" or "2".
    /// </summary>
    private string var__io_k = "";
    private string var__io_spch = "";
    private string var__io_cls = "";
    private string var__io_input = "";
    private string var__io_dr = "";
    private string var__io_numbers = "";
    private string var__io_punctuation = "";
    private string var__io_cls1 = "";
    private string var__io_controlchars = "";
    private string var__io_ls = "";
    private string var__io_speech = "";
    private string var__io_letters = "";
    private string var__io_lastsub = "";
    ControlEvents.ControlEvents __updater_featurese;
    dzZipLib.dzZipLib __updater_dzip;
    MainMenu.MenuItem __io_checkforupdates;
    MainMenu.MainMenu __io_mm;
    MainMenu.MenuItem __io_mi2;
    MainMenu.MenuItem __io_sendmessage;
    MainMenu.MenuItem __io_closeprogram;
    MainMenu.MenuItem __io_checkforannouncements;
    private string var__main_presses = "";
    private string var__main_win = "";
    private string var__main_errors = "";
    private string var__main_actions = "";
    private string var__main_rn = "";
    private string var__main_speed = "";
    private string var__main_instruct = "";
    ControlEvents.ControlEvents __io_thisform;
    public b4p(string[] args)
    {
      try
      {
        CEnhancedObject = new CEnhancedObject(this);
        Other = new Dbasic.Other(this);
        dateFormat = "MM/dd/yyyy";
        timeFormat = "HH:mm";
        tdRunning = System.Threading.Thread.CurrentThread;
        // CodeBase is a URI, so the folder can come back with a "file:" prefix followed by a
        // backslash or a slash.
        b4pdir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
        cPPC = "true";
        if (b4pdir.StartsWith(@"file:\") || b4pdir.StartsWith("file:/"))
        {  
          // Index 5 is the character after "file:": a slash removes five characters and a
          // backslash six, so "file:\C:\Games" becomes "C:\Games".
          b4pdir = b4pdir.Remove(0, b4pdir[5] == '/' ? 5 : 6);
          // cPPC becomes "false" only when the prefix was present and the platform is not Windows
          // CE.
          if (System.Environment.OSVersion.Platform != System.PlatformID.WinCE)
          {
            cPPC = "false";
          }
        }
        var__main_args = args;
        autoScale = true;  
        // Order matters: initialize creates the controls that _globals sizes and fills, and
        // __main_app_start uses both.
        initialize();
        _globals();
        __main_app_start();
        // Without a form in shownForm no message loop runs, and the constructor returns.
        if (shownForm != null)
        {
          System.Windows.Forms.Application.Run(shownForm);
        }
      }
      catch (System.Exception ex)
      {
        // Any failure during start-up is shown once, and the program ends.
        MessageBox.Show("Error loading program.\n" + ex.Message,
          "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Error,
          MessageBoxDefaultButton.Button1);
      }
    }
    /// <summary>
    /// Enhanced controls register the event themselves; any other object goes through
    /// CEnhancedObject with its name.
    /// </summary>
    private void AddRuntimeEvent(string name, string eventName, string subName)
    {
      if (htControls[name] is IEnhancedControl)
      {
        ((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName);
      }
      else
      {
        CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
      }
    }
    /// <summary>
    /// "" and "0" count as equal in either order; otherwise plain ordinal equality applies, so
    /// ("0", "00") is false.
    /// </summary>
    public bool CompareEqual(string lSide, string rSide)
    {
      if ((lSide == "" && rSide == "0") || (lSide == "0" && rSide == ""))
      {
        return true;
      }
      else
      {
        return lSide == rSide;
      }
    }
    /// <summary>
    /// Only an empty left side matches "0" on the right: ("", "0") is true and ("0", "") is false.
    /// </summary>
    public bool LCompareEqual(string lSide, string rSide)
    {
      if (lSide == "" && rSide == "0")
      {
        return true;
      }
      else
      {
        return lSide == rSide;
      }
    }
    /// <summary>
    /// The mirror case: ("0", "") is true and ("", "0") is false.
    /// </summary>
    public bool RCompareEqual(string lSide, string rSide)
    {
      if (lSide == "0" && rSide == "")
      {
        return true;
      }
      else
      {
        return lSide == rSide;
      }
    }
    /// <summary>
    /// Returns true when the program is ending, either because it is already quitting or because
    /// the user chose No, and false when it goes on. Enabled Forms timers in htControls are stopped
    /// while the dialog is open, and only those are restarted after Yes.
    /// </summary>
    public bool ShowError(Exception ex, string subName)
    {
      Cursor.Current = System.Windows.Forms.Cursors.Default;
      if (quitFlag)
      {
        // program was exited from some othe point - for example
        // form closed or application quit from a menu item
        return true;
      }
      else
      {
        // stop running timers
        System.Collections.ArrayList al = new System.Collections.ArrayList();
        Object obj;
        foreach (System.Collections.DictionaryEntry de in htControls)
        {
          obj = de.Value;
          if (obj is System.Windows.Forms.Timer)
          {
            if (((System.Windows.Forms.Timer)obj).Enabled)
            {
              ((System.Windows.Forms.Timer)obj).Enabled = false;
              al.Add(obj);
            }
          }
        }
        if (MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" +
          ex.Message + "\r\nContinue?",
          "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Error,
          MessageBoxDefaultButton.Button1) == DialogResult.No)
        {
          // quitFlag makes later calls return at once without a dialog.
          quitFlag = true;
          if (mainForm != null)
          {
            mainForm.Close();
          }
          return true;
        }
        else
        {
          // restart timers - if any were stopped
          foreach (System.Windows.Forms.Timer utr in al)
          {
            utr.Enabled = true;
          }
          return false;
        }
      }
    }
    /// <summary>
    /// Sets quitFlag first, so errors raised while tearing down return from ShowError without a
    /// dialog. Every stream is closed, forms other than mainForm are closed, timers are stopped,
    /// and each IDisposable is disposed with its errors ignored. All tables are then cleared.
    /// </summary>
    public void CloseProgram()
    {
      this.quitFlag = true;
      this.shownForm = null;
      if (CEnhancedObject.htShemotAzamim != null)
      {
        CEnhancedObject.htShemotAzamim.Clear();
      }

      foreach (System.Collections.DictionaryEntry de in htStreams)
      {
        ((IStream)de.Value).Close();
      }
      htStreams.Clear();

      Object obj;
      foreach (System.Collections.DictionaryEntry de in htControls)
      {
        obj = de.Value;
        if ((obj is Dbasic.EnhancedControls.CEnhancedForm) && (obj != this.mainForm))
        {
          ((Dbasic.EnhancedControls.CEnhancedForm)obj).Close();
        }
        else if (obj is System.Windows.Forms.Timer)
        {
          ((System.Windows.Forms.Timer)obj).Enabled = false;
        }
        try
        {
          if ((obj != null) && (obj is System.IDisposable))
          {
            ((System.IDisposable)obj).Dispose();
          }
        }
        catch
        {
        }
      }
      htControls.Clear();
      GC.Collect();
      Cursor.Current = System.Windows.Forms.Cursors.Default;
    }
    /// <summary>
    /// Sub signatures by argument count, from none to three; every sub takes and returns strings.
    /// </summary>
    public delegate string del0();
    public delegate string del1(string a);
    public delegate string del2(string a, string b);
    public delegate string del3(string a, string b, string c);
  }
}
