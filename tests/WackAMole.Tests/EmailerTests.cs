/*
 * Drives the message form through a Player: it opens the form from the main window's Options menu,
 * types into the form's upper text box and presses Send on the form's own menu. The program's
 * checks then show up in the log as message boxes, which Expect reads in order. With a Server
 * running, sent messages are added to a text file named after the sender in the server's folder,
 * and Server.Read returns that file. The second test starts no Server, so the send fails and the
 * program schedules a retry through RunAppAtTime, which prints a line instead of scheduling.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WackAMole.Tests
{
  public class EmailerTests
  {
    /// <summary>
    /// The log line for the OK box shown after a send. Player answers OK boxes by itself and logs
    /// each one as "Box &lt;title&gt;: &lt;text&gt;".
    /// </summary>
    private const string Sent = "Box Emailer: Your message has been submitted. Thanks!";

    /// <summary>
    /// The menu click and the typing both run later on the window thread, so the form may not be
    /// visible yet. The wait lets the keys reach the form's box. Each key is handed to the box's
    /// KeyPress handling one at a time.
    /// </summary>
    private static void Write(Player player, string message)
    {
      player.Click("Options", "Send Message to RenraDex");
      Player.WaitUntil(() => player.Control<Form>("__emailer_form1").Visible);
      player.Type(player.Control<TextBox>("__emailer_textbox1"), message);
    }

    private static void Send(Player player)
    {
      player.Click(player.Control<Form>("__emailer_form1"), "Send");
    }

    /// <summary>
    /// The program asks for a name by putting this prompt into the upper box. Typing only after the
    /// prompt appears keeps the name from landing in the message text.
    /// </summary>
    private static void GiveName(Player player, string name)
    {
      TextBox upper = player.Control<TextBox>("__emailer_textbox1");
      Player.WaitUntil(() => upper.Text == "Please enter your first and last name, then activate the SEND option again.");
      player.Type(upper, name);
      Send(player);
    }

    [Fact]
    public void EveryMessageIsCheckedAndSentUnderTheSendersNameAndCancelSendsNothing()
    {
      // Deletes any m.txt left in the program's folder by an earlier run, so the test starts
      // without it.
      File.Delete(Path.Combine(Player.Folder, "m.txt"));
      using (Server server = new Server())
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        // Idle waits until everything queued on the window thread has run, then asserts that no
        // further log line appeared.
        player.Idle();
        Form form = player.Control<Form>("__emailer_form1");
        TextBox lower = player.Control<TextBox>("__emailer_textbox2");
        Write(player, "Hi moles");
        Send(player);
        // "Hi moles" has 8 characters, fewer than ten. After ", wack!" is added it has 15 and
        // passes.
        player.Expect("Box Invalid Input: The message has to be at least ten characters or more! Either type in an appropriate message, or activate the CANCEL option to abort and return to the program.");
        player.Type(player.Control<TextBox>("__emailer_textbox1"), ", wack!");
        Send(player);
        // "FirstLast" has no space, so the name is rejected.
        GiveName(player, "FirstLast");
        player.Expect("Box Invalid Input: Please enter your first and last name separated by a space then activate the SEND option again.");
        player.Ui(() => lower.Text = "");
        player.Type(player.Control<TextBox>("__emailer_textbox1"), "First Last");
        Send(player);
        player.Expect(Sent);
        Player.WaitUntil(() => !form.Visible);
        // The file holds one entry: a "Message written on ..." line, then the text.
        Assert.Matches(@"^Message written on .+\.\s+Hi moles, wack!\s+$", server.Read("First Last.txt"));

        Write(player, "A second message");
        Send(player);
        player.Expect(Sent);
        Player.WaitUntil(() => !form.Visible);
        string both = @"^Message written on .+\.\s+Hi moles, wack!\s+Message written on .+\.\s+A second message\s+$";
        // The second message goes into the same file without asking for a name again, after the
        // first entry.
        Assert.Matches(both, server.Read("First Last.txt"));

        Write(player, "A message never sent");
        // Cancel hides the form. Idle then proves no box was logged, and the file still holds only
        // the two entries.
        player.Click(form, "Cancel");
        Player.WaitUntil(() => !form.Visible);
        player.Idle();
        Assert.Matches(both, server.Read("First Last.txt"));
      }
    }

    [Fact]
    public void WithTheServerDownSendingIsLeftToTrySendingAgainAndTheFormStaysOpen()
    {
      // No Server runs here, so nothing answers the send.
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        Write(player, "Hello from the moles");
        Send(player);
        GiveName(player, "First Last");
        // The trailing * lets the line match by its start, since the scheduled time printed after
        // the path differs on each run.
        player.Expect("RunAppAtTime " + Path.Combine(Player.Folder, "TrySendingAgain.exe") + " *",
          "Box Emailer: We are sorry, but we are unable to send your message at this time. Your machine will keep trying. You can still use your machine normally.");
        player.Idle();
        Assert.True(player.Control<Form>("__emailer_form1").Visible);
      }
    }
  }
}
