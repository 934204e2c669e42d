using System.Windows.Forms;
using Xunit;

namespace WackAMole.Tests
{
  public class GameTests
  {
    /// <summary>
    /// The sounds for one miss, logged after a wrong key or after a mole is left unhit.
    /// </summary>
    private static readonly string[] Miss = { "Sound in.wav", "Sound laugh.wav", "Sound slow.wav", "Sound out.wav" };
    private static readonly string[] Hit = { "Sound bonk.wav", "Sound in.wav", "Sound ow.wav" };
    private static readonly string[] Won =
    {
      "Sound out.wav", "Sound bonk.wav", "Sound in.wav", "Sound out.wav", "Sound bonk.wav", "Sound in.wav",
      "Sound out.wav", "Sound bonk.wav", "Sound in.wav", "Sound win.wav"
    };
    private static readonly string[] Lost =
    {
      "Sound in.wav", "Sound laugh.wav", "Sound slow.wav", "Sound laugh.wav", "Sound laugh.wav", "Sound laugh.wav", "Sound lost.wav"
    };

    /// <summary>
    /// Always returns a different letter: 'a' gives 'b', any other letter gives 'a'.
    /// </summary>
    private static char Other(char letter)
    {
      return letter == 'a' ? 'b' : 'a';
    }

    // Sets the hits so far and hits the next mole.
    private static void HitAfter(Player player, int hits)
    {
      // Both the field write and the key press go through BeginInvoke on the window thread, so
      // they run in this order.
      player["var__main_speed"] = hits.ToString();
      player.Press(player.Letter());
      player.Expect(Hit);
    }

    // Starts the program and answers n to the directions: a game round begins.
    private static Player NewGame()
    {
      Player player = new Player();
      player.Expect(Player.Intro);
      player.Press('n');
      player.Expect("Sound out.wav");
      return player;
    }

    [Fact]
    public void DirectionsAskAgainOnOtherKeysAndAnyKeyAfterThemStartsTheGame()
    {
      using (Player player = new Player())
      {
        player.Expect(Player.Intro);
        player.Press('x');
        player.Expect("Sound welcome.wav");
        player.Press('y');
        player.Expect("Sound instructions.wav");
        player.Press('q');
        player.Expect("Sound out.wav");
        // The game has started once a letter's sound follows.
        player.Letter();
      }
    }

    [Fact]
    public void HitsAndMissesPlayOutUntilTheThirdMissEndsTheGame()
    {
      using (Player player = NewGame())
      {
        // The starting interval is 1500 ms.
        Assert.Equal(1500, player.Control<Timer>("__main_wack").Interval);
        player.Press(player.Letter());
        player.Expect(Hit);
        player.Expect("Sound out.wav");
        player.Press(Other(player.Letter()));
        player.Expect(Miss);
        // No key is pressed for this mole, so it counts as a second miss. The third miss ends the
        // game with Lost.
        player.Letter();
        player.Expect(Miss);
        player.Letter();
        player.Expect(Lost);
      }
    }

    [Fact]
    public void EveryTwentyHitsSpeedUpAndAHundredWin()
    {
      using (Player player = NewGame())
      {
        string[] speeds = { "two", "three", "four", "five" };
        int[] intervals = { 1300, 1000, 800, 600 };
        for (int i = 0; i < 4; i++)
        {
          // Each pass sets the count one below a multiple of twenty. For i = 0 it sets 19, so the
          // hit makes 20, says "two" and the interval becomes 1300. For i = 3 it sets 79, so the
          // hit makes 80, says "five" and the interval becomes 600.
          HitAfter(player, 19 + 20 * i);
          player.Expect("Sound " + speeds[i] + ".wav", "Sound out.wav");
          Assert.Equal(intervals[i], player.Control<Timer>("__main_wack").Interval);
        }
        // Setting 99 makes this hit the hundredth, which wins.
        HitAfter(player, 99);
        player.Expect(Won);
        // 'n' declines another game.
        player.Press('n');
        player.Expect("Sound clap.wav", "Sound later.wav");
        player.Idle();
      }
    }

    [Fact]
    public void PlayAgainStartsAFreshGameOrSaysLater()
    {
      using (Player player = NewGame())
      {
        // With two misses already counted, the next miss is the third.
        player["var__main_errors"] = "2";
        HitAfter(player, 19);
        player.Expect("Sound two.wav", "Sound out.wav");
        player.Letter();
        player.Expect(Lost);
        // A key other than y or n only repeats lost.wav.
        player.Press('x');
        player.Expect("Sound lost.wav");
        player.Press('y');
        player.Expect("Sound playagain.wav", "Sound out.wav");
        // A fresh game resets the hit count to "0" and the interval to 1500.
        Assert.Equal("0", player["var__main_speed"]);
        Assert.Equal(1500, player.Control<Timer>("__main_wack").Interval);
        HitAfter(player, 99);
        player.Expect(Won);
        player.Press('y');
        player.Expect("Sound playagain.wav", "Sound out.wav");
        player.Letter();
        player.Expect(Miss);
        // This is set after one new miss, so the next miss ends the game again.
        player["var__main_errors"] = "2";
        player.Letter();
        player.Expect(Lost);
        player.Press('n');
        player.Expect("Sound later.wav");
        player.Idle();
      }
    }
  }
}
