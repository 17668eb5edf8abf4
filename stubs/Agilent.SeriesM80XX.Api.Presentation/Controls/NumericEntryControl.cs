// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Controls.NumericEntryControl (not
// served): the host's number entry box; here a plain text box.
using System.Windows.Controls;

namespace Agilent.SeriesM80XX.Api.Presentation.Controls
{
    public class NumericEntryControl : TextBox
    {
    }
}
