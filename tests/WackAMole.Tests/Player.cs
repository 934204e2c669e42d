using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WackAMole.Tests
{
  // Starts Wack-a-Mole as its Main does (the b4p constructor on a thread of its own, which then runs
  // the window) and plays it: keys into its controls, clicks on its menus, answers to its message
  // boxes. What it prints, and each message box as "Box <title>: <text>", is read as one log.
  public sealed class Player : IDisposable
  {
    /// <summary>
    /// The program's own folder; the marker file, the FTP server's working folder and
    /// TrySendingAgain.exe are all looked up here.
    /// </summary>
    public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly string[] Intro =
    {
      "Sound out.wav", "Sound laugh.wav", "Sound in.wav", "Sound out.wav", "Sound laugh.wav", "Sound in.wav",
      "Sound out.wav", "Sound laugh.wav", "Sound bonk.wav", "Sound in.wav", "Sound welcome.wav"
    };
    /// <summary>
    /// Shared by every Player, since Console output is global; each Player reads only what came
    /// after its start.
    /// </summary>
    private static readonly StringBuilder output = new StringBuilder();
    // Synchronized: its writes, and the reads below that lock it, take turns.
    private static readonly TextWriter log = TextWriter.Synchronized(new StringWriter(output));
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Made without running a constructor, so the test holds App and can reach mainForm and
    /// htControls while the b4p constructor is still running on the thread below.
    /// </summary>
    public readonly b4p App = (b4p)FormatterServices.GetUninitializedObject(typeof(b4p));
    private readonly Thread thread;
    private readonly int start;
    private int seen;
    private readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
    private readonly HashSet<Form> answered = new HashSet<Form>();

    static Player()
    {
      // Sound and RunAppAtTime write to Console, so their lines land in the same log as the
      // message boxes.
      Console.SetOut(log);
    }

    /// <summary>
    /// With firstStart the marker file is deleted before the program starts; otherwise it is
    /// created empty.
    /// </summary>
    public Player(bool firstStart = false)
    {
      string marker = Path.Combine(Folder, "\\wack");
      if (firstStart)
      {
        File.Delete(marker);
      }
      else
      {
        File.WriteAllText(marker, "");
      }
      // Taken under the lock, so no half-written line from an earlier Player is counted as this
      // one's.
      lock (log)
      {
        start = output.Length;
      }
      thread = new Thread(() =>
      {
        // Created on the program's thread before the constructor runs, so its ticks come from the
        // window loop the constructor runs, and message boxes are answered every 100 ms while that
        // loop lasts.
        System.Windows.Forms.Timer boxes = new System.Windows.Forms.Timer { Interval = 100 };
        boxes.Tick += delegate { AnswerBoxes(); };
        boxes.Start();
        // Invoke with a target runs the constructor on App itself instead of making a second b4p.
        typeof(b4p).GetConstructor(new[] { typeof(string[]) }).Invoke(App, new object[] { new string[0] });
        boxes.Dispose();
      });
      // A background thread does not keep the test process alive if the program hangs; Windows
      // Forms needs STA.
      thread.IsBackground = true;
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    // Buttons to press, in order, on the next boxes that have no OK button; an OK box is answered OK.
    public void Answer(params string[] buttons)
    {
      foreach (string button in buttons)
      {
        answers.Enqueue(button);
      }
    }

    private void AnswerBoxes()
    {
      // ToList first, because clicking a button closes a box and would change OpenForms while it
      // is walked.
      foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
      {
        // Private members of the message box form, read by reflection; if a name is not found,
        // GetField gives null and the call on it throws.
        Button[] buttons = (Button[])box.GetType().GetField("buttons", Hidden).GetValue(box);
        // The timer fires again while a box is still on screen, so a box already answered is
        // neither logged nor clicked twice.
        if (answered.Contains(box) || !box.Visible || buttons == null)
        {
          continue;
        }
        Button ok = buttons.FirstOrDefault(b => b != null && b.Text.Replace("&", "") == "OK");
        // An OK box never uses up a queued answer. Otherwise the queued answer is only peeked, and
        // is dequeued just once a button with that text is found, so it waits for a box that has
        // it.
        string pick = ok != null ? "OK" : answers.TryPeek(out pick) ? pick : null;
        Button button = buttons.FirstOrDefault(b => b != null && b.Text.Replace("&", "") == pick);
        if (button == null)
        {
          continue;
        }
        if (ok == null)
        {
          answers.TryDequeue(out pick);
        }
        answered.Add(box);
        // Logged before the click, so the box comes ahead of anything the program prints in answer
        // to it.
        log.WriteLine("Box " + box.Text + ": " + box.GetType().GetField("msgbox_text", Hidden).GetValue(box));
        button.PerformClick();
      }
    }

    public string[] Printed
    {
      get
      {
        lock (log)
        {
          // Only this Player's part of the log; blank lines are dropped.
          return output.ToString(start, output.Length - start).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
      }
    }

    /// <summary>
    /// Polls every 50 ms and fails the test once the time is up.
    /// </summary>
    public static void WaitUntil(Func<bool> condition, int seconds = 60)
    {
      Stopwatch watch = Stopwatch.StartNew();
      while (!condition())
      {
        Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
        Thread.Sleep(50);
      }
    }

    // The next lines of the log are these; a line ending in * matches by its start.
    public string[] Expect(params string[] lines)
    {
      // Each call takes the lines right after the ones already checked. A line such as
      // "RunAppAtTime <path> *" takes whatever time follows.
      WaitUntil(() => Printed.Length >= seen + lines.Length);
      string[] next = Printed.Skip(seen).Take(lines.Length).ToArray();
      string[] wanted = lines.Select((line, i) => line.EndsWith("*") && next[i].StartsWith(line.TrimEnd('*')) ? next[i] : line).ToArray();
      Assert.Equal(wanted, next);
      seen += lines.Length;
      return next;
    }

    // The next line is a letter's sound, 97.wav to 122.wav: the letter.
    public char Letter()
    {
      string line = Expect("Sound *")[0];
      // "Sound " is 6 characters and ".wav" is 4: "Sound 104.wav" gives "104", that is 'h'.
      int code = int.Parse(line.Substring(6, line.Length - 10));
      Assert.InRange(code, 97, 122);
      return (char)code;
    }

    // Runs on the program's window thread, after what it is doing now.
    public void Ui(Action action)
    {
      // BeginInvoke throws until the form's handle exists, so this waits for it.
      WaitUntil(() => App.mainForm != null && App.mainForm.IsHandleCreated);
      App.mainForm.BeginInvoke(action);
    }

    // Waits until the program has done all it was asked and waits for the user; nothing more came.
    public void Idle()
    {
      // Messages are run in order, so done becomes 1 only after everything posted before it. The
      // 300 ms let late lines arrive, and the assert fails on any line no Expect took.
      int done = 0;
      Ui(() => done = 1);
      WaitUntil(() => done == 1);
      Thread.Sleep(300);
      Assert.Equal(seen, Printed.Length);
    }

    public T Control<T>(string name)
    {
      return (T)App.htControls[name];
    }

    public object this[string field]
    {
      get { return typeof(b4p).GetField(field, Hidden).GetValue(App); }
      // Set on the window thread, so the value does not change under a handler that is running;
      // the get reads straight from the test thread.
      set { Ui(() => typeof(b4p).GetField(field, Hidden).SetValue(App, value)); }
    }

    public void Type(Control box, string keys)
    {
      // Raises the protected OnKeyPress once per character, in order, all within one posted
      // action, so no real keyboard is needed.
      MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", Hidden);
      Ui(() =>
      {
        foreach (char key in keys)
        {
          onKeyPress.Invoke(box, new object[] { new KeyPressEventArgs(key) });
        }
      });
    }

    // A key into io's text box, the one that is enabled.
    public void Press(char key)
    {
      TextBox first = Control<TextBox>("__io_first");
      Type(first.Enabled ? first : Control<TextBox>("__io_second"), key.ToString());
    }

    public void Click(Form form, params string[] path)
    {
      // Single throws unless exactly one item on each level has that text.
      WaitUntil(() => form.Menu != null);
      Ui(() =>
      {
        Menu.MenuItemCollection items = form.Menu.MenuItems;
        MenuItem item = null;
        foreach (string text in path)
        {
          item = items.Cast<MenuItem>().Single(i => i.Text == text);
          items = item.MenuItems;
        }
        item.PerformClick();
      });
    }

    public void Click(params string[] path)
    {
      WaitUntil(() => App.mainForm != null);
      Click(App.mainForm, path);
    }

    public bool Ended(int seconds = 20)
    {
      // False when the thread is still running after that many seconds.
      return thread.Join(seconds * 1000);
    }

    public void Dispose()
    {
      try
      {
        App.mainForm.BeginInvoke((Action)(() =>
        {
          // quitFlag is set first, so closing the main form is not turned into a hide and its
          // close sub is not called.
          App.quitFlag = true;
          App.mainForm.Close();
        }));
      }
      catch (Exception)
      {
        // the program has ended already
      }
      // At most 20 s; the thread is a background one, so a program that does not end does not keep
      // the tests from finishing.
      thread.Join(20000);
    }
  }

  // The stand-in for RenraDex's server (stubs/server.py) on a folder of its own, with an update
  // file of the program's own version.
  public sealed class Server : IDisposable
  {
    /// <summary>
    /// A new random folder each time, so servers of different tests never share files.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly Process process;

    public Server()
    {
      Directory.CreateDirectory(Folder);
      Write("wackupdate.txt", "1.0\nwack.zip\nwack.zip\nNothing new.");
      process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "server.py \"" + Folder + "\"")
      {
        UseShellExecute = false,
        WorkingDirectory = Player.Folder
      });
      // Ports 21 and 80 are FTP and HTTP; the program is only started once both accept a
      // connection, each within 20 s.
      foreach (int port in new[] { 21, 80 })
      {
        Player.WaitUntil(() =>
        {
          try
          {
            new TcpClient("127.0.0.1", port).Close();
            return true;
          }
          catch (SocketException)
          {
            return false;
          }
        }, 20);
      }
    }

    public string PathOf(string name)
    {
      return Path.Combine(Folder, name);
    }

    public void Write(string name, string text)
    {
      File.WriteAllText(PathOf(name), text);
    }

    public string Read(string name)
    {
      // A missing file reads as "", so Assert.Matches fails with its message instead of an
      // exception.
      return File.Exists(PathOf(name)) ? File.ReadAllText(PathOf(name)) : "";
    }

    public void Dispose()
    {
      // The server is ended and waited for before its folder is deleted.
      process.Kill();
      process.WaitForExit();
      Directory.Delete(Folder, true);
    }
  }
}
