/*
 * Starts the program through Player and checks what it shows first. With firstStart the marker
 * file in the program's folder is deleted before the start, so a reminder box comes ahead of the
 * intro sounds. Without firstStart the marker is written, and the intro must be the first lines.
 * The second test closes the program from its menu and waits for the program's thread to end.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WackAMole.Tests
{
  public class StartTests
  {
    [Fact]
    public void StartShowsTheWindowMenusAndIntroWithTheReminderOnTheFirstStartOnly()
    {
      using (Player player = new Player(firstStart: true))
      {
        player.Expect("Box Reminder: Remember, the easiest way to keep all RenraDex titles up-to-date is to connect your unit to the Internet before running the program. There is also a \"Check for Updates\" option in the Program Options menu.");
        player.Expect(Player.Intro);
        player.Idle();
        Form window = player.App.mainForm;
        Assert.Equal("Wack-a-Mole", window.Text);
        Assert.Equal("wack-a-mole", player.Control<TextBox>("__io_first").Text);
        // The main window's menu bar holds exactly these two items, and Options holds the three
        // submenu items checked next.
        Assert.Equal(new[] { "Close", "Options" }, window.Menu.MenuItems.Cast<MenuItem>().Select(i => i.Text));
        Assert.Equal(new[] { "Send Message to RenraDex", "Check for Updates", "Check for Announcements" },
          window.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(i => i.Text));
      }
      // Each Player reads the log only from where it started. The intro being the first lines here
      // shows that no reminder came before it.
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        player.Idle();
      }
    }

    [Fact]
    public void CloseMenuPlaysCloseAndEndsTheProgram()
    {
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        // With no form given, Click uses the main window's menu.
        player.Click("Close");
        player.Expect("Sound close.wav");
        // Ended returns true only if the program's thread, which runs the window, finishes within
        // 20 seconds.
        Assert.True(player.Ended());
      }
    }
  }
}
