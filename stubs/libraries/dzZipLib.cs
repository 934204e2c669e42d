// Replacement for the Basic4ppc library dzZipLib: unpacks a zip file through System.IO.Compression.
// Written from how src/ calls it.
using System.IO;
using System.IO.Compression;

namespace dzZipLib
{
  public class dzZipLib
  {
    // Extracts every entry of the zip file into the folder, overwriting.
    public void UnZipFiles(string folder, string zipFile)
    {
      using (ZipArchive zip = ZipFile.OpenRead(zipFile))
      {
        foreach (ZipArchiveEntry entry in zip.Entries)
        {
          string path = Path.Combine(folder, entry.FullName);
          Directory.CreateDirectory(Path.GetDirectoryName(path));
          if (entry.Name != "")
          {
            entry.ExtractToFile(path, true);
          }
        }
      }
    }
  }
}
