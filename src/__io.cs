/*
 * Provides a text console on the io form. Each printed line is appended to displayed.txt and shown
 * in one of two stacked text boxes, or for status lines one of two labels, which take turns. Keys
 * from both boxes reach __io_mykey. A caller starts input with __io_inputline or
 * __io_inputcharacter, passing the name of the sub to receive it; that name becomes an htSubs key
 * as "_" plus FixRuntimeControlName, lowered. var__io_k holds the input mode: "0" waits for the
 * first key of a line, "1" gathers a line until Enter, and "2" reads one key. The "__io_go" timer
 * lets printed output run a named sub after a delay.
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
    /// Starts line input: stops the delay timer so a pending call cannot fire mid-line, turns input
    /// on, and records the sub that will get the finished line. The mode is left as it is, normally
    /// "0", so the first key of the line empties the box.
    /// </summary>
    private string __io_inputline(string var__io_c)
    {
      try
      {
        ((CEnhancedTimer)htControls["__io_go"]).Enabled = false;
        var__io_input = "true";
        var__io_cls = var__io_c;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_inputline");
      }
      return "";
    }
    private string __io_mykey(string var__io_key)
    {
      string functionResult = "";
      try
      {
        // With no input pending, every key is marked handled, so the shown text is not edited.
        // htControls[sender] is the box the key was typed in.
        if (var__io_input.ToLower(cul) != "true")
        {
          ((CEnhancedTextBox)htControls[sender]).handled = true;
          return "";
        }
        // Only the first character of the key text is examined; an empty key text throws and
        // reaches ShowError.
        int keyCode = var__io_key[0];
        // Backspace (code 8) while a line is being gathered returns at once, unmarked, and skips
        // the filters below.
        if (keyCode == 8 && LCompareEqual(var__io_k, "1"))
        {
          return "";
        }
        // Enter (13) skips the four class filters. Any other key is dropped when its class is off,
        // tested in the order digits, punctuation, letters, then the rest, which covers space and
        // control characters.
        if (keyCode != 13)
        {
          if (var__io_numbers.ToLower(cul) != "true" && char.IsDigit(var__io_key[0]))
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            return "";
          }
          if (var__io_punctuation.ToLower(cul) != "true" && char.IsPunctuation(var__io_key[0]))
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            return "";
          }
          if (var__io_letters.ToLower(cul) != "true" && char.IsLetter(var__io_key[0]))
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            return "";
          }
          if (var__io_controlchars.ToLower(cul) != "true" && !char.IsLetter(var__io_key[0]) && !char.IsDigit(var__io_key[0]) && !char.IsPunctuation(var__io_key[0]))
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            return "";
          }
        }
        // Mode "0": Enter and space are dropped. Any other key opens mode "1" and empties the box,
        // and this key is not marked handled.
        if (LCompareEqual(var__io_k, "0"))
        {
          if (keyCode == 13 || LCompareEqual(var__io_key, " "))
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            return "";
          }
          var__io_k = "1";
          ((IText)htControls[sender]).Text = "";
          return "";
        }
        if (LCompareEqual(var__io_k, "1"))
        {
          // Enter ends the line: input turns off, the mode returns to "0", and the box text is
          // appended to displayed.txt and passed to the sub named in var__io_cls under "main.".
          // Keys other than Enter return unmarked.
          if (keyCode == 13)
          {
            var__io_input = "false";
            var__io_k = "0";
            htStreams.Add("_io_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "displayed.txt"), true, System.Text.Encoding.ASCII));
            ((System.IO.StreamWriter)htStreams["_io_c"]).WriteLine(((IText)htControls[sender]).Text);
            if (htStreams.Contains("_io_c"))
            {
              ((IStream)htStreams["_io_c"]).Close();
              htStreams.Remove("_io_c");
              GC.Collect();
            }
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            ((b4p.del1)htSubs["_" + Dbasic.Other.FixRuntimeControlName("main." + var__io_cls, "io").ToLower(cul)])(((IText)htControls[sender]).Text);
          }
          return "";
        }
        if (LCompareEqual(var__io_k, "2"))
        {
          // With speech on, the first key after a character prompt is dropped once, flipping
          // var__io_spch to "false"; the following key is the one read.
          if (var__io_speech.ToLower(cul) == "true" && var__io_spch.ToLower(cul) == "true")
          {
            ((CEnhancedTextBox)htControls[sender]).handled = true;
            var__io_spch = "false";
            return "";
          }
          var__io_k = "0";
          var__io_input = "false";
          ((CEnhancedTextBox)htControls[sender]).handled = true;
          // Re-arms that one-key drop for the next character read.
          if (var__io_speech.ToLower(cul) == "true")
          {
            var__io_spch = "true";
          }
          // After __io_donereading, the key only ends the pause: the sub in var__io_cls is called
          // without an argument and without the "main." prefix.
          if (var__io_dr.ToLower(cul) == "true")
          {
            ((b4p.del0)htSubs["_" + Dbasic.Other.FixRuntimeControlName(var__io_cls, "io").ToLower(cul)])();
            return "";
          }
          // Otherwise the key is logged with its character code, e.g. "a = 97", and passed to the
          // sub named in var__io_cls under "main.".
          htStreams.Add("_io_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "displayed.txt"), true, System.Text.Encoding.ASCII));
          ((System.IO.StreamWriter)htStreams["_io_c"]).WriteLine(var__io_key + " = " + ((int)var__io_key[0]).ToString(cul));
          if (htStreams.Contains("_io_c"))
          {
            ((IStream)htStreams["_io_c"]).Close();
            htStreams.Remove("_io_c");
            GC.Collect();
          }
          ((b4p.del1)htSubs["_" + Dbasic.Other.FixRuntimeControlName("main." + var__io_cls, "io").ToLower(cul)])(var__io_key);
          return "";
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_mykey");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Starts a one-key read: the same as __io_inputline but with mode "2", so the next accepted
    /// key is delivered alone without waiting for Enter.
    /// </summary>
    private string __io_inputcharacter(string var__io_c)
    {
      try
      {
        ((CEnhancedTimer)htControls["__io_go"]).Enabled = false;
        var__io_k = "2";
        var__io_input = "true";
        var__io_cls = var__io_c;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_inputcharacter");
      }
      return "";
    }
    /// <summary>
    /// Runs after a key ends a reading pause: clears the pause flag, restores the control-character
    /// setting saved by __io_donereading, and calls the stored sub without an argument.
    /// </summary>
    private string __io_nextsub()
    {
      try
      {
        var__io_dr = "false";
        var__io_controlchars = var__io_ls;
        ((b4p.del0)htSubs["_" + Dbasic.Other.FixRuntimeControlName("main." + var__io_lastsub, "io").ToLower(cul)])();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_nextsub");
      }
      return "";
    }
    /// <summary>
    /// Starts a pause that a key ends, then continues with the sub named by var__io_c. The
    /// control-character filter is saved and turned on so space and control keys are accepted.
    /// var__io_spch is cleared so the first key is not dropped.
    /// </summary>
    private string __io_donereading(string var__io_c)
    {
      try
      {
        var__io_ls = var__io_controlchars;
        var__io_controlchars = "true";
        var__io_spch = "false";
        // var__io_cls becomes "NextSub" in this call; var__io_lastsub and var__io_dr are set right
        // after it, before the key that ends the pause is handled.
        __io_inputcharacter("NextSub");
        var__io_lastsub = var__io_c;
        var__io_dr = "true";
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_donereading");
      }
      return "";
    }
    /// <summary>
    /// Logs the text, then shows it in the box that is not current, the enabled box being the
    /// current one, and focuses it. Repeated calls therefore alternate between the two boxes.
    /// </summary>
    private string __io_printwithnotime(string var__io_c)
    {
      string functionResult = "";
      try
      {
        htStreams.Add("_io_d", new CStreamWriter(System.IO.Path.Combine(b4pdir, "displayed.txt"), true, System.Text.Encoding.ASCII));
        ((System.IO.StreamWriter)htStreams["_io_d"]).WriteLine(var__io_c);
        if (htStreams.Contains("_io_d"))
        {
          ((IStream)htStreams["_io_d"]).Close();
          htStreams.Remove("_io_d");
          GC.Collect();
        }
        CEnhancedTextBox first = (CEnhancedTextBox)htControls["__io_first"];
        CEnhancedTextBox second = (CEnhancedTextBox)htControls["__io_second"];
        // In this branch the first box is disabled but stays visible.
        if (first.Enabled)
        {
          second.Enabled = true;
          second.Visible = true;
          first.Enabled = false;
          second.Text = var__io_c;
          second.Focus();
          return "";
        }
        first.Enabled = true;
        first.Visible = true;
        second.Visible = false;
        second.Enabled = false;
        first.Text = var__io_c;
        first.Focus();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_printwithnotime");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Closes the main form when one is set; otherwise CloseProgram releases everything.
    /// </summary>
    private string __io_closeprogram_click()
    {
      try
      {
        if (mainForm != null)
        {
          mainForm.Close();
        }
        else
        {
          CloseProgram();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_closeprogram_click");
      }
      return "";
    }
    /// <summary>
    /// Sets the io form title and shows it. When the marker file named by var__io_f is missing, it
    /// is created and a reminder about updates is shown, so the reminder appears only while the
    /// marker is absent.
    /// </summary>
    private string __io_show(string var__io_t, string var__io_f)
    {
      string functionResult = "";
      try
      {
        ((CEnhancedForm)htControls["__io_form1"]).Text = var__io_t;
        ((CEnhancedForm)htControls["__io_form1"]).show();
        if (!System.IO.File.Exists(System.IO.Path.Combine(b4pdir, "\\" + var__io_f)))
        {
          htStreams.Add("_io_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "\\" + var__io_f), false, System.Text.Encoding.UTF8));
          if (htStreams.Contains("_io_c"))
          {
            ((IStream)htStreams["_io_c"]).Close();
            htStreams.Remove("_io_c");
            GC.Collect();
          }
          MessageBox.Show("Remember, the easiest way to keep all RenraDex titles up-to-date is to connect your unit to the Internet before running the program. There is also a " + '"' + "Check for Updates" + '"' + " option in the Program Options menu.", "Reminder", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_show");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Setting var__updater_onlycheck to "true" makes __updater_check skip the announcement fetch,
    /// and it stays set for later checks. Only a "true" result, meaning a differing version was
    /// offered, suppresses the no-updates notice.
    /// </summary>
    private string __io_checkforupdates_click()
    {
      try
      {
        var__updater_onlycheck = "true";
        if (__updater_check().ToLower(cul) != "true")
        {
          MessageBox.Show("There are no updates available for this program.", "Update Request", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_checkforupdates_click");
      }
      return "";
    }
    private string __io_sendmessage_click()
    {
      try
      {
        // Opens the message form.
        __emailer_writemessage();
        return "";
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_sendmessage_click");
      }
      return "";
    }
    /// <summary>
    /// Closing the io form removes displayed.txt and plays the closing sound through
    /// __main_closemainprogram.
    /// </summary>
    private string __io_form1_close()
    {
      try
      {
        System.IO.File.Delete(System.IO.Path.Combine(b4pdir, b4pdir + "\\displayed.txt"));
        __main_closemainprogram();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_form1_close");
      }
      return "";
    }
    /// <summary>
    /// One-shot delay: the timer turns itself off, then calls the sub in var__io_cls1 under "main."
    /// without an argument. An empty name does nothing.
    /// </summary>
    private string __io_go_tick()
    {
      try
      {
        ((CEnhancedTimer)htControls["__io_go"]).Enabled = false;
        if (LCompareEqual(var__io_cls1, ""))
        { return ""; }
        ((b4p.del0)htSubs["_" + Dbasic.Other.FixRuntimeControlName("main." + var__io_cls1, "io").ToLower(cul)])();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_go_tick");
      }
      return "";
    }
    /// <summary>
    /// Status-line form of printing, using the two labels. var__io_i is the delay in seconds and
    /// var__io_c the sub to call after it. A delay of "0" or an empty sub name shows the text
    /// without starting the timer.
    /// </summary>
    private string __io_displaystatus(string var__io_t, string var__io_i, string var__io_c)
    {
      string functionResult = "";
      try
      {
        htStreams.Add("_io_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "displayed.txt"), true, System.Text.Encoding.ASCII));
        ((System.IO.StreamWriter)htStreams["_io_c"]).WriteLine(var__io_t);
        if (htStreams.Contains("_io_c"))
        {
          ((IStream)htStreams["_io_c"]).Close();
          htStreams.Remove("_io_c");
          GC.Collect();
        }
        CEnhancedLabel label1 = (CEnhancedLabel)htControls["__io_label1"];
        CEnhancedLabel label2 = (CEnhancedLabel)htControls["__io_label2"];
        CEnhancedTimer goTimer = (CEnhancedTimer)htControls["__io_go"];
        if (label1.Enabled)
        {
          label2.Enabled = true;
          label2.Visible = true;
          label2.Text = var__io_t;
          label1.Visible = false;
          label1.Enabled = true;
          label2.Focus();
          if (LCompareEqual(var__io_i, "0") || LCompareEqual(var__io_c, ""))
          {
            return "";
          }
          // Seconds become milliseconds: "1.5" gives 1500 and "" gives 0. The text is parsed with
          // the en-US culture.
          goTimer.Interval = (int)((var__io_i == "" ? 0d : double.Parse(var__io_i, cul)) * 1000d);
          var__io_cls1 = var__io_c;
          goTimer.Enabled = true;
          return "";
        }
        label1.Enabled = true;
        label1.Visible = true;
        label1.Text = var__io_t;
        label2.Visible = false;
        label2.Enabled = false;
        label1.Focus();
        if (LCompareEqual(var__io_i, "0") || LCompareEqual(var__io_c, ""))
        {
          return "";
        }
        var__io_cls1 = var__io_c;
        goTimer.Interval = (int)((var__io_i == "" ? 0d : double.Parse(var__io_i, cul)) * 1000d);
        goTimer.Enabled = true;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_displaystatus");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// Asks a yes/no question with an empty prompt under the caption "speech". No turns speech off;
    /// Yes leaves the setting as it is.
    /// </summary>
    private string __io_wantspeech()
    {
      string functionResult = "";
      try
      {
        if (MessageBox.Show("", "speech", MessageBoxButtons.YesNo, MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.No)
        {
          var__io_speech = "false";
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_wantspeech");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// The notice appears for any result other than "true". That includes "false" when nothing was
    /// shown, which is also what a failed fetch returns after its re-entry.
    /// </summary>
    private string __io_checkforannouncements_click()
    {
      try
      {
        if (__updater_anyannouncements().ToLower(cul) != "true")
        {
          MessageBox.Show("There are no new important announcements at this time.", "Check for Announcements", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_checkforannouncements_click");
      }
      return "";
    }
    /// <summary>
    /// Focus goes to whichever box is enabled, which is the one holding the latest printed text.
    /// </summary>
    private string __io_thisform_gotfocus()
    {
      try
      {
        if (((CEnhancedTextBox)htControls["__io_first"]).Enabled)
        {
          ((CEnhancedTextBox)htControls["__io_first"]).Focus();
        }
        else
        {
          ((CEnhancedTextBox)htControls["__io_second"]).Focus();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_thisform_gotfocus");
      }
      return "";
    }
    /// <summary>
    /// Like __io_printwithnotime, but also starts the delay timer to call var__io_cc after
    /// var__io_i seconds. Unlike __io_displaystatus it has no early exit; an empty name is ignored
    /// later by __io_go_tick.
    /// </summary>
    private string __io_printandtime(string var__io_c, string var__io_i, string var__io_cc)
    {
      string functionResult = "";
      try
      {
        htStreams.Add("_io_d", new CStreamWriter(System.IO.Path.Combine(b4pdir, "displayed.txt"), true, System.Text.Encoding.ASCII));
        ((System.IO.StreamWriter)htStreams["_io_d"]).WriteLine(var__io_c);
        if (htStreams.Contains("_io_d"))
        {
          ((IStream)htStreams["_io_d"]).Close();
          htStreams.Remove("_io_d");
          GC.Collect();
        }
        CEnhancedTimer goTimer = (CEnhancedTimer)htControls["__io_go"];
        CEnhancedTextBox first = (CEnhancedTextBox)htControls["__io_first"];
        CEnhancedTextBox second = (CEnhancedTextBox)htControls["__io_second"];
        goTimer.Interval = (int)((var__io_i == "" ? 0d : double.Parse(var__io_i, cul)) * 1000d);
        if (first.Enabled)
        {
          second.Enabled = true;
          second.Visible = true;
          first.Enabled = false;
          second.Text = var__io_c;
          second.Focus();
          var__io_cls1 = var__io_cc;
          goTimer.Enabled = true;
          return "";
        }
        first.Enabled = true;
        first.Visible = true;
        second.Visible = false;
        second.Enabled = false;
        first.Text = var__io_c;
        var__io_cls1 = var__io_cc;
        goTimer.Enabled = true;
        first.Focus();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__io_printandtime");
        functionResult = "";
      }
      return functionResult;
    }
  }
}
