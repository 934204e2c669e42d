// Replacement for the Basic4ppc library Bitwise. Written from how src/ calls it.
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
