/*
 * Holds one sink and source pair and writes it as a control element under a given parent node of
 * an XML document, with both enum names as attribute values.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System.Xml;

    public class M8000SequenceControl
    {
        public enum SequenceControlSourceE
        {
            Break,
            CtrlInA,
            CtrlInB,
            Error,
            LinkTrainingTrigger,
            SysInA,
            SysInB,
        }

        public enum SequenceControlTargetE
        {
            CtrlOutA,
        }

        private readonly SequenceControlTargetE m_Sink;
        private readonly SequenceControlSourceE m_Source;

        public M8000SequenceControl(SequenceControlTargetE sink, SequenceControlSourceE source)
        {
            this.m_Sink = sink;
            this.m_Source = source;
        }

        public void ToXml(XmlDocument doc, XmlNode parentNode)
        {
            // The element takes the namespace URI of the root element, so doc must already have a
            // document element; the enum names go in as written, for example CtrlOutA and SysInB.
            var element = doc.CreateElement("control", doc.DocumentElement.NamespaceURI);
            element.SetAttribute("sink", this.m_Sink.ToString());
            element.SetAttribute("source", this.m_Source.ToString());
            parentNode.AppendChild(element);
        }
    }
}
