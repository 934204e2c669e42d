/*
 * Runs a message form with two text boxes. It collects the user's full name and a message, appends
 * the message with a timestamp to m.txt, and uploads that file by FTP under the name. It also
 * reports error texts to a web address by HTTP GET. Handlers share string flags: var__emailer_s
 * marks that the name prompt is showing, var__emailer_cm decides whether a close request is
 * cancelled, and var__emailer_textname keeps the name once accepted. Network steps use a staged
 * re-entry: the catch block records a stage and calls the method again, which then runs that
 * stage's fallback.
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
    /// Resets the name-prompt flag so the next Send without a stored name asks for the name again.
    /// Then shows the form with focus in the upper box.
    /// </summary>
    private string __emailer_writemessage()
    {
      try
      {
        var__emailer_s = "false";
        __emailer_form1.show();
        __emailer_textbox1.Focus();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_writemessage");
      }
      return "";
    }
    private string __emailer_form1_close()
    {
      try
      {
        // While var__emailer_cm is "true" the close is cancelled and the form stays open. The flag
        // is then put back to "true", so only a close that Cancel or a successful Send prepares by
        // setting it to "false" goes through.
        if (var__emailer_cm.ToLower(cul) == "true") this.__emailer_form1.cancelClose = true;
        var__emailer_cm = "true";
        // The message box is emptied on every close attempt, including cancelled ones.
        __emailer_textbox2.Text = "";
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_form1_close");
      }
      return "";
    }
    private string __emailer_cancelmessage_click()
    {
      try
      {
        // Setting the flag before closing is what lets __emailer_form1_close accept this close.
        var__emailer_cm = "false";
        __emailer_form1.close();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_cancelmessage_click");
      }
      return "";
    }
    private string __emailer_textbox1_keypress(string var__emailer_key)
    {
      try
      {
        // Tab only moves focus to the lower box; nothing is added to it.
        if (LCompareEqual(var__emailer_key, "\t"))
        {
          __emailer_textbox1.handled = true;
          __emailer_textbox2.Focus();
          return "";
        }
        // Any other key is appended to the lower box, the caret is put at its end, and focus moves
        // there. The key itself is marked handled on the upper box.
        __emailer_textbox2.Text = __emailer_textbox2.Text + var__emailer_key;
        __emailer_textbox2.SelectionStart = __emailer_textbox2.Text.Length;
        __emailer_textbox2.Focus();
        __emailer_textbox1.handled = true;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_textbox1_keypress");
      }
      return "";
    }
    /// <summary>
    /// Percent-escapes each character that is neither a letter nor a digit as "%" plus the text
    /// __emailer_bw.DecToHex gives for its character code; letters and digits are copied as they
    /// are. For example "a b" becomes "a", then "%" + DecToHex(32), then "b". char.IsLetter also
    /// accepts non-ASCII letters, so those pass unescaped. A failure, including a null input, goes
    /// to ShowError and returns "".
    /// </summary>
    private string __emailer_encode(string var__emailer_m)
    {
      string functionResult = "";
      string var__emailer_s = "";
      try
      {
        for (int theindex = 0; theindex < var__emailer_m.Length; theindex++)
        {
          char current = var__emailer_m[theindex];
          if (!char.IsDigit(current) && !char.IsLetter(current))
          {
            var__emailer_s = var__emailer_s + "%" + __emailer_bw.DecToHex(current);
          }
          else
          {
            var__emailer_s += current.ToString();
          }
        }
        functionResult = var__emailer_s;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_encode");
        functionResult = "";
      }
      return functionResult;
    }
    /// <summary>
    /// With no stored name, the first press parks the message and asks for the name, and the second
    /// press takes the name and sends the parked message. Once a name is stored, each press sends
    /// the lower box's text by writing it to m.txt and uploading that file.
    /// </summary>
    private string __emailer_sendthemessage_click()
    {
      string functionResult = "";
      string var__emailer_r = "";
      int local__emailer_sendthemessage_click = 0;
      try
      {
        // A positive err__emailer_sendthemessage_click means this call is the re-entry made by the
        // catch block. At stage 1 the upload failed, so a retry program is scheduled, the user is
        // told, and nothing is sent.
        if (err__emailer_sendthemessage_click > 0)
        {
          var__emailer_r = localVars[0];
          if (err__emailer_sendthemessage_click == 1)
          {
            err__emailer_sendthemessage_click = 0;
            if (htControls["__updater_hw"] != null)
            {
              CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_hw"]);
            }
            // The hardware object is recreated in the usual way: an earlier entry is dropped from
            // htShemotAzamim, the new object is stored in htControls, and it is mapped back to its
            // name.
            __updater_hw = new Hardware.Hardware();
            htControls["__updater_hw"] = __updater_hw;
            CEnhancedObject.htShemotAzamim[__updater_hw] = "__updater_hw";
            // TrySendingAgain.exe in the program folder is set to start 20 seconds from now,
            // passed as DateTime ticks. m.txt is not removed here.
            Hardware.Hardware.RunAppAtTime(System.IO.Path.Combine(b4pdir, "TrySendingAgain.exe"), System.DateTime.Now.AddSeconds(20).Ticks);
            MessageBox.Show("We are sorry, but we are unable to send your message at this time. Your machine will keep trying. You can still use your machine normally.", "Emailer", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            return "";
          }
        }
        // The lower box is single-line only while it holds the name, so the ten-character minimum
        // applies to messages and not to names.
        if (__emailer_textbox2.Text.Length < 10 && __emailer_textbox2.multiline)
        {
          MessageBox.Show("The message has to be at least ten characters or more! Either type in an appropriate message, or activate the CANCEL option to abort and return to the program.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
          return "";
        }
        // First Send with no stored name: the message is parked in var__emailer_usertext, the
        // lower box is emptied and made single-line, and the upper box asks for the name. Setting
        // var__emailer_s to "true" keeps this from happening twice.
        if (var__emailer_s.ToLower(cul) != "true" && LCompareEqual(var__emailer_textname, ""))
        {
          var__emailer_s = "true";
          __emailer_textbox1.Text = "Please enter your first and last name, then activate the SEND option again.";
          var__emailer_usertext = __emailer_textbox2.Text;
          __emailer_textbox2.Text = "";
          __emailer_textbox2.multiline = false;
          __emailer_textbox1.Focus();
          return "";
        }
        // Past the step above with no stored name, the lower box holds the name. IndexOf gives -1
        // when it has no space and is compared as text: "ab" gives "-1" and is rejected, while "a
        // b" gives "1".
        if (LCompareEqual(var__emailer_textname, ""))
        {
          var__emailer_r = __emailer_textbox2.Text.IndexOf(" ", 0).ToString(cul);
          if (LCompareEqual(var__emailer_r, "-1"))
          {
            MessageBox.Show("Please enter your first and last name separated by a space then activate the SEND option again.", "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            __emailer_textbox2.Focus();
            return "";
          }
          // Both flags go to "false": the prompt is done, and the close after a successful send
          // will be accepted. The parked message in var__emailer_usertext is what gets written
          // below.
          var__emailer_s = "false";
          var__emailer_cm = "false";
          var__emailer_textname = __emailer_textbox2.Text;
        }
        else
        {
          // With a name already stored, the lower box's current text is the message.
          var__emailer_usertext = __emailer_textbox2.Text;
          var__emailer_cm = "false";
        }
        // Restores the message layout and instructions for the next use of the form.
        __emailer_textbox2.multiline = true;
        __emailer_textbox1.Text = "Type in a message that you want RenraDex to see then activate the SEND option with the right soft-key or from the MenuBar on your unit. Don't forget to include an email address or phone number where we can reach you if you are asking us a question. The message can be as long as you like. To cancel, press the Left Soft-key, or select it from the MenuBar from your unit and activate it. To get back to this message, press TAB or Control+TAB.";
        // m.txt in the program folder is opened in ASCII with the append flag set, under the
        // stream key "_emailer_c".
        htStreams.Add("_emailer_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "m.txt"), true, System.Text.Encoding.ASCII));
        // Lowering the pattern and then replacing "m" gives "dddd, MMMM dd, yyyy": weekday, full
        // month name, day and four-digit year. This overwrites the shared dateFormat field.
        dateFormat = "dddd, mmmm dd, yyyy".ToLower(cul).Replace("m", "M");
        // The replacements leave "hh:mm tt" unchanged: a 12-hour time with AM or PM under the
        // en-US culture.
        timeFormat = "hh:mm tt".Replace("M", "m").Replace("S", "s").Replace("T", "t");
        ((System.IO.StreamWriter)htStreams["_emailer_c"]).WriteLine("Message written on " + System.DateTime.Now.ToString(dateFormat, cul) + " at " + System.DateTime.Now.ToString(timeFormat, cul) + ".");
        ((System.IO.StreamWriter)htStreams["_emailer_c"]).WriteLine(var__emailer_usertext + "\r\n");
        // The stream is closed and its key removed so "_emailer_c" can be added again later;
        // Hashtable.Add throws on a key that is still present.
        if (htStreams.Contains("_emailer_c"))
        {
          ((IStream)htStreams["_emailer_c"]).Close();
          htStreams.Remove("_emailer_c");
          GC.Collect();
        }
        // From here a failure counts as stage 1, so the catch block re-enters for the retry path
        // instead of showing the error.
        local__emailer_sendthemessage_click = 1;
        if (htControls["__updater_files"] != null)
        {
          CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_files"]);
        }
        __updater_files = new FTP.FTP();
        htControls["__updater_files"] = __updater_files;
        CEnhancedObject.htShemotAzamim[__updater_files] = "__updater_files";
        __updater_files.Open("server.example", "MESSAGE_USER", "MESSAGE_PASSWORD");
        // The remote file is named after the full name as typed, so "a b" becomes "a b.txt".
        __updater_files.PutFile(System.IO.Path.Combine(b4pdir, "m.txt"), var__emailer_textname + ".txt");
        __updater_files.Close();
        MessageBox.Show("Your message has been submitted. Thanks!", "Emailer", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        // var__emailer_cm was set to "false" above, so this close is accepted and clears the lower
        // box.
        __emailer_form1.close();
      }
      catch (System.Exception ex)
      {
        // Errors before stage 1 go to ShowError. After it, the stage goes to
        // err__emailer_sendthemessage_click, var__emailer_r to localVars[0] and the exception to
        // lastError. The method then calls itself and reads these back at the top.
        if ((local__emailer_sendthemessage_click > 0))
        {
          this.lastError = ex;
          err__emailer_sendthemessage_click = local__emailer_sendthemessage_click;
          localVars = new string[1]; localVars[0] = var__emailer_r;
          functionResult = __emailer_sendthemessage_click();
          return functionResult;
        }
        else
        {
          ShowError(ex, "__emailer_sendthemessage_click");
        }
      }
      return "";
    }
    private string __emailer_textbox2_keypress(string var__emailer_key)
    {
      try
      {
        // Tab in the lower box sends focus back to the upper box; other keys are left alone.
        if (LCompareEqual(var__emailer_key, "\t"))
        {
          __emailer_textbox2.handled = true;
          __emailer_textbox1.Focus();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_textbox2_keypress");
      }
      return "";
    }
    /// <summary>
    /// Sends the app name, version and given text as query values of a GET request; name and text
    /// go through __emailer_encode, but the version is inserted unencoded. If the request fails,
    /// the stage 1 re-entry writes the three values as lines to error.dat in UTF-8 with the append
    /// flag off. It then schedules TrySendingErrorAgain.exe to start 20 seconds later.
    /// </summary>
    private string __emailer_softwaremessage(string var__emailer_m)
    {
      string functionResult = "";
      int local__emailer_softwaremessage = 0;
      try
      {
        if (this.err__emailer_softwaremessage == 1)
        {
          err__emailer_softwaremessage = 0;
          htStreams.Add("_emailer_c", new CStreamWriter(System.IO.Path.Combine(b4pdir, "error.dat"), false, System.Text.Encoding.UTF8));
          ((System.IO.StreamWriter)htStreams["_emailer_c"]).WriteLine(var__updater_myappname);
          ((System.IO.StreamWriter)htStreams["_emailer_c"]).WriteLine(var__updater_pversion);
          ((System.IO.StreamWriter)htStreams["_emailer_c"]).WriteLine(var__emailer_m);
          if (htStreams.Contains("_emailer_c"))
          {
            ((IStream)htStreams["_emailer_c"]).Close();
            htStreams.Remove("_emailer_c");
            GC.Collect();
          }
          if (htControls["__updater_hw"] != null)
          {
            CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_hw"]);
          }
          __updater_hw = new Hardware.Hardware();
          htControls["__updater_hw"] = __updater_hw;
          CEnhancedObject.htShemotAzamim[__updater_hw] = "__updater_hw";
          Hardware.Hardware.RunAppAtTime(System.IO.Path.Combine(b4pdir, "TrySendingErrorAgain.exe"), System.DateTime.Now.AddSeconds(20).Ticks);
          return "";
        }
        // Stage 1 covers building the request objects and the request itself.
        local__emailer_softwaremessage = 1;
        if (htControls["__emailer_response"] != null)
        {
          CEnhancedObject.htShemotAzamim.Remove(htControls["__emailer_response"]);
        }
        __emailer_response = new HTTP.WebResponse();
        htControls["__emailer_response"] = __emailer_response;
        CEnhancedObject.htShemotAzamim[__emailer_response] = "__emailer_response";
        if (htControls["__emailer_request"] != null)
        {
          CEnhancedObject.htShemotAzamim.Remove(htControls["__emailer_request"]);
        }
        __emailer_request = new HTTP.WebRequest("http://server.example/cgi-bin/errorlog.exw?program=" + __emailer_encode(var__updater_myappname) + "&version=" + var__updater_pversion + "&desc=" + __emailer_encode(var__emailer_m));
        htControls["__emailer_request"] = __emailer_request;
        CEnhancedObject.htShemotAzamim[__emailer_request] = "__emailer_request";
        // The response is fetched only to complete the request, then closed without being read.
        __emailer_response.Value = __emailer_request.GetResponse();
        __emailer_response.Close();
      }
      catch (System.Exception ex)
      {
        if ((local__emailer_softwaremessage > 0))
        {
          this.lastError = ex;
          err__emailer_softwaremessage = local__emailer_softwaremessage;
          localVars = new string[0];
          functionResult = __emailer_softwaremessage(var__emailer_m);
          return functionResult;
        }
        else
        {
          ShowError(ex, "__emailer_softwaremessage");
        }
      }
      return "";
    }
    /// <summary>
    /// When the form regains focus, focus goes to the upper box if the lower one is empty, and to
    /// the lower box otherwise.
    /// </summary>
    private string __emailer_emailere_gotfocus()
    {
      try
      {
        if (__emailer_textbox2.Text.Length == 0)
        {
          __emailer_textbox1.Focus();
        }
        else
        {
          __emailer_textbox2.Focus();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__emailer_emailere_gotfocus");
      }
      return "";
    }
  }
}
