// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IGroupHandler (not served):
// what a state handler can do with the properties of the instrument state. A property is found by
// location (the physical location, or location.group), functional block and name; the regex forms
// match functional block and name.
using System.Collections.Generic;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IGroupHandler
    {
        StateCoreTransactionMode ExecutionMode { get; }

        ILogger Logger { get; }

        XElement AttachToProperty(string location, string functionalBlock, string name);

        IList<XElement> AttachToMultipleProperties(string location, string functionalBlockRegex, string nameRegex);

        XElement GetProperty(string location, string functionalBlock, string name);

        IList<XElement> GetMultipleProperties(string location, string functionalBlockRegex, string nameRegex);

        dynamic GetPropertyValue(XElement property);

        dynamic GetPropertyLastValue(XElement property);

        IExecutionState SetPropertyValue(XElement property, object value);

        void MakePropertyPending(XElement property);

        bool IsPropertyChanged(XElement property);

        void SetReadOnly(XElement property, bool readOnly);

        void SetEditable(XElement property, bool editable);

        bool IsPropertyEditable(XElement property);

        string GetPropertyName(XElement property);

        string GetPropertyFunctionalBlock(XElement property);

        object GetModuleAbstractionLayerData(string location);
    }
}
