// Replacement for the Basic4ppc library ControlEvents: raises GotFocus, with the ControlEvents
// object as sender, when its control gets the focus. Written from how src/ calls it.
using System;
using System.Windows.Forms;

namespace ControlEvents
{
  public class ControlEvents
  {
    public event EventHandler GotFocus;

    public ControlEvents(Control control)
    {
      control.GotFocus += delegate(object sender, EventArgs e)
      {
        if (GotFocus != null)
        {
          GotFocus(this, e);
        }
      };
    }
  }
}
