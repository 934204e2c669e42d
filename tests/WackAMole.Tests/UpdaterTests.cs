/*
 * Checks updates and announcements against a Server whose wackupdate.txt holds four lines: the
 * version, the remote zip name, the local path to download to, and the change notes. Each test
 * queues the answers for Yes/No boxes with Player.Answer before the boxes appear, and OK boxes are
 * answered automatically. Accepting an update downloads the zip, unpacks it beside the local path,
 * schedules a restart through RunAppAtTime and closes the program. A corrupted download is
 * reported into the server's errorlog.txt, and with no server the report goes to error.dat and a
 * retry is scheduled. The last test shows announcement.txt at start and again from the menu.
 */
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Dbasic;
using Xunit;

namespace WackAMole.Tests
{
  public class UpdaterTests
  {
    private const string Updater = "Box Updater: Wack-a-Mole version 1.1 is now available! Would you like to read the changes and enhancements?";
    private const string Downloader = "Box Downloader: Want to download and install this update?";
    private const string Announcement = "Box THIS IS A PUBLIC RENRADEX ANNOUNCEMENT.: Moles are faster this spring.";

    // Line 3 of the update file: its folder ends at the last backslash.
    private static string LocalZip(string folder)
    {
      // The backslash is added literally. For a temp folder /tmp and folder "app" this gives
      // /tmp/<random>/app\wack.zip, and the nine characters "\wack.zip" are what callers cut off
      // to get the folder.
      return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), folder) + "\\wack.zip";
    }

    [Fact]
    public void CheckForUpdatesSaysNoneOrOffersTheNewVersionThenDownloadsUnpacksAndRestarts()
    {
      using (Server server = new Server())
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        player.Idle();
        player.Click("Options", "Check for Updates");
        // The Server's default update file names version 1.0, the same version the program
        // reports, so no update is offered.
        player.Expect("Box Update Request: There are no updates available for this program.");

        string local = LocalZip("app");
        // Strips "\wack.zip", so the result is /tmp/<random>/app. Only its parent is created, and
        // the unpacked sounds folder appears under it.
        string folder = local.Substring(0, local.Length - 9);
        Directory.CreateDirectory(Path.GetDirectoryName(folder));
        using (ZipArchive zip = ZipFile.Open(server.PathOf("wack.zip"), ZipArchiveMode.Create))
        using (StreamWriter entry = new StreamWriter(zip.CreateEntry("sounds/new.txt").Open()))
        {
          entry.Write("new moles");
        }
        // Lines are written with \r\n here and with \n in the next test.
        server.Write("wackupdate.txt", "1.1\r\nwack.zip\r\n" + local + "\r\nFaster moles.");
        // The first No declines reading the changes and the second declines the download, so no
        // file is fetched.
        player.Answer("No", "No");
        player.Click("Options", "Check for Updates");
        player.Expect(Updater, Downloader);
        player.Idle();
        Assert.False(File.Exists(local));

        // Yes to reading the changes opens the features form, whose text box shows line four of
        // the update file.
        player.Answer("Yes");
        player.Click("Options", "Check for Updates");
        player.Expect(Updater);
        Form addendum = player.Control<Form>("__updater_features");
        Player.WaitUntil(() => addendum.Visible);
        Assert.Equal("Faster moles.", player.Control<TextBox>("__updater_updates").Text);
        // This Yes answers the Downloader box that follows closing the addendum. The success box
        // after it is an OK box.
        player.Answer("Yes");
        player.Click(addendum, "Close Addendum");
        player.Expect(Downloader,
          "Box Update!: The update was installed successfully. To finish the update, the program must be restarted.",
          "RunAppAtTime " + Path.Combine(Player.Folder, "WackAMole.exe") + " *",
          "Sound close.wav");
        Assert.True(player.Ended());
        // The zip entry sounds/new.txt was unpacked into the folder taken from line three.
        Assert.Equal("new moles", File.ReadAllText(Path.Combine(folder, "sounds", "new.txt")));
      }
    }

    [Fact]
    public void ACorruptedDownloadIsDeletedAndReportedOrTheReportIsKeptWhileTheServerIsDown()
    {
      string local = LocalZip("app");
      Directory.CreateDirectory(Path.GetDirectoryName(local));
      using (Server server = new Server())
      {
        server.Write("wack.zip", "not a zip file");
        server.Write("wackupdate.txt", "1.1\nwack.zip\n" + local + "\nFaster moles.");
        using (Player player = new Player())
        {
          // Queued right after starting: the update check runs at startup while the Server is up.
          // No declines the changes and Yes accepts the download.
          player.Answer("No", "Yes");
          player.Expect(Player.Intro);
          player.Expect(Updater, Downloader,
            "Box Update Unsuccessful: The file that was downloaded is corrupted and has been reported to RenraDex. The program will continue after you push OK.");
          Assert.False(File.Exists(local));
          // The report holds the program name, its version and the message, on one line.
          Assert.Equal("Wack-a-Mole 1.0 wack.zip is reported as corrupted.\n", server.Read("errorlog.txt"));
        }
      }
      // The second part runs without a Server, so the report cannot be sent and is stored locally.
      // error.dat is deleted first so only this report is read.
      string errors = Path.Combine(Player.Folder, "error.dat");
      File.Delete(errors);
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        // Calls the program's report sub directly on the window thread, found in htSubs and
        // invoked as a b4p.del1 with the message.
        player.Ui(() => ((b4p.del1)player.App.htSubs["__emailer_softwaremessage"])("wack.zip is reported as corrupted."));
        player.Expect("RunAppAtTime " + Path.Combine(Player.Folder, "TrySendingErrorAgain.exe") + " *");
        // error.dat holds the program name, its version and the message, one per line.
        Assert.Equal(new[] { "Wack-a-Mole", "1.0", "wack.zip is reported as corrupted." }, File.ReadAllLines(errors));
      }
    }

    [Fact]
    public void AnnouncementsShowAtStartAndFromTheMenu()
    {
      using (Server server = new Server())
      {
        // The file is written before the Player starts, so the announcement appears right after
        // the intro.
        server.Write("announcement.txt", "Moles are faster this spring.");
        using (Player player = new Player())
        {
          player.Expect(Player.Intro);
          player.Expect(Announcement);
          player.Idle();
          // Without the file the menu check shows that no announcement exists, and writing the
          // file again brings the same box back.
          File.Delete(server.PathOf("announcement.txt"));
          player.Click("Options", "Check for Announcements");
          player.Expect("Box Check for Announcements: There are no new important announcements at this time.");
          server.Write("announcement.txt", "Moles are faster this spring.");
          player.Click("Options", "Check for Announcements");
          player.Expect(Announcement);
        }
      }
    }
  }
}
