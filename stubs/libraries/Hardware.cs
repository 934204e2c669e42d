// Stand-in for the Basic4ppc library Hardware: the device's scheduler that starts a program at a
// time is not rebuilt; RunAppAtTime prints "RunAppAtTime <path> <time>" to standard output.
using System;

namespace Hardware
{
  public class Hardware
  {
    public static void RunAppAtTime(string path, long ticks)
    {
      Console.WriteLine("RunAppAtTime " + path + " " + new DateTime(ticks).ToString("yyyy-MM-dd HH:mm:ss"));
    }
  }
}
