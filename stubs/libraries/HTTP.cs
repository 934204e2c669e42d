// Replacement for the Basic4ppc library HTTP: real HTTP requests through System.Net.
// Written from how src/ calls it.
using System.IO;

namespace HTTP
{
  public class WebRequest
  {
    private readonly string url;

    public WebRequest(string url)
    {
      this.url = url;
    }

    public System.Net.WebResponse GetResponse()
    {
      return System.Net.WebRequest.Create(url).GetResponse();
    }
  }

  public class WebResponse
  {
    // the response that WebRequest.GetResponse gave
    public System.Net.WebResponse Value;

    public string GetString()
    {
      using (StreamReader reader = new StreamReader(Value.GetResponseStream()))
      {
        return reader.ReadToEnd();
      }
    }

    public void Close()
    {
      Value.Close();
    }
  }
}
