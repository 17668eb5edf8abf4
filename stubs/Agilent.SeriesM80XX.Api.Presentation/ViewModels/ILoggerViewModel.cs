// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.ILoggerViewModel (not
// served): the host's log view of a model.
using System;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface ILoggerViewModel : IDisposable
    {
        void Attach(ILogger logger, IList<string> messageLog);
    }
}
