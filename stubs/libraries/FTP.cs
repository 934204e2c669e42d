// Replacement for the Basic4ppc library FTP: real FTP through System.Net's FtpWebRequest, to the
// host and with the credentials given to Open. Written from how src/ calls it.
using System.IO;
using System.Net;

namespace FTP
{
  public class FTP
  {
    private string host;
    private NetworkCredential credentials;

    public void Open(string host, string user, string password)
    {
      this.host = host;
      credentials = new NetworkCredential(user, password);
    }

    private FtpWebRequest Request(string remote, string method)
    {
      FtpWebRequest request = (FtpWebRequest)System.Net.WebRequest.Create("ftp://" + host + "/" + remote);
      request.Method = method;
      request.Credentials = credentials;
      return request;
    }

    public void GetFile(string remote, string local)
    {
      using (WebResponse response = Request(remote, WebRequestMethods.Ftp.DownloadFile).GetResponse())
      using (FileStream file = File.Create(local))
      {
        response.GetResponseStream().CopyTo(file);
      }
    }

    public void PutFile(string local, string remote)
    {
      FtpWebRequest request = Request(remote, WebRequestMethods.Ftp.UploadFile);
      using (Stream upload = request.GetRequestStream())
      using (FileStream file = File.OpenRead(local))
      {
        file.CopyTo(upload);
      }
      request.GetResponse().Close();
    }

    public void Close()
    {
    }
  }
}
