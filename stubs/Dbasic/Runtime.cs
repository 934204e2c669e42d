// Replacement for the Basic4ppc runtime's helpers (namespace Dbasic) that the generated code calls:
// written from how src/ uses them. Other.Sound stands in for the device's speaker: it prints
// "Sound <file name>" to standard output.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Dbasic
{
  public class Other
  {
    public Other(b4p main)
    {
    }

    public string SubString(string text, int start, int count)
    {
      return text.Substring(start, count);
    }

    // "go" in module "io" is "_io_go"; "main.again" keeps its own module: "_main_again".
    public static string FixRuntimeControlName(string name, string module)
    {
      int dot = name.IndexOf('.');
      if (dot >= 0)
      {
        return "_" + name.Substring(0, dot) + "_" + name.Substring(dot + 1);
      }
      return "_" + module + "_" + name;
    }

    public void Sound(string file)
    {
      Console.WriteLine("Sound " + Path.GetFileName(file));
    }
  }

  public class CHtControls : Hashtable
  {
  }

  public class CCompareNumbers
  {
  }

  public interface IText
  {
    string Text { get; set; }
  }

  public interface IStream
  {
    void Close();
  }

  public class CStreamWriter : StreamWriter, IStream
  {
    public CStreamWriter(string path, bool append, Encoding encoding) : base(path, append, encoding)
    {
    }
  }

  public class CStreamReader : StreamReader, IStream
  {
    public CStreamReader(string path, Encoding encoding) : base(path, encoding)
    {
    }
  }
}
