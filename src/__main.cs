/*
 * Sets up all runtime objects and runs an audio game. After an intro, a random lowercase letter is
 * announced by playing its sound file, and the player must type that letter before the round timer
 * fires. Control runs as a chain of calls: __main_game_begin arms a one-key read for key_check and
 * starts the timer. The key ends in __main_got_me or __main_missed, a timer tick in __main_missed,
 * and both of these call __main_game_begin again. Hits in var__main_speed raise the pace every 20
 * and win at 100; the third miss ends the game. initialize registers every sub in htSubs, which is
 * how the io module reaches them, and _globals builds the io form, menus and starting values.
 */
using System;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
namespace Dbasic
{
  public partial class b4p
  {
    /// <summary>
    /// Runs after initialize, whose message boxes it resizes, and before __main_app_start. It
    /// creates the io form with its boxes, labels, timer and menu, sets the starting value of every
    /// module's state strings, and deletes displayed.txt.
    /// </summary>
    private string _globals()
    {
      var__updater_onlycheck = "false";
      var__updater_temp = new string[0];
      // Each library object is set up the same way. Any older entry under the name is dropped from
      // CEnhancedObject.htShemotAzamim, the new object is stored in htControls under that name,
      // and htShemotAzamim maps the object back to the name.
      if (htControls["__updater_featurese"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_featurese"]);
      }
      // Wraps the updater's features form so its GotFocus event reaches
      // CEnhancedObject.MetapelEruim.
      __updater_featurese = new ControlEvents.ControlEvents((Control)CEnhancedObject.GetControlStringOrRef("updater", "features"));
      htControls["__updater_featurese"] = __updater_featurese;
      CEnhancedObject.htShemotAzamim[__updater_featurese] = "__updater_featurese";
      __updater_featurese.GotFocus += new System.EventHandler(CEnhancedObject.MetapelEruim);
      // Message form start: no stored name, name prompt not showing, and close requests cancelled
      // until Cancel or Send allows one.
      var__emailer_textname = "";
      __emailer_textbox2.Text = "";
      var__emailer_usertext = "";
      var__emailer_s = "false";
      var__emailer_cm = "true";
      // Sizes pass through fixX and fixY, declared as 1, so 90 * fixY gives 90 at that value.
      __emailer_textbox1.Height = (int)(90 * fixY);
      __emailer_textbox2.Height = (int)(90 * fixY);
      __emailer_textbox1.Left = (int)(40 * fixX);
      __emailer_textbox2.Left = (int)(40 * fixX);
      __emailer_textbox1.Top = (int)(40 * fixY);
      // The lower box starts at 135, just under the upper box, which spans 40 to 40 + 90 = 130.
      __emailer_textbox2.Top = (int)(135 * fixY);
      __emailer_textbox1.Width = (int)(300 * fixX);
      __emailer_textbox2.Width = (int)(300 * fixX);
      // bool.Parse("true") is simply true; the same form is used for the flags below.
      __emailer_textbox1.multiline = bool.Parse("true".ToLower(cul));
      __emailer_textbox2.multiline = bool.Parse("true".ToLower(cul));
      __emailer_textbox1.Text = "Type in a message that you want RenraDex to see then activate the SEND option with the right soft-key or from the MenuBar on your unit. Don't forget to include an email address or phone number where we can reach you if you are asking us a question. The message can be as long as you like. To cancel, press the Left Soft-key, or select it from the MenuBar from your unit and activate it. To get back to this message, press TAB or Control+TAB.";
      if (htControls["__emailer_bw"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__emailer_bw"]);
      }
      // DecToHex on this object supplies the hex text for __emailer_encode.
      __emailer_bw = new Bitwise.Bitwise();
      htControls["__emailer_bw"] = __emailer_bw;
      CEnhancedObject.htShemotAzamim[__emailer_bw] = "__emailer_bw";
      if (htControls["__emailer_emailere"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__emailer_emailere"]);
      }
      // Wraps the message form so its GotFocus event reaches MetapelEruim.
      __emailer_emailere = new ControlEvents.ControlEvents((Control)CEnhancedObject.GetControlStringOrRef("emailer", "form1"));
      htControls["__emailer_emailere"] = __emailer_emailere;
      CEnhancedObject.htShemotAzamim[__emailer_emailere] = "__emailer_emailere";
      __emailer_emailere.GotFocus += new System.EventHandler(CEnhancedObject.MetapelEruim);
      // io start: no reading pause, no input pending, no pending subs, and mode "0".
      var__io_dr = "false";
      var__io_lastsub = "";
      var__io_ls = "false";
      var__io_input = "false";
      var__io_cls = "";
      var__io_cls1 = "";
      var__io_k = "0";
      // The delay timer is created off and stored under the name FixRuntimeControlName gives for
      // "go". As with the controls below, any entry with that name is removed before adding.
      Dbasic.EnhancedControls.CEnhancedTimer goTimer = new Dbasic.EnhancedControls.CEnhancedTimer(this);
      goTimer.name = "_" + Dbasic.Other.FixRuntimeControlName("go", "io").ToLower(cul);
      goTimer.Enabled = false;
      htControls.Remove(goTimer.name);
      htControls.Add(goTimer.name, goTimer);
      goTimer.AddEvents();
      // All four key classes are accepted, and speech is on until __main_app_start turns it off.
      var__io_numbers = "true";
      var__io_punctuation = "true";
      var__io_controlchars = "true";
      var__io_letters = "true";
      var__io_speech = "true";
      var__io_spch = "true";
      Dbasic.EnhancedControls.CEnhancedForm ioForm = new Dbasic.EnhancedControls.CEnhancedForm(this);
      ioForm.name = "_" + Dbasic.Other.FixRuntimeControlName("Form1", "io").ToLower(cul);
      ioForm.Text = "Module";
      ioForm.BackColor = System.Drawing.Color.FromArgb(-1);
      htControls.Remove(ioForm.name);
      htControls.Add(ioForm.name, ioForm);
      ioForm.AddEvents();
      // Child controls below are added to the form found in htControls under "_" + formstring,
      // that is "__io_form1".
      string formstring = "_io_form1".ToLower(cul);
      // Both boxes share one position and size, 300 by 100 at 40, 40, so only the visible one is
      // seen; they differ only in name. Both are made multiline and start hidden.
      Dbasic.EnhancedControls.CEnhancedTextBox firstBox = new Dbasic.EnhancedControls.CEnhancedTextBox(this);
      firstBox.name = "_" + Dbasic.Other.FixRuntimeControlName("first", "io").ToLower(cul);
      firstBox.Left = 40;
      firstBox.Top = 40;
      firstBox.Width = 300;
      firstBox.Height = 100;
      firstBox.Text = "";
      firstBox.BackColor = System.Drawing.Color.FromArgb(-1);
      firstBox.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      ((Control)htControls[("_" + formstring)]).Controls.Add(firstBox);
      htControls.Remove(firstBox.name);
      htControls.Add(firstBox.name, firstBox);
      firstBox.AddEvents();
      Dbasic.EnhancedControls.CEnhancedTextBox secondBox = new Dbasic.EnhancedControls.CEnhancedTextBox(this);
      secondBox.name = "_" + Dbasic.Other.FixRuntimeControlName("second", "io").ToLower(cul);
      secondBox.Left = 40;
      secondBox.Top = 40;
      secondBox.Width = 300;
      secondBox.Height = 100;
      secondBox.Text = "";
      secondBox.BackColor = System.Drawing.Color.FromArgb(-1);
      secondBox.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      ((Control)htControls[("_" + formstring)]).Controls.Add(secondBox);
      htControls.Remove(secondBox.name);
      htControls.Add(secondBox.name, secondBox);
      secondBox.AddEvents();
      ((CEnhancedTextBox)htControls["__io_first"]).multiline = bool.Parse("true".ToLower(cul));
      ((CEnhancedTextBox)htControls["__io_second"]).multiline = bool.Parse("true".ToLower(cul));
      ((CEnhancedTextBox)htControls["__io_first"]).Visible = bool.Parse("false".ToLower(cul));
      ((CEnhancedTextBox)htControls["__io_second"]).Visible = bool.Parse("false".ToLower(cul));
      // The two labels also share one place, at 105 from the top, which overlaps the boxes' lower
      // part (40 + 100 = 140). All four boxes and labels are then left hidden and disabled.
      // __io_printwithnotime and __io_displaystatus read the enabled state, so their first call
      // fills the first box or label.
      Dbasic.EnhancedControls.CEnhancedLabel label1 = new Dbasic.EnhancedControls.CEnhancedLabel(this);
      label1.name = "_" + Dbasic.Other.FixRuntimeControlName("label1", "io").ToLower(cul);
      label1.Left = 40;
      label1.Top = 105;
      label1.Width = 300;
      label1.Height = 100;
      label1.Text = "";
      label1.BackColor = System.Drawing.Color.FromArgb(-2830136);
      label1.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      ((Control)htControls[("_" + formstring)]).Controls.Add(label1);
      htControls.Remove(label1.name);
      htControls.Add(label1.name, label1);
      Dbasic.EnhancedControls.CEnhancedLabel label2 = new Dbasic.EnhancedControls.CEnhancedLabel(this);
      label2.name = "_" + Dbasic.Other.FixRuntimeControlName("label2", "io").ToLower(cul);
      label2.Left = 40;
      label2.Top = 105;
      label2.Width = 300;
      label2.Height = 100;
      label2.Text = "";
      label2.BackColor = System.Drawing.Color.FromArgb(-2830136);
      label2.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      ((Control)htControls[("_" + formstring)]).Controls.Add(label2);
      htControls.Remove(label2.name);
      htControls.Add(label2.name, label2);
      ((CEnhancedLabel)htControls["__io_label1"]).Visible = bool.Parse("false".ToLower(cul));
      ((CEnhancedLabel)htControls["__io_label2"]).Visible = bool.Parse("false".ToLower(cul));
      ((CEnhancedTextBox)htControls["__io_first"]).Enabled = bool.Parse("false".ToLower(cul));
      ((CEnhancedTextBox)htControls["__io_second"]).Enabled = bool.Parse("false".ToLower(cul));
      ((CEnhancedLabel)htControls["__io_label1"]).Enabled = bool.Parse("false".ToLower(cul));
      ((CEnhancedLabel)htControls["__io_label2"]).Enabled = bool.Parse("false".ToLower(cul));
      // Both boxes send keypresses to the mykey sub, so one filter and mode logic serves whichever
      // box has focus.
      AddRuntimeEvent("_" + Dbasic.Other.FixRuntimeControlName("first", "io"), "keypress", "_" + Dbasic.Other.FixRuntimeControlName("mykey", "io"));
      AddRuntimeEvent("_" + Dbasic.Other.FixRuntimeControlName("second", "io"), "keypress", "_" + Dbasic.Other.FixRuntimeControlName("mykey", "io"));
      if (htControls["__io_thisform"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_thisform"]);
      }
      // Wraps the io form so its GotFocus event reaches MetapelEruim.
      __io_thisform = new ControlEvents.ControlEvents((Control)CEnhancedObject.GetControlStringOrRef("io", "form1"));
      htControls["__io_thisform"] = __io_thisform;
      CEnhancedObject.htShemotAzamim[__io_thisform] = "__io_thisform";
      __io_thisform.GotFocus += new System.EventHandler(CEnhancedObject.MetapelEruim);
      if (htControls["__io_mm"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_mm"]);
      }
      // Builds the io menu: "Close" at the top, and an "Options" submenu holding the send-message
      // item, "Check for Updates" and "Check for Announcements". The menu is then attached to the
      // io form. Options has no Click handler; it only holds the submenu.
      __io_mm = new MainMenu.MainMenu(20);
      htControls["__io_mm"] = __io_mm;
      CEnhancedObject.htShemotAzamim[__io_mm] = "__io_mm";
      __io_mm.NewMainMenu();
      if (htControls["__io_closeprogram"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_closeprogram"]);
      }
      __io_closeprogram = new MainMenu.MenuItem();
      htControls["__io_closeprogram"] = __io_closeprogram;
      CEnhancedObject.htShemotAzamim[__io_closeprogram] = "__io_closeprogram";
      __io_closeprogram.Click += new System.EventHandler(CEnhancedObject.MetapelEruim);
      __io_closeprogram.NewMenuItem("Close", bool.Parse("true".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("true".ToLower(cul)));
      __io_mm.AddMenuItem(__io_closeprogram.ControlRef);
      if (htControls["__io_mi2"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_mi2"]);
      }
      __io_mi2 = new MainMenu.MenuItem();
      htControls["__io_mi2"] = __io_mi2;
      CEnhancedObject.htShemotAzamim[__io_mi2] = "__io_mi2";
      __io_mi2.NewMenuItem("Options", bool.Parse("true".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)));
      if (htControls["__io_sendmessage"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_sendmessage"]);
      }
      __io_sendmessage = new MainMenu.MenuItem();
      htControls["__io_sendmessage"] = __io_sendmessage;
      CEnhancedObject.htShemotAzamim[__io_sendmessage] = "__io_sendmessage";
      __io_sendmessage.Click += new System.EventHandler(CEnhancedObject.MetapelEruim);
      __io_sendmessage.NewMenuItem("Send Message to RenraDex", bool.Parse("true".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("true".ToLower(cul)));
      __io_mi2.AddMenuItem(__io_sendmessage.ControlRef);
      if (htControls["__io_checkforupdates"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_checkforupdates"]);
      }
      __io_checkforupdates = new MainMenu.MenuItem();
      htControls["__io_checkforupdates"] = __io_checkforupdates;
      CEnhancedObject.htShemotAzamim[__io_checkforupdates] = "__io_checkforupdates";
      __io_checkforupdates.Click += new System.EventHandler(CEnhancedObject.MetapelEruim);
      __io_checkforupdates.NewMenuItem("Check for Updates", bool.Parse("true".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("true".ToLower(cul)));
      __io_mi2.AddMenuItem(__io_checkforupdates.ControlRef);
      if (htControls["__io_checkforannouncements"] != null)
      {
        CEnhancedObject.htShemotAzamim.Remove(htControls["__io_checkforannouncements"]);
      }
      __io_checkforannouncements = new MainMenu.MenuItem();
      htControls["__io_checkforannouncements"] = __io_checkforannouncements;
      CEnhancedObject.htShemotAzamim[__io_checkforannouncements] = "__io_checkforannouncements";
      __io_checkforannouncements.Click += new System.EventHandler(CEnhancedObject.MetapelEruim);
      __io_checkforannouncements.NewMenuItem("Check for Announcements", bool.Parse("true".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("false".ToLower(cul)), bool.Parse("true".ToLower(cul)));
      __io_mi2.AddMenuItem(__io_checkforannouncements.ControlRef);
      __io_mm.AddMenuItem(__io_mi2.ControlRef);
      __io_mm.AddMainMenu((Form)CEnhancedObject.GetControlStringOrRef("io", "Form1"));
      // Any displayed.txt from an earlier run is removed so the log starts fresh.
      System.IO.File.Delete(System.IO.Path.Combine(b4pdir, b4pdir + "\\displayed.txt"));
      // Game counters are kept as text: presses, current letter code, win flag, misses, the
      // directions answer and hits.
      var__main_presses = "0";
      var__main_rn = "0";
      var__main_win = "false";
      var__main_actions = "";
      var__main_errors = "0";
      var__main_instruct = "";
      var__main_speed = "0";
      return "";
    }
    /// <summary>
    /// Receives the key read after the instructions; any key starts the game, and the key itself is
    /// not used.
    /// </summary>
    private string __main_prestart(string var__main_ps)
    {
      try
      {
        __main_game_begin();
        return "";
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_prestart");
      }
      return "";
    }
    /// <summary>
    /// Sets the updater's name, executable path, version and version file name, and turns speech
    /// off so no key is dropped before a character read. Shows the io form with "wack" as its
    /// marker file and prints the title. Then creates the round timer, plays the intro, which ends
    /// by arming a y/n read, and runs the update check.
    /// </summary>
    private string __main_app_start()
    {
      try
      {
        var__updater_myappname = "Wack-a-Mole";
        var__updater_myappexe = System.IO.Path.Combine(b4pdir, "WackAMole.exe");
        var__updater_pversion = "1.0";
        var__updater_upd = "wackupdate.txt";
        var__io_speech = "false";
        __io_show("Wack-a-Mole", "wack");
        __io_printwithnotime("wack-a-mole");
        // The round timer is created off; its 1500 ms below is the first-level time per letter.
        // __main_two to __main_five shorten it and __main_start_over restores it.
        Dbasic.EnhancedControls.CEnhancedTimer wackTimer = new Dbasic.EnhancedControls.CEnhancedTimer(this);
        wackTimer.name = "_" + Dbasic.Other.FixRuntimeControlName("wack", "main").ToLower(cul);
        wackTimer.Enabled = false;
        htControls.Remove(wackTimer.name);
        htControls.Add(wackTimer.name, wackTimer);
        wackTimer.AddEvents();
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 1500;
        __main_intro();
        __updater_check();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_app_start");
      }
      return "";
    }
    /// <summary>
    /// Plays the intro sounds with Thread.Sleep between them, 7.5 seconds of sleeps on the calling
    /// thread, then moves to the directions prompt.
    /// </summary>
    private string __main_intro()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(1000);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(1000);
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(1000);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(1000);
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "bonk.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(1000);
        __main_intro2();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_intro");
      }
      return "";
    }
    private string __main_intro2()
    {
      try
      {
        // Input is armed before the prompt sound plays, so the reply goes to the sub named
        // "directionsyesno".
        __io_inputcharacter("directionsyesno");
        Other.Sound(System.IO.Path.Combine(b4pdir, "welcome.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_intro2");
      }
      return "";
    }
    /// <summary>
    /// "y" gives the instructions, "n" starts the game, and any other key repeats the prompt;
    /// matching is case-sensitive, so "Y" repeats it. An empty reply, or "0", which CompareEqual
    /// treats as equal to "", takes no branch.
    /// </summary>
    private string __main_directionsyesno(string var__main_dyn)
    {
      string functionResult = "";
      try
      {
        var__main_instruct = var__main_dyn;
        if (LCompareEqual(var__main_instruct, "y"))
        {
          __main_directions();
        }
        else if (LCompareEqual(var__main_instruct, "n"))
        {
          __main_game_begin();
        }
        else if (!CompareEqual(var__main_instruct, ""))
        {
          __main_direcagain();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_directionsyesno");
        functionResult = "";
      }
      return functionResult;
    }
    private string __main_direcagain()
    {
      try
      {
        // Asks again by replaying the prompt.
        __main_intro2();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_direcagain");
      }
      return "";
    }
    private string __main_directions()
    {
      try
      {
        // The read is armed before the instructions play, so any key during or after them starts
        // the game through __main_prestart.
        __io_inputcharacter("prestart");
        Other.Sound(System.IO.Path.Combine(b4pdir, "instructions.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_directions");
      }
      return "";
    }
    /// <summary>
    /// One round: plays the pop-up sound, waits 0.7 s, and picks a code with rnd.Next(97, 123). The
    /// upper bound is exclusive, giving 97 to 122, the ASCII codes of "a" to "z". The sound file
    /// named after the code, e.g. 104.wav, is played, a one-key read for key_check is armed, and
    /// the round timer starts, so the player's time runs from here.
    /// </summary>
    private string __main_game_begin()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(700);
        var__main_rn = rnd.Next(97, 123).ToString(cul);
        Other.Sound(System.IO.Path.Combine(b4pdir, var__main_rn + ".wav"));
        __io_inputcharacter("key_check");
        ((CEnhancedTimer)htControls["__main_wack"]).Enabled = true;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_game_begin");
      }
      return "";
    }
    /// <summary>
    /// "y" plays the play-again sound and starts over. "n" plays applause first if the last game
    /// was won, then the goodbye sound, and arms no further input. "" or "0" take no branch, and
    /// any other key asks again through __main_bagain.
    /// </summary>
    private string __main_again(string var__main_a)
    {
      string functionResult = "";
      try
      {
        if (LCompareEqual(var__main_a, "y"))
        {
          Other.Sound(System.IO.Path.Combine(b4pdir, "playagain.wav"));
          __main_start_over();
          return "";
        }
        if (LCompareEqual(var__main_a, "n"))
        {
          if (LCompareEqual(var__main_win, "true"))
          {
            Other.Sound(System.IO.Path.Combine(b4pdir, "clap.wav"));
            System.Threading.Thread.Sleep(2000);
          }
          Other.Sound(System.IO.Path.Combine(b4pdir, "later.wav"));
        }
        else if (!CompareEqual(var__main_a, ""))
        {
          __main_bagain();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_again");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Re-arms the again prompt and replays lost.wav as its question.
    /// </summary>
    private string __main_bagain()
    {
      try
      {
        __io_inputcharacter("again");
        Other.Sound(System.IO.Path.Combine(b4pdir, "lost.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_bagain");
      }
      return "";
    }
    private string __main_key_check(string var__main_kc)
    {
      string functionResult = "";
      try
      {
        CEnhancedTimer wackTimer = (CEnhancedTimer)htControls["__main_wack"];
        // A key that arrives while the round timer is off, e.g. after its tick has already counted
        // a miss, is ignored.
        if (!wackTimer.Enabled)
        {
          return "";
        }
        // Stopping the timer first keeps its tick from also counting a miss for this round.
        wackTimer.Enabled = false;
        // Counts every accepted key: "4" becomes "5".
        var__main_presses = ((var__main_presses == "" ? 0d : double.Parse(var__main_presses, cul)) + 1d).ToString(cul);
        // var__main_rn holds the code as text, e.g. "104", which is parsed and cast to a char,
        // giving "h". The match with the key is exact, so "H" counts as a miss.
        if (RCompareEqual(((char)(ushort)(var__main_rn == "" ? 0d : double.Parse(var__main_rn, cul))).ToString(), var__main_kc))
        {
          __main_got_me();
          return "";
        }
        __main_missed();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_key_check");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Plays the miss sounds with 3.3 s of sleeps, then counts the miss. Rounds go on while there
    /// are fewer than three misses, so the third miss ("2" becoming "3", and 3 &lt; 3 failing) ends
    /// the game.
    /// </summary>
    private string __main_missed()
    {
      string functionResult = "";
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "slow.wav"));
        System.Threading.Thread.Sleep(2000);
        var__main_errors = ((var__main_errors == "" ? 0d : double.Parse(var__main_errors, cul)) + 1d).ToString(cul);
        if ((var__main_errors == "" ? 0d : double.Parse(var__main_errors, cul)) < 3d)
        {
          __main_game_begin();
          return "";
        }
        __main_game_over();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_missed");
        functionResult = "";
      }
      return functionResult;
    }
    private string __main_game_win()
    {
      string functionResult = "";
      try
      {
        double presses = var__main_presses == "" ? 0d : double.Parse(var__main_presses, cul);
        double errors = var__main_errors == "" ? 0d : double.Parse(var__main_errors, cul);
        if (presses > presses + errors)
        {
          var__main_presses = (presses + errors).ToString(cul);
        }
        // Plays pop-up, bonk and hide three times, 0.8 s apart (7.2 s of sleeps), then hands over
        // to __main_game_win2.
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "bonk.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "bonk.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "out.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "bonk.wav"));
        System.Threading.Thread.Sleep(800);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(800);
        __main_game_win2();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_game_win");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Three laughs 0.9 s apart, then the again prompt is armed half a second before lost.wav
    /// plays.
    /// </summary>
    private string __main_game_over()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(900);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(900);
        Other.Sound(System.IO.Path.Combine(b4pdir, "laugh.wav"));
        System.Threading.Thread.Sleep(900);
        __io_inputcharacter("again");
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "lost.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_game_over");
      }
      return "";
    }
    /// <summary>
    /// Marks the win so that answering "n" plays applause; the again prompt is armed before win.wav
    /// plays.
    /// </summary>
    private string __main_game_win2()
    {
      try
      {
        var__main_win = "true";
        __io_inputcharacter("again");
        Other.Sound(System.IO.Path.Combine(b4pdir, "win.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_game_win2");
      }
      return "";
    }
    /// <summary>
    /// Counts the hit and chooses the next step by exact text. At "20", "40", "60" and "80" a level
    /// step shortens the time per letter, at "100" the game is won, and otherwise the next round
    /// starts. Each level step starts the next round itself, so the final call below is skipped for
    /// it.
    /// </summary>
    private string __main_got_me()
    {
      string functionResult = "";
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "bonk.wav"));
        System.Threading.Thread.Sleep(750);
        Other.Sound(System.IO.Path.Combine(b4pdir, "in.wav"));
        System.Threading.Thread.Sleep(500);
        Other.Sound(System.IO.Path.Combine(b4pdir, "ow.wav"));
        System.Threading.Thread.Sleep(1000);
        // Parsed and re-formatted with the en-US culture, so "19" becomes "20" and matches the
        // first level step.
        var__main_speed = ((var__main_speed == "" ? 0d : double.Parse(var__main_speed, cul)) + 1d).ToString(cul);
        if (LCompareEqual(var__main_speed, "20"))
        {
          __main_two();
          return "";
        }
        if (LCompareEqual(var__main_speed, "40"))
        {
          __main_three();
          return "";
        }
        if (LCompareEqual(var__main_speed, "60"))
        {
          __main_four();
          return "";
        }
        if (LCompareEqual(var__main_speed, "80"))
        {
          __main_five();
          return "";
        }
        if (LCompareEqual(var__main_speed, "100"))
        {
          // A 2 s pause separates the hit sounds from the win fanfare.
          System.Threading.Thread.Sleep(2000);
          __main_game_win();
          return "";
        }
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_got_me");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Level two: announces it and cuts the time per letter from 1500 to 1300 ms before the next
    /// round. Levels three, four and five use 1000, 800 and 600 ms.
    /// </summary>
    private string __main_two()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "two.wav"));
        System.Threading.Thread.Sleep(1000);
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 1300;
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_two");
      }
      return "";
    }
    /// <summary>
    /// Level three, at 1000 ms per letter.
    /// </summary>
    private string __main_three()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "three.wav"));
        System.Threading.Thread.Sleep(1000);
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 1000;
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_three");
      }
      return "";
    }
    /// <summary>
    /// Level four, at 800 ms per letter.
    /// </summary>
    private string __main_four()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "four.wav"));
        System.Threading.Thread.Sleep(1000);
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 800;
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_four");
      }
      return "";
    }
    /// <summary>
    /// Level five, at 600 ms per letter, the shortest.
    /// </summary>
    private string __main_five()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "five.wav"));
        System.Threading.Thread.Sleep(1000);
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 600;
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_five");
      }
      return "";
    }
    /// <summary>
    /// Resets hits, misses, the win flag and the time per letter to the first-level 1500 ms, then
    /// starts a round. var__main_presses is left as it is.
    /// </summary>
    private string __main_start_over()
    {
      try
      {
        var__main_speed = "0";
        var__main_errors = "0";
        var__main_win = "false";
        ((CEnhancedTimer)htControls["__main_wack"]).Interval = 1500;
        __main_game_begin();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_start_over");
      }
      return "";
    }
    /// <summary>
    /// Plays the closing sound; called when the io form closes.
    /// </summary>
    private string __main_closemainprogram()
    {
      try
      {
        Other.Sound(System.IO.Path.Combine(b4pdir, "close.wav"));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_closemainprogram");
      }
      return "";
    }
    /// <summary>
    /// Time is up: the timer stops itself so it fires once per round, and the round counts as a
    /// miss; __main_game_begin restarts it.
    /// </summary>
    private string __main_wack_tick()
    {
      try
      {
        ((CEnhancedTimer)htControls["__main_wack"]).Enabled = false;
        __main_missed();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__main_wack_tick");
      }
      return "";
    }
    /// <summary>
    /// Runs first in the constructor. Every sub is stored in htSubs under its own name as del0 to
    /// del3, chosen by argument count, and lookups elsewhere build these keys from module and sub
    /// names. Hashtable.Add throws on a key already present, so each name may appear only once. The
    /// message form and the updater's features form are then built with their boxes and menus.
    /// </summary>
    private void initialize()
    {
      htSubs.Add("__emailer_cancelmessage_click", new b4p.del0(__emailer_cancelmessage_click));
      htSubs.Add("__main_start_over", new b4p.del0(__main_start_over));
      htSubs.Add("__io_sendmessage_click", new b4p.del0(__io_sendmessage_click));
      htSubs.Add("__io_thisform_gotfocus", new b4p.del0(__io_thisform_gotfocus));
      htSubs.Add("__io_displaystatus", new b4p.del3(__io_displaystatus));
      htSubs.Add("__updater_check", new b4p.del0(__updater_check));
      htSubs.Add("__main_intro2", new b4p.del0(__main_intro2));
      htSubs.Add("__io_checkforannouncements_click", new b4p.del0(__io_checkforannouncements_click));
      htSubs.Add("__emailer_softwaremessage", new b4p.del1(__emailer_softwaremessage));
      htSubs.Add("__updater_getdown", new b4p.del0(__updater_getdown));
      htSubs.Add("__io_printandtime", new b4p.del3(__io_printandtime));
      htSubs.Add("__main_wack_tick", new b4p.del0(__main_wack_tick));
      htSubs.Add("__emailer_form1_close", new b4p.del0(__emailer_form1_close));
      htSubs.Add("__io_checkforupdates_click", new b4p.del0(__io_checkforupdates_click));
      htSubs.Add("__main_five", new b4p.del0(__main_five));
      htSubs.Add("__updater_showfeatures", new b4p.del0(__updater_showfeatures));
      htSubs.Add("__io_show", new b4p.del2(__io_show));
      htSubs.Add("__io_printwithnotime", new b4p.del1(__io_printwithnotime));
      htSubs.Add("__io_closeprogram_click", new b4p.del0(__io_closeprogram_click));
      htSubs.Add("__main_closemainprogram", new b4p.del0(__main_closemainprogram));
      htSubs.Add("__emailer_textbox2_keypress", new b4p.del1(__emailer_textbox2_keypress));
      htSubs.Add("__main_bagain", new b4p.del0(__main_bagain));
      htSubs.Add("__updater_featurese_gotfocus", new b4p.del0(__updater_featurese_gotfocus));
      htSubs.Add("__updater_features_close", new b4p.del0(__updater_features_close));
      htSubs.Add("__main_game_over", new b4p.del0(__main_game_over));
      htSubs.Add("__emailer_textbox1_keypress", new b4p.del1(__emailer_textbox1_keypress));
      htSubs.Add("__main_three", new b4p.del0(__main_three));
      htSubs.Add("__main_four", new b4p.del0(__main_four));
      htSubs.Add("__io_wantspeech", new b4p.del0(__io_wantspeech));
      htSubs.Add("__emailer_writemessage", new b4p.del0(__emailer_writemessage));
      htSubs.Add("__updater_anyannouncements", new b4p.del0(__updater_anyannouncements));
      htSubs.Add("__io_form1_close", new b4p.del0(__io_form1_close));
      htSubs.Add("__main_got_me", new b4p.del0(__main_got_me));
      htSubs.Add("__main_directions", new b4p.del0(__main_directions));
      htSubs.Add("__updater_updates_keypress", new b4p.del1(__updater_updates_keypress));
      htSubs.Add("__updater_pathonly", new b4p.del1(__updater_pathonly));
      htSubs.Add("__main_two", new b4p.del0(__main_two));
      htSubs.Add("__io_nextsub", new b4p.del0(__io_nextsub));
      htSubs.Add("__io_inputcharacter", new b4p.del1(__io_inputcharacter));
      htSubs.Add("__main_key_check", new b4p.del1(__main_key_check));
      htSubs.Add("__io_donereading", new b4p.del1(__io_donereading));
      htSubs.Add("__main_game_begin", new b4p.del0(__main_game_begin));
      htSubs.Add("__main_missed", new b4p.del0(__main_missed));
      htSubs.Add("__main_game_win", new b4p.del0(__main_game_win));
      htSubs.Add("__emailer_encode", new b4p.del1(__emailer_encode));
      htSubs.Add("__io_go_tick", new b4p.del0(__io_go_tick));
      htSubs.Add("__main_game_win2", new b4p.del0(__main_game_win2));
      htSubs.Add("__emailer_emailere_gotfocus", new b4p.del0(__emailer_emailere_gotfocus));
      htSubs.Add("__emailer_sendthemessage_click", new b4p.del0(__emailer_sendthemessage_click));
      htSubs.Add("__main_intro", new b4p.del0(__main_intro));
      htSubs.Add("__main_app_start", new b4p.del0(__main_app_start));
      htSubs.Add("__main_directionsyesno", new b4p.del1(__main_directionsyesno));
      htSubs.Add("__main_again", new b4p.del1(__main_again));
      htSubs.Add("__main_direcagain", new b4p.del0(__main_direcagain));
      htSubs.Add("__io_mykey", new b4p.del1(__io_mykey));
      htSubs.Add("__io_inputline", new b4p.del1(__io_inputline));
      htSubs.Add("__main_prestart", new b4p.del1(__main_prestart));
      htSubs.Add("__updater_closefeatures_click", new b4p.del0(__updater_closefeatures_click));
      // The message boxes get placeholder size and text here; _globals later resizes, moves and
      // fills them.
      __emailer_form1 = new Dbasic.EnhancedControls.CEnhancedForm(this);
      __emailer_form1.name = "__emailer_form1";
      __emailer_form1.Text = "Form1";
      __emailer_form1.BackColor = System.Drawing.Color.FromArgb(-2894893);
      // Fills the form's graphics surface with its back colour at the form's current size.
      __emailer_form1.graphics.FillRectangle(new System.Drawing.SolidBrush(__emailer_form1.BackColor), 0, 0,__emailer_form1.Width,__emailer_form1.Height);
      __emailer_form1.AddEvents();
      htControls.Add("__emailer_form1", __emailer_form1);
      __emailer_textbox2 = new Dbasic.EnhancedControls.CEnhancedTextBox(this);
      __emailer_textbox2.name = "__emailer_textbox2";
      __emailer_textbox2.Left = 95;
      __emailer_textbox2.Top = 95;
      __emailer_textbox2.Width = 75;
      __emailer_textbox2.Text = "TextBox2";
      __emailer_textbox2.BackColor = System.Drawing.Color.FromArgb(-1);
      __emailer_textbox2.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      __emailer_textbox2.Enabled = true;
      __emailer_textbox2.Visible = true;
      __emailer_textbox2.Height = 21;
      __emailer_textbox2.Font = new System.Drawing.Font(__emailer_textbox2.Font.Name, 9.0F, __emailer_textbox2.Font.Style);
      __emailer_textbox2.multiline = false;
      __emailer_textbox2.AddEvents();
      __emailer_form1.Controls.Add(__emailer_textbox2);
      htControls.Add("__emailer_textbox2", __emailer_textbox2);
      __emailer_textbox1 = new Dbasic.EnhancedControls.CEnhancedTextBox(this);
      __emailer_textbox1.name = "__emailer_textbox1";
      __emailer_textbox1.Left = 95;
      __emailer_textbox1.Top = 95;
      __emailer_textbox1.Width = 75;
      __emailer_textbox1.Text = "TextBox1";
      __emailer_textbox1.BackColor = System.Drawing.Color.FromArgb(-1);
      __emailer_textbox1.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      __emailer_textbox1.Enabled = true;
      __emailer_textbox1.Visible = true;
      __emailer_textbox1.Height = 21;
      __emailer_textbox1.Font = new System.Drawing.Font(__emailer_textbox1.Font.Name, 9.0F, __emailer_textbox1.Font.Style);
      __emailer_textbox1.multiline = false;
      __emailer_textbox1.AddEvents();
      __emailer_form1.Controls.Add(__emailer_textbox1);
      htControls.Add("__emailer_textbox1", __emailer_textbox1);
      // The menu is attached to the form by the name under which the form was added to htControls
      // above.
      __emailer_cancelmessage = new Dbasic.EnhancedControls.CEnhancedMenu(this);
      __emailer_cancelmessage.name = "__emailer_cancelmessage";
      __emailer_cancelmessage.Text = "Cancel";
      __emailer_cancelmessage.Enabled = true;
      __emailer_cancelmessage.Checked = false;
      __emailer_cancelmessage.AddToObject("__emailer_form1");
      __emailer_cancelmessage.AddEvents();
      htControls.Add("__emailer_cancelmessage", __emailer_cancelmessage);
      __emailer_sendthemessage = new Dbasic.EnhancedControls.CEnhancedMenu(this);
      __emailer_sendthemessage.name = "__emailer_sendthemessage";
      __emailer_sendthemessage.Text = "Send";
      __emailer_sendthemessage.Enabled = true;
      __emailer_sendthemessage.Checked = false;
      __emailer_sendthemessage.AddToObject("__emailer_form1");
      __emailer_sendthemessage.AddEvents();
      htControls.Add("__emailer_sendthemessage", __emailer_sendthemessage);
      __updater_features = new Dbasic.EnhancedControls.CEnhancedForm(this);
      __updater_features.name = "__updater_features";
      __updater_features.Text = "Addendum";
      __updater_features.BackColor = System.Drawing.Color.FromArgb(-2894893);
      __updater_features.graphics.FillRectangle(new System.Drawing.SolidBrush(__updater_features.BackColor), 0, 0,__updater_features.Width,__updater_features.Height);
      __updater_features.AddEvents();
      htControls.Add("__updater_features", __updater_features);
      // The features box is multiline and shows the change notes; __updater_updates_keypress marks
      // each key on it handled.
      __updater_updates = new Dbasic.EnhancedControls.CEnhancedTextBox(this);
      __updater_updates.name = "__updater_updates";
      __updater_updates.Left = 40;
      __updater_updates.Top = 40;
      __updater_updates.Width = 300;
      __updater_updates.Text = "";
      __updater_updates.BackColor = System.Drawing.Color.FromArgb(-1);
      __updater_updates.ForeColor = System.Drawing.Color.FromArgb(-16777216);
      __updater_updates.Enabled = true;
      __updater_updates.Visible = true;
      __updater_updates.Height = 21;
      __updater_updates.Font = new System.Drawing.Font(__updater_updates.Font.Name, 9.0F, __updater_updates.Font.Style);
      __updater_updates.multiline = true;
      __updater_updates.AddEvents();
      __updater_features.Controls.Add(__updater_updates);
      htControls.Add("__updater_updates", __updater_updates);
      __updater_closefeatures = new Dbasic.EnhancedControls.CEnhancedMenu(this);
      __updater_closefeatures.name = "__updater_closefeatures";
      __updater_closefeatures.Text = "Close Addendum";
      __updater_closefeatures.Enabled = true;
      __updater_closefeatures.Checked = false;
      __updater_closefeatures.AddToObject("__updater_features");
      __updater_closefeatures.AddEvents();
      htControls.Add("__updater_closefeatures", __updater_closefeatures);
    }
  }
}
