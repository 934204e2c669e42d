/*
 * Checks a server for a different version and installs it. __updater_check optionally shows a
 * server announcement, fetches the version file by FTP, and splits it into lines. Line one is the
 * latest version, line two the remote file, line three the local path to save it, and line four
 * the change notes. When the version differs, the user either reads the notes on the features
 * form, whose closing leads to __updater_getdown, or goes straight there. __updater_getdown
 * downloads the file, unzips it when its name ends in "zip", and restarts the program after five
 * seconds. Network steps use the same staged re-entry as the message module.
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
    /// Returns the text before the last backslash, scanning back from the end with the index kept
    /// as text and re-parsed each step. For example, "\Dir\file.zip" stops at index 4 and gives
    /// "\Dir". A name with no backslash runs the index below 0, which throws and ends in ShowError
    /// and "".
    /// </summary>
    private string __updater_pathonly(string var__updater_f)
    {
      string functionResult = "";
      string var__updater_s = "";

      try
      {
        var__updater_s = (var__updater_f.Length - 1d).ToString(cul);
        while (var__updater_f[(int)(var__updater_s == "" ? 0D : double.Parse(var__updater_s, cul))].ToString() != "\\")
        {
          var__updater_s = ((var__updater_s == "" ? 0D : double.Parse(var__updater_s, cul)) - 1d).ToString(cul);
        }
        // strip off file name
        functionResult = Other.SubString(var__updater_f, 0, (int)(var__updater_s == "" ? 0D : double.Parse(var__updater_s, cul)));
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_pathonly");
        functionResult = "";
      }

      return functionResult;
    }
    /// <summary>
    /// Downloads the file named on the version file's second line to the path on its third, unzips
    /// it when the name ends in "zip", and restarts the program. The first call asks Yes/No; the
    /// re-entry after a failed download asks Retry/Cancel instead.
    /// </summary>
    private string __updater_getdown()
    {
      string functionResult = "";
      string var__updater_s = "";
      int local__updater_getdown = 0;
      try
      {
        bool retryDownload = false;
        // Stages are set before each risky step: 1 the download, 2 the unzip, 3 the cleanup after
        // Cancel. Stage 2 deletes the saved file, reports it as corrupted through
        // __emailer_softwaremessage, and lets the program go on. Stage 3 simply returns.
        if (err__updater_getdown > 0)
        {
          var__updater_s = localVars[0];
          if (err__updater_getdown == 1)
          {
            err__updater_getdown = 0;
            retryDownload = true;
          }
          else if (err__updater_getdown == 2)
          {
            err__updater_getdown = 0;
            System.IO.File.Delete(System.IO.Path.Combine(b4pdir, ((string[])var__updater_temp)[2]));
            __emailer_softwaremessage(((string[])var__updater_temp)[1] + " is reported as corrupted.");
            MessageBox.Show("The file that was downloaded is corrupted and has been reported to RenraDex. The program will continue after you push OK.", "Update Unsuccessful", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            return "";
          }
          else if (err__updater_getdown == 3)
          {
            err__updater_getdown = 0;
            return "";
          }
        }
        if (retryDownload)
        {
          // Dialog results are compared as their integer text; anything but Retry gives up until
          // the next start.
          var__updater_s = ((int)MessageBox.Show("Please make sure you are connected to the Internet, and then try again.", "Cannot download files", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)).ToString(cul);
          if (!LCompareEqual(var__updater_s, ((int)System.Windows.Forms.DialogResult.Retry).ToString(cul)))
          {
            MessageBox.Show("The uppdate wasn't installed. It will try again when you restart the program.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            // Stage 3 is set before disposing __updater_dzip, so a failure there re-enters and
            // returns without a dialog.
            local__updater_getdown = 3;
            if (__updater_dzip is System.IDisposable)
            {
              ((System.IDisposable)__updater_dzip).Dispose();
            }
            return "";
          }
        }
        else
        {
          // No returns at once, leaving the update for the next check.
          var__updater_s = ((int)MessageBox.Show("Want to download and install this update?", "Downloader", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)).ToString(cul);
          if (LCompareEqual(var__updater_s, ((int)System.Windows.Forms.DialogResult.No).ToString(cul)))
          {
            return "";
          }
          // From here a failure re-enters at stage 1 with the Retry/Cancel prompt.
          local__updater_getdown = 1;
        }
        // Uses the FTP object that __updater_check created, so that check has to run first.
        __updater_files.Open("server.example", "UPDATE_USER", "UPDATE_PASSWORD");
        __updater_files.GetFile(((string[])var__updater_temp)[1], ((string[])var__updater_temp)[2]);
        __updater_files.Close();
        // The last three characters of the remote name decide unzipping: "v2.zip" gives "zip". The
        // test is case-sensitive.
        if (Other.SubString(((string[])var__updater_temp)[1], (int)(((string[])var__updater_temp)[1].Length - 3d), 3) == "zip")
        {
          local__updater_getdown = 2;
          if (htControls["__updater_dzip"] != null)
          {
            CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_dzip"]);
          }
          __updater_dzip = new dzZipLib.dzZipLib();
          htControls["__updater_dzip"] = __updater_dzip;
          CEnhancedObject.htShemotAzamim[__updater_dzip] = "__updater_dzip";
          // Unzips using the folder from __updater_pathonly and the saved file's path.
          __updater_dzip.UnZipFiles(__updater_pathonly(((string[])var__updater_temp)[2]), ((string[])var__updater_temp)[2]);
        }
        MessageBox.Show("The update was installed successfully. To finish the update, the program must be restarted.", "Update!", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        if (htControls["__updater_hw"] != null)
        {
          CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_hw"]);
        }
        __updater_hw = new Hardware.Hardware();
        htControls["__updater_hw"] = __updater_hw;
        CEnhancedObject.htShemotAzamim[__updater_hw] = "__updater_hw";
        // The executable is scheduled to start five seconds from now, and the program then closes
        // so the new version starts in its place.
        Hardware.Hardware.RunAppAtTime(var__updater_myappexe, System.DateTime.Now.AddSeconds(5).Ticks);
        if (mainForm != null)
        {
          mainForm.Close();
        }
        else
        {
          CloseProgram();
        }
        return "";
      }
      catch (System.Exception ex)
      {
        // The stage goes to err__updater_getdown and var__updater_s to localVars[0] before the
        // self-call. With no stage set, the error goes to ShowError and "" is returned.
        if ((local__updater_getdown > 0))
        {
          this.lastError = ex;
          err__updater_getdown = local__updater_getdown;
          localVars = new string[1]; localVars[0] = var__updater_s;
          functionResult = __updater_getdown();
        }
        else
        {
          ShowError(ex, "__updater_getdown");
        }
      }
      return functionResult;
    }
    /// <summary>
    /// Returns "true" when the server lists a version different from var__updater_pversion and the
    /// user has been offered it. Returns "false" when the version matches or the version file could
    /// not be fetched or read. Returns "" when an identity value is missing or an error comes
    /// before the first network step.
    /// </summary>
    private string __updater_check()
    {
      string functionResult = "";
      string var__updater_s = "";
      string var__updater_answer = "";
      int local__updater_check = 0;
      try
      {
        bool skipAnnouncements = false;
        // Stage 1 (the announcement fetch failed) skips the announcement and goes on to the
        // version check; stage 2 (the version file step failed) returns "false".
        if (err__updater_check > 0)
        {
          var__updater_answer = localVars[1];
          var__updater_s = localVars[0];
          if (err__updater_check == 1)
          {
            err__updater_check = 0;
            skipAnnouncements = true;
          }
          else if (err__updater_check == 2)
          {
            err__updater_check = 0;
            return "false";
          }
        }
        if (!skipAnnouncements)
        {
          // All four identity values must be set; any empty one ends the program after a notice.
          if (LCompareEqual(var__updater_upd, "") || LCompareEqual(var__updater_myappname, "") || LCompareEqual(var__updater_myappexe, "") || LCompareEqual(var__updater_pversion, ""))
          {
            MessageBox.Show("Please fill out variables upd, MyAppExe, MyAppName, and pversion.", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (mainForm != null)
            {
              mainForm.Close();
            }
            else
            {
              CloseProgram();
            }
            return "";
          }
          // The announcement is fetched only when the check was not started from the menu.
          if (var__updater_onlycheck.ToLower(cul) != "true")
          {
            local__updater_check = 1;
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
            __emailer_request = new HTTP.WebRequest("http://server.example/cgi-bin/anymessages.exw");
            htControls["__emailer_request"] = __emailer_request;
            CEnhancedObject.htShemotAzamim[__emailer_request] = "__emailer_request";
            __emailer_response.Value = __emailer_request.GetResponse();
            var__updater_s = __emailer_response.GetString();
            __emailer_response.Close();
            // The server answers "none" when there is nothing to announce; any other text is shown
            // as is.
            if (!LCompareEqual(var__updater_s, "none"))
            {
              MessageBox.Show(var__updater_s, "THIS IS A PUBLIC RENRADEX ANNOUNCEMENT.", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            }
          }
        }
        // From here a failure returns "false" through stage 2.
        local__updater_check = 2;
        if (htControls["__updater_files"] != null)
        {
          CEnhancedObject.htShemotAzamim.Remove(htControls["__updater_files"]);
        }
        __updater_files = new FTP.FTP();
        htControls["__updater_files"] = __updater_files;
        CEnhancedObject.htShemotAzamim[__updater_files] = "__updater_files";
        __updater_files.Open("server.example", "UPDATE_USER", "UPDATE_PASSWORD");
        // The version file is downloaded into the program folder, read as ASCII, and the local
        // copy is deleted.
        __updater_files.GetFile(var__updater_upd, System.IO.Path.Combine(b4pdir, var__updater_upd));
        __updater_files.Close();
        htStreams.Add("_updater_c", new CStreamReader(System.IO.Path.Combine(b4pdir, var__updater_upd), System.Text.Encoding.ASCII));
        var__updater_s = ((System.IO.StreamReader)htStreams["_updater_c"]).ReadToEnd();
        if (htStreams.Contains("_updater_c"))
        {
          ((IStream)htStreams["_updater_c"]).Close();
          htStreams.Remove("_updater_c");
          GC.Collect();
        }
        System.IO.File.Delete(System.IO.Path.Combine(b4pdir, var__updater_upd));
        // Any line-end style splits the lines, so "1.1\r\nv2.zip\nv2.zip" gives three entries.
        var__updater_temp = var__updater_s.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
        // Any difference from the running version counts as an update, not only a higher one:
        // "0.9" against "1.0" is offered too. CompareEqual also treats "" and "0" as the same.
        if (!CompareEqual(var__updater_pversion, ((string[])var__updater_temp)[0]))
        {
          // Yes shows the change notes, whose closing leads to the download prompt; No goes
          // straight to that prompt. "true" is returned in both cases.
          var__updater_answer = ((int)MessageBox.Show(var__updater_myappname + " version " + ((string[])var__updater_temp)[0] + " is now available! Would you like to read the changes and enhancements?", "Updater", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)).ToString(cul);
          if (LCompareEqual(var__updater_answer, ((int)System.Windows.Forms.DialogResult.Yes).ToString(cul)))
          {
            __updater_showfeatures();
          }
          else
          {
            __updater_getdown();
          }
          return "true";
        }
        functionResult = "false";
      }
      catch (System.Exception ex)
      {
        // Keeps both var__updater_s and var__updater_answer in localVars for the re-entry.
        if ((local__updater_check > 0))
        {
          this.lastError = ex;
          err__updater_check = local__updater_check;
          localVars = new string[2]; localVars[0] = var__updater_s; localVars[1] = var__updater_answer;
          functionResult = __updater_check();
        }
        else
        {
          ShowError(ex, "__updater_check");
          functionResult = "";
        }
      }
      return functionResult;
    }
    /// <summary>
    /// Marks every key typed on the notes box handled.
    /// </summary>
    private string __updater_updates_keypress(string var__updater_key)
    {
      try
      {
        this.__updater_updates.handled = true;
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_updates_keypress");
      }
      return "";
    }
    /// <summary>
    /// However the notes form is closed, the download prompt follows.
    /// </summary>
    private string __updater_features_close()
    {
      try
      {
        __updater_getdown();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_features_close");
      }
      return "";
    }
    /// <summary>
    /// Shows the fourth line of the version file, the change notes. A version file with fewer lines
    /// ends in ShowError.
    /// </summary>
    private string __updater_showfeatures()
    {
      try
      {
        __updater_updates.Text = ((string[])var__updater_temp)[3];
        __updater_features.show();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_showfeatures");
      }
      return "";
    }
    private string __updater_closefeatures_click()
    {
      try
      {
        __updater_features.close();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_closefeatures_click");
      }
      return "";
    }
    /// <summary>
    /// Puts focus on the notes box whenever the form regains it.
    /// </summary>
    private string __updater_featurese_gotfocus()
    {
      try
      {
        __updater_updates.Focus();
      }
      catch (System.Exception ex)
      {
        ShowError(ex, "__updater_featurese_gotfocus");
      }
      return "";
    }
    /// <summary>
    /// Fetches the announcement as __updater_check does and returns "true" only when one was shown.
    /// Any failure after the start re-enters at stage 1 and returns "false".
    /// </summary>
    private string __updater_anyannouncements()
    {
      string functionResult = "";
      string var__updater_s = "";
      int local__updater_anyannouncements = 0;
      try
      {
        if (err__updater_anyannouncements > 0)
        {
          var__updater_s = localVars[0];
          if (err__updater_anyannouncements == 1)
          {
            err__updater_anyannouncements = 0;
            return "false";
          }
        }
        local__updater_anyannouncements = 1;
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
        __emailer_request = new HTTP.WebRequest("http://server.example/cgi-bin/anymessages.exw");
        htControls["__emailer_request"] = __emailer_request;
        CEnhancedObject.htShemotAzamim[__emailer_request] = "__emailer_request";
        __emailer_response.Value = __emailer_request.GetResponse();
        var__updater_s = __emailer_response.GetString();
        __emailer_response.Close();
        if (!LCompareEqual(var__updater_s, "none"))
        {
          MessageBox.Show(var__updater_s, "THIS IS A PUBLIC RENRADEX ANNOUNCEMENT.", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
          return "true";
        }
        functionResult = "false";
      }
      catch (System.Exception ex)
      {
        if ((local__updater_anyannouncements > 0))
        {
          this.lastError = ex;
          err__updater_anyannouncements = local__updater_anyannouncements;
          localVars = new string[1]; localVars[0] = var__updater_s;
          functionResult = __updater_anyannouncements();
        }
        else
        {
          ShowError(ex, "__updater_anyannouncements");
          functionResult = "";
        }
      }
      return functionResult;
    }
  }
}
