// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.IInteractionCloseAware (not
// served): a view told when its window closes.
using System;
using System.ComponentModel;

namespace Agilent.SeriesM80XX.Api.Presentation
{
    public interface IInteractionCloseAware
    {
        void OnClosing(CancelEventArgs e);

        void OnClosed(EventArgs e);
    }
}
