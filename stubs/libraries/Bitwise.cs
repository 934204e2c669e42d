// Replacement for the Basic4ppc library Bitwise. Written from how src/1/ calls it.
namespace Bitwise
{
  public class Bitwise
  {
    public string DecToHex(int number)
    {
      return number.ToString("X");
    }
  }
}
