/*
 * Converts serial-bus procedure results to an XML report whose root is TestResults with version
 * 2.0, reads such a report back into result objects, and can rewrite it in an older layout. The
 * writer builds one TestResult element per result, holding a summary, result tables, optional
 * graphs, columns, cell colours and images stored as hex text. The reader finds the same element
 * and attribute names, so a change on one side must be mirrored on the other. Both sides also
 * share the "Invalid" and "N/A" markers for number entries and the invariant-culture text of
 * timestamps and axis limits. Images read back are saved as files in the Temp directory, and a
 * static comparer orders results by start time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Its only state is the graph switch below; every other method works from its arguments, so
    /// one instance can convert several reports in turn.
    /// </summary>
    public class VFProcedureResultXmlConverter
    {
        /// <summary>
        /// Defaults to false, since it is a bool field with no initializer, so graphs are left out
        /// unless a caller sets the property.
        /// </summary>
        private bool m_AddGraphInformation;
        /// <summary>
        /// When true, each written result table gets a Graphs element; when false none is written,
        /// and reading that report gives tables with no graph.
        /// </summary>
        public bool AddGraphInformation
        {
            get
            {
                return m_AddGraphInformation;
            }
            set
            {
                m_AddGraphInformation = value;
            }
        }

        /// <summary>
        /// The single result is wrapped in a one-element array, so the output still has a
        /// TestResults root with exactly one TestResult child, the shape ConvertToVersion1ResultXml
        /// expects when it reads element 0.
        /// </summary>
        public string ConvertProcedureResultToXml(TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult result)
        {
            return ConvertProcedureResultsToXml(new TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult[] { result });
        }

        /// <summary>
        /// Returns the whole report as one string; an empty array gives a TestResults root with no
        /// children.
        /// </summary>
        public string ConvertProcedureResultsToXml(TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult[] results)
        {
            // Because the target is a StringWriter, the XML declaration takes the writer's own
            // UTF-16 encoding.
            StringWriter stringWriter = new StringWriter();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new UnicodeEncoding(false, true);
            xmlWriterSettings.Indent = true;
            XmlWriter documentWriter = XmlWriter.Create(stringWriter, xmlWriterSettings);
            documentWriter.WriteStartDocument();
            // The reader accepts only this root name with version exactly "2.0"; changing either
            // makes ConvertXmlToProcedureResult reject the report.
            documentWriter.WriteStartElement("TestResults");
            documentWriter.WriteAttributeString("version", "2.0");
            XmlWriterSettings resultWriterSettings = new XmlWriterSettings();
            // Fragments are written without an XML declaration, so copying one into the open
            // report adds only its elements.
            resultWriterSettings.OmitXmlDeclaration = true;
            // Each result is written inside its own try block to a writer of its own, and copied
            // into the report only once it is complete. A failing result is logged and left out,
            // and the loop moves on to the next one with the report's elements still balanced.
            foreach (TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult result in results)
            {
                StringWriter resultText = new StringWriter();
                XmlWriter xmlWriter = XmlWriter.Create(resultText, resultWriterSettings);
                try
                {
                    // Layout is TestResult, then Summary with ProcedureName, ProcedureID, Result,
                    // DateTime, Duration and Description, then ResultTables.
                    xmlWriter.WriteStartElement("TestResult");
                    xmlWriter.WriteStartElement("Summary");
                    xmlWriter.WriteStartElement("ProcedureName");
                    // A null entry in the results array throws here, and the catch below logs it
                    // and skips to the next result.
                    xmlWriter.WriteValue(result.ProcedureName);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("ProcedureID");
                    xmlWriter.WriteValue(result.ProcedureID);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Result");
                    // The result is written as its enum member name, and the reader turns it back
                    // with Enum.Parse, so renaming a member makes reports holding the old name
                    // fail to read.
                    xmlWriter.WriteValue(result.Value.ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("DateTime");
                    // TimeStamp is written in the invariant culture and read back in it, so a
                    // report reads the same on a machine with other culture settings. Duration's
                    // default format does not depend on the culture.
                    xmlWriter.WriteValue(result.TimeStamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Duration");
                    // A duration of 90.5 seconds is written as 00:01:30.5000000, which
                    // TimeSpan.Parse on the reader side reads back unchanged.
                    xmlWriter.WriteValue(result.Duration.ToString());
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Description");
                    // The attached procedure's description is preferred; the reader sets only
                    // Description, so a result that is read back and written again takes the first
                    // branch when it has no procedure.
                    if (result.Procedure == null)
                    {
                        xmlWriter.WriteValue(result.Description);
                    }
                    else
                    {
                        xmlWriter.WriteValue(result.Procedure.Description);
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("ResultTables");
                    // Each table becomes one ResultTable element holding Title, Subtitle, Name,
                    // Parameters, the optional Graphs, Columns, the optional cellColours and
                    // Images.
                    foreach (VFTableData data in result.ResultData)
                    {
                        xmlWriter.WriteStartElement("ResultTable");
                        // The reader takes the first child of Title and Name, so both need text to
                        // be read back; an empty Subtitle is accepted there.
                        xmlWriter.WriteElementString("Title", data.Title);
                        xmlWriter.WriteElementString("Subtitle", data.SubTitle);
                        xmlWriter.WriteElementString("Name", data.Name);
                        xmlWriter.WriteStartElement("Parameters");
                        foreach (string parameterName in data.ParameterNameList)
                        {
                            // Empty names and the "<Header>" and "<Footer>" entries are not
                            // written, so they are absent from a table that is read back.
                            if (!string.IsNullOrEmpty(parameterName) && !(parameterName == "<Header>") && !(parameterName == "<Footer>"))
                            {
                                string value = data.ParameterHashTable[parameterName].ToString();
                                // Only one leading apostrophe is removed: "'007" becomes "007" and
                                // "''x" becomes "'x". The reader stores the value as written, so
                                // the apostrophe does not come back.
                                if (value.StartsWith("'"))
                                {
                                    value = value.Substring(1);
                                }
                                xmlWriter.WriteStartElement("Parameter");
                                xmlWriter.WriteAttributeString("name", parameterName);
                                xmlWriter.WriteAttributeString("value", value);
                                xmlWriter.WriteEndElement();
                            }
                        }
                        xmlWriter.WriteEndElement();
                        // The Graphs element is written even when the table has no graph, and then
                        // it stays empty; at most one Graph is written per table, taken from
                        // data.Graph.
                        if (m_AddGraphInformation)
                        {
                            xmlWriter.WriteStartElement("Graphs");
                            if (data.Graph != null)
                            {
                                VFGraphData graph = data.Graph;
                                xmlWriter.WriteStartElement("Graph");
                                xmlWriter.WriteAttributeString("name", graph.Name);
                                xmlWriter.WriteStartElement("Axes");
                                // Null entries in the axis list are skipped and produce no Axis
                                // element.
                                foreach (VFAxisData axisData in graph.AxisList)
                                {
                                    if (axisData != null)
                                    {
                                        xmlWriter.WriteStartElement("Axis");
                                        string axisType = "";
                                        // The axis type is chosen by comparing with == against the
                                        // graph's X, Y1 and Y2 axes. An axis matching none gets
                                        // type "", and the reader, which looks only for x, y1 and
                                        // y2, ignores it.
                                        if (axisData == graph.XAxis)
                                        {
                                            axisType = "x";
                                        }
                                        else if (axisData == graph.Y1Axis)
                                        {
                                            axisType = "y1";
                                        }
                                        else if (axisData == graph.Y2Axis)
                                        {
                                            axisType = "y2";
                                        }
                                        xmlWriter.WriteAttributeString("type", axisType);
                                        // These values are formatted in the invariant culture, and
                                        // the reader parses them back in it, whatever decimal
                                        // separator either machine uses.
                                        xmlWriter.WriteAttributeString("start", axisData.Start.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                        xmlWriter.WriteAttributeString("end", axisData.End.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                        // The exponent is written as an integer, and the reader
                                        // parses it back with int.Parse.
                                        xmlWriter.WriteAttributeString("recommendedExponent", axisData.Exponent.ToString());
                                        xmlWriter.WriteAttributeString("name", axisData.Name);
                                        // The unit is written as text, and the reader turns it
                                        // back into a unit with VFValue.UnitFromString.
                                        xmlWriter.WriteAttributeString("unit", VFValue.UnitText(axisData.Unit));
                                        // The scale is written as its enum member name and read
                                        // back with Enum.Parse.
                                        xmlWriter.WriteAttributeString("scaleType", axisData.Scale.ToString());
                                        xmlWriter.WriteEndElement();
                                    }
                                }
                                xmlWriter.WriteEndElement();
                                xmlWriter.WriteStartElement("Plots");
                                // Plots refer to columns by name because column IDs are not
                                // written; the reader turns each name back into an ID with
                                // GetColumnId after the columns are rebuilt.
                                foreach (VFPlotData plot in graph.Y1PlotList)
                                {
                                    xmlWriter.WriteStartElement("Plot");
                                    xmlWriter.WriteAttributeString("x-column", plot.XColumn.Name);
                                    xmlWriter.WriteAttributeString("y-column", plot.YColumn.Name);
                                    // The y-axis attribute is what the reader filters on to put
                                    // each plot back on the Y1 or Y2 list.
                                    xmlWriter.WriteAttributeString("y-axis", "y1");
                                    xmlWriter.WriteAttributeString("markerType", plot.Marker.ToString());
                                    // ToHtml gives a name such as Red for named colours and
                                    // #RRGGBB for others, so RGB 255, 0, 128 becomes "#FF0080";
                                    // FromHtml on the reader side accepts both forms.
                                    xmlWriter.WriteAttributeString("color", ColorTranslator.ToHtml(plot.PlotColor));
                                    xmlWriter.WriteEndElement();
                                }
                                foreach (VFPlotData y2Plot in graph.Y2PlotList)
                                {
                                    xmlWriter.WriteStartElement("Plot");
                                    xmlWriter.WriteAttributeString("x-column", y2Plot.XColumn.Name);
                                    xmlWriter.WriteAttributeString("y-column", y2Plot.YColumn.Name);
                                    xmlWriter.WriteAttributeString("y-axis", "y2");
                                    xmlWriter.WriteAttributeString("markerType", y2Plot.Marker.ToString());
                                    xmlWriter.WriteAttributeString("color", ColorTranslator.ToHtml(y2Plot.PlotColor));
                                    xmlWriter.WriteEndElement();
                                }
                                xmlWriter.WriteEndElement();
                                xmlWriter.WriteEndElement();
                            }
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteStartElement("Columns");
                        foreach (VFColumnData columnData in data.ColumnList)
                        {
                            xmlWriter.WriteStartElement("Column");
                            xmlWriter.WriteAttributeString("name", columnData.Name);
                            xmlWriter.WriteAttributeString("unit", VFValue.UnitText(columnData.Unit));
                            // Precision is written only for number columns. The reader applies it
                            // only to columns it reads as numeric, which it decides by a non-empty
                            // unit.
                            if (columnData.EntryType == TelbeRen.ValiFrame.Data.ColumnEntryType.Number)
                            {
                                xmlWriter.WriteAttributeString("precision", columnData.DisplayedPrecision.ToString());
                            }
                            xmlWriter.WriteAttributeString("recommendedExponent", columnData.Exponent.ToString());
                            // The width is the displayed character limit, and the reader treats it
                            // as optional.
                            xmlWriter.WriteAttributeString("width", columnData.DisplayedCharactersLimit.ToString());
                            foreach (object entry in columnData.EntryList)
                            {
                                // Entries are formatted in the invariant culture, so a double is
                                // written with a point as the decimal separator. This matches the
                                // invariant double.Parse on the reader side.
                                string entryText = Convert.ToString(entry, System.Globalization.CultureInfo.InvariantCulture);
                                // The check compares text, so any entry whose text equals that of
                                // VFNumber.Invalid or VFNumber.NotApplicable becomes the marker,
                                // including a string holding the same text. The reader maps
                                // "Invalid" and "N/A" back to these values only for numeric
                                // columns.
                                if (entryText == VFNumber.Invalid.ToString(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    entryText = "Invalid";
                                }
                                else if (entryText == VFNumber.NotApplicable.ToString(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    entryText = "N/A";
                                }
                                // A null entry converts to an empty string and gives an empty
                                // Value element. In a text column the reader turns it into a
                                // single space.
                                xmlWriter.WriteElementString("Value", entryText);
                            }
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                        // The cellColours element is omitted when the list is empty. Each colour
                        // is written with ToString, and the reader parses it with int.Parse, so
                        // the text must be an integer.
                        if (data.ColourList.Count > 0)
                        {
                            xmlWriter.WriteStartElement("cellColours");
                            foreach (object colour in data.ColourList)
                            {
                                xmlWriter.WriteElementString("cellColour", colour.ToString());
                            }
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteStartElement("Images");
                        // ImageFilenames[i] is paired with Images[i], so both lists must keep the
                        // same order, and Images needs at least as many items as ImageFilenames.
                        for (int i = 0; i < data.ImageFilenames.Count; i++)
                        {
                            xmlWriter.WriteStartElement("Image");
                            xmlWriter.WriteAttributeString("path", data.ImageFilenames[i].ToString());
                            System.Drawing.Image image = (System.Drawing.Image)data.Images[i];
                            MemoryStream memoryStream = new MemoryStream();
                            // Every image is re-encoded as PNG whatever its source format, so the
                            // stored bytes always decode with Image.FromStream on the reader side.
                            image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                            byte[] buffer = memoryStream.ToArray();
                            // BinHex writes two hex digits per byte, so bytes 0x0A, 0xFF become
                            // "0AFF"; CreateImage decodes the text two characters at a time.
                            xmlWriter.WriteBinHex(buffer, 0, buffer.Length);
                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();
                    }
                    // Closes ResultTables and then TestResult, which balances the fragment before
                    // it is copied.
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    // Closing the fragment writer flushes its buffered text into resultText;
                    // reading resultText before this would give an incomplete fragment.
                    xmlWriter.Close();
                    // The finished fragment is parsed again and copied node by node under the open
                    // TestResults element, so the report's indenting writer lays it out with the
                    // rest.
                    documentWriter.WriteNode(XmlReader.Create(new StringReader(resultText.ToString())), false);
                }
                catch (Exception ex)
                {
                    // The returned report then has fewer TestResult elements than the input array,
                    // and the caller is told only through the log.
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Could not save current test result. " + ex.Message);
                }
            }
            // Closes TestResults; Close then flushes the writer so stringWriter holds the complete
            // document when ToString runs.
            documentWriter.WriteEndElement();
            documentWriter.WriteEndDocument();
            documentWriter.Close();
            return stringWriter.ToString();
        }

        /// <summary>
        /// Parses the version 2.0 text with ConvertXmlToProcedureResult and converts only its first
        /// result. Other versions throw VFAutomationException from that call. If no TestResult
        /// could be read, the [0] index throws IndexOutOfRangeException. Both happen before the try
        /// below, so they reach the caller.
        /// </summary>
        public string ConvertToVersion1ResultXml(string resultXml)
        {
            TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult result = this.ConvertXmlToProcedureResult(resultXml)[0];
            StringWriter stringWriter = new StringWriter();
            // Indented output to a StringWriter, so the declaration again names UTF-16.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
            xmlTextWriter.Formatting = Formatting.Indented;
            try
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteStartElement("TestResults");
                // The older summary has no Duration or Description, and its DateTime uses the
                // current culture rather than the invariant culture used in version 2.0.
                xmlTextWriter.WriteStartElement("Summary");
                xmlTextWriter.WriteElementString("ProcedureName", result.ProcedureName);
                xmlTextWriter.WriteElementString("ProcedureID", result.ProcedureID.ToString());
                xmlTextWriter.WriteElementString("Result", result.Value.ToString());
                xmlTextWriter.WriteElementString("DateTime", result.TimeStamp.ToString());
                xmlTextWriter.WriteEndElement();
                // Each table is written as a Parameters data table followed by a Data element of
                // pipe-separated lines.
                foreach (TelbeRen.ValiFrame.Data.VFTableData tableData in result.TableDataList)
                {
                    // DataTable.WriteXml writes each row as a Parameters element with Name and
                    // Value children, inside a wrapper element that it adds.
                    DataTable dataTable = new DataTable("Parameters");
                    dataTable.Columns.Add(new DataColumn("Name", typeof(string)));
                    dataTable.Columns.Add(new DataColumn("Value", typeof(string)));
                    foreach (string parameterName in tableData.ParameterNameList)
                    {
                        // The same filtering and apostrophe stripping as the version 2.0 writer
                        // are applied, so both layouts list the same parameters.
                        if (!string.IsNullOrEmpty(parameterName) && !(parameterName == "<Header>") && !(parameterName == "<Footer>"))
                        {
                            string value = tableData.ParameterHashTable[parameterName].ToString();
                            if (value.StartsWith("'"))
                            {
                                value = value.Substring(1);
                            }
                            DataRow row = dataTable.NewRow();
                            row["Name"] = parameterName;
                            row["Value"] = value;
                            dataTable.Rows.Add(row);
                        }
                    }
                    dataTable.WriteXml(xmlTextWriter);
                    xmlTextWriter.WriteStartElement("Data");
                    // rowCount is overwritten for each column, so it ends as the entry count of
                    // the last column: with columns of 3, 5 and 2 entries only 2 lines are
                    // written. With no columns it stays 0 and only the header is written.
                    int rowCount = 0;
                    // Columns named A and B give the header "|A|B|".
                    StringBuilder header = new StringBuilder("|");
                    foreach (TelbeRen.ValiFrame.Data.VFColumnData column in tableData.ColumnList)
                    {
                        rowCount = column.EntryList.Count;
                        header.Append(column.Name + "|");
                    }
                    xmlTextWriter.WriteElementString("ColumnHeader", header.ToString());
                    for (int i = 0; i < rowCount; i++)
                    {
                        StringBuilder line = new StringBuilder("|");
                        foreach (TelbeRen.ValiFrame.Data.VFColumnData column in tableData.ColumnList)
                        {
                            // A column with no entry at index i adds nothing, not even a
                            // separator, so the cells after it move one place left. With A holding
                            // 1, B having no entry and C holding 3, the line is "|1|3|".
                            if (column.EntryList.Count > i)
                            {
                                object entry = column.EntryList[i];
                                // A double equal to VFNumber.EmptyString gives an empty cell. Any
                                // other entry uses ToString in the current culture.
                                if (entry is double && (double)entry == VFNumber.EmptyString)
                                {
                                    line.Append("|");
                                }
                                else
                                {
                                    line.Append(entry.ToString() + "|");
                                }
                            }
                        }
                        xmlTextWriter.WriteElementString("Values", line.ToString());
                    }
                    xmlTextWriter.WriteEndElement();
                }
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
                xmlTextWriter.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return stringWriter.ToString();
        }

        /// <summary>
        /// Malformed XML makes LoadXml throw XmlException before the try, so it reaches the caller
        /// unwrapped. Setting XmlResolver to null stops the load from fetching external DTDs or
        /// entities.
        /// </summary>
        public TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult[] ConvertXmlToProcedureResult(string xml)
        {
            System.Collections.Generic.List<TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult> results = new System.Collections.Generic.List<TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult>();
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);
            try
            {
                // The version check throws inside the outer try, so the caller receives it as the
                // inner exception of the VFAutomationException thrown by the outer catch.
                System.Xml.XmlNode rootNode = xmlDocument.SelectSingleNode("/TestResults[@version='2.0']");
                if (rootNode == null)
                {
                    throw new TelbeRen.ValiFrame.Base.VFAutomationException("This result version is not supported by this method. Currently only version 2.0 is supported!");
                }
                System.Xml.XmlNodeList testResultNodes = rootNode.SelectNodes("TestResult");
                foreach (XmlNode testResultNode in testResultNodes)
                {
                    // A TestResult that fails to read is logged and skipped while the rest are
                    // still returned. The array can therefore be shorter than the number of
                    // TestResult elements, or empty.
                    try
                    {
                        TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult result = new TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.VFSerialBusProcedureResult("Generated by VFProcedureResultXmlConverter class");
                        // ProcedureName, ProcedureID, Result, DateTime and Duration must each
                        // exist and hold text; otherwise FirstChild is null, the access throws,
                        // and the whole result is skipped. Description alone is optional.
                        result.ProcedureName = testResultNode.SelectSingleNode("Summary/ProcedureName").FirstChild.Value;
                        result.ProcedureID = int.Parse(testResultNode.SelectSingleNode("Summary/ProcedureID").FirstChild.Value);
                        result.Value = (ProcedureResultType)System.Enum.Parse(typeof(ProcedureResultType), testResultNode.SelectSingleNode("Summary/Result").FirstChild.Value);
                        // The timestamp is parsed in the invariant culture, matching how the
                        // writer formats it.
                        result.TimeStamp = System.DateTime.Parse(testResultNode.SelectSingleNode("Summary/DateTime").FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture);
                        result.Duration = System.TimeSpan.Parse(testResultNode.SelectSingleNode("Summary/Duration").FirstChild.Value);
                        if (testResultNode.SelectSingleNode("Summary/Description").FirstChild != null)
                        {
                            result.Description = testResultNode.SelectSingleNode("Summary/Description").FirstChild.Value;
                        }
                        // The report stores no separate start time, so the timestamp stands in for
                        // it. The Name joins the procedure name and the start time, which is
                        // formatted in the current culture.
                        result.StartTime = result.TimeStamp;
                        result.Name = result.ProcedureName + " " + result.StartTime;
                        System.Xml.XmlNodeList tableNodes = testResultNode.SelectNodes("ResultTables/ResultTable");
                        foreach (XmlNode tableNode in tableNodes)
                        {
                            System.Xml.XmlNodeList graphNodes = tableNode.SelectNodes("Graphs/Graph");
                            // The second argument tells the table whether the report holds any
                            // Graph element for it.
                            TelbeRen.ValiFrame.Data.VFTableData tableData = new TelbeRen.ValiFrame.Data.VFTableData("", graphNodes.Count != 0, false);
                            tableData.Name = tableNode.SelectSingleNode("Name").FirstChild.Value;
                            tableData.Title = tableNode.SelectSingleNode("Title").FirstChild.Value;
                            if (tableNode.SelectSingleNode("Subtitle").FirstChild != null)
                            {
                                tableData.SubTitle = tableNode.SelectSingleNode("Subtitle").FirstChild.Value;
                            }
                            // The caption is not stored in the report, so it is set to the title.
                            tableData.Caption = tableData.Title;
                            System.Xml.XmlNodeList parameterNodes = tableNode.SelectNodes("Parameters/Parameter");
                            foreach (XmlNode parameterNode in parameterNodes)
                            {
                                // Parameters are added with the names and values exactly as
                                // written. A missing name or value attribute throws and skips the
                                // whole result.
                                tableData.AddParameter(parameterNode.Attributes["name"].Value, parameterNode.Attributes["value"].Value);
                            }
                            System.Xml.XmlNodeList columnNodes = tableNode.SelectNodes("Columns/Column");
                            foreach (XmlNode columnNode in columnNodes)
                            {
                                bool isNumeric = false;
                                TelbeRen.ValiFrame.Data.VFColumnData columnData;
                                // A column is read as numeric only when its unit text is
                                // non-empty; the entry type written with it is not consulted. A
                                // missing unit attribute throws and skips the result.
                                if (columnNode.Attributes["unit"].Value == "")
                                {
                                    columnData = new TelbeRen.ValiFrame.Data.VFColumnData("");
                                }
                                else
                                {
                                    isNumeric = true;
                                    double entryBase;
                                    TelbeRen.ValiFrame.Base.UnitType unit;
                                    // UnitFromString yields a base and a unit, and only the unit
                                    // is used here.
                                    TelbeRen.ValiFrame.Base.VFValue.UnitFromString(columnNode.Attributes["unit"].Value, out entryBase, out unit);
                                    columnData = new TelbeRen.ValiFrame.Data.VFColumnData("", unit);
                                    // Precision is optional and is applied only to numeric
                                    // columns.
                                    if (columnNode.Attributes["precision"] != null)
                                    {
                                        int displayedPrecision = int.Parse(columnNode.Attributes["precision"].Value);
                                        columnData.DisplayedPrecision = displayedPrecision;
                                    }
                                }
                                columnData.Name = columnNode.Attributes["name"].Value;
                                if (columnNode.Attributes["width"] != null)
                                {
                                    columnData.DisplayedCharactersLimit = int.Parse(columnNode.Attributes["width"].Value);
                                }
                                // Value elements are read in document order, so entry indexes
                                // match the written order.
                                System.Xml.XmlNodeList valueNodes = columnNode.SelectNodes("Value");
                                foreach (XmlNode valueNode in valueNodes)
                                {
                                    if (isNumeric)
                                    {
                                        // In a numeric column an empty Value element has no first
                                        // child and throws, which skips the result. Only the exact
                                        // texts "N/A" and "Invalid" map back to the special
                                        // numbers.
                                        if (valueNode.FirstChild.Value == "N/A")
                                        {
                                            columnData.EntryList.Add(TelbeRen.ValiFrame.Base.VFNumber.NotApplicable);
                                        }
                                        else if (valueNode.FirstChild.Value == "Invalid")
                                        {
                                            columnData.EntryList.Add(TelbeRen.ValiFrame.Base.VFNumber.Invalid);
                                        }
                                        else
                                        {
                                            // Any other text is parsed as a double in the
                                            // invariant culture, so "1.5" reads as 1.5 on every
                                            // machine.
                                            columnData.EntryList.Add(double.Parse(valueNode.FirstChild.Value, System.Globalization.CultureInfo.InvariantCulture));
                                        }
                                    }
                                    else if (valueNode.FirstChild == null)
                                    {
                                        // An empty text entry comes back as a single space, not as
                                        // an empty string or null.
                                        columnData.EntryList.Add(" ");
                                    }
                                    else
                                    {
                                        columnData.EntryList.Add(valueNode.FirstChild.Value);
                                    }
                                }
                                // recommendedExponent is required: a missing attribute throws and
                                // skips the result.
                                columnData.Exponent = int.Parse(columnNode.Attributes["recommendedExponent"].Value);
                                // The column is added only once its entries are filled, and before
                                // the graphs are read, so GetColumnId can find it below.
                                tableData.AddColumn(columnData);
                            }
                            System.Xml.XmlNodeList colourNodes = tableNode.SelectNodes("cellColours/cellColour");
                            foreach (XmlNode colourNode in colourNodes)
                            {
                                // Each colour must be integer text, since int.Parse throws on
                                // anything else.
                                tableData.ColourList.Add(int.Parse(colourNode.FirstChild.Value));
                            }
                            graphNodes = tableNode.SelectNodes("Graphs/Graph");
                            // The reader accepts several Graph elements per table, though the
                            // writer writes at most one.
                            foreach (XmlNode graphNode in graphNodes)
                            {
                                TelbeRen.ValiFrame.Data.VFGraphData graphData = new TelbeRen.ValiFrame.Data.VFGraphData(graphNode.Attributes["name"].Value);
                                // SelectSingleNode takes the first axis of each type, so any
                                // further axis with the same type is ignored.
                                System.Xml.XmlNode xAxisNode = graphNode.SelectSingleNode("Axes/Axis[@type='x']");
                                System.Xml.XmlNode y1AxisNode = graphNode.SelectSingleNode("Axes/Axis[@type='y1']");
                                System.Xml.XmlNode y2AxisNode = graphNode.SelectSingleNode("Axes/Axis[@type='y2']");
                                if (xAxisNode != null)
                                {
                                    double xEntryBase;
                                    TelbeRen.ValiFrame.Base.UnitType xUnit;
                                    TelbeRen.ValiFrame.Base.VFValue.UnitFromString(xAxisNode.Attributes["unit"].Value, out xEntryBase, out xUnit);
                                    TelbeRen.ValiFrame.Data.VFAxisData xAxis = new TelbeRen.ValiFrame.Data.VFAxisData(xAxisNode.Attributes["name"].Value, xUnit);
                                    xAxis.Start = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(xAxisNode.Attributes["start"].Value, System.Globalization.CultureInfo.InvariantCulture), xUnit);
                                    xAxis.End = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(xAxisNode.Attributes["end"].Value, System.Globalization.CultureInfo.InvariantCulture), xUnit);
                                    // Only start and end are stored, so the minimum start and
                                    // maximum end take the same values.
                                    xAxis.MinStart = xAxis.Start;
                                    xAxis.MaxEnd = xAxis.End;
                                    xAxis.Exponent = int.Parse(xAxisNode.Attributes["recommendedExponent"].Value);
                                    xAxis.Scale = (TelbeRen.ValiFrame.Base.ScaleType)System.Enum.Parse(typeof(TelbeRen.ValiFrame.Base.ScaleType), xAxisNode.Attributes["scaleType"].Value);
                                    graphData.SetXAxis(xAxis);
                                }
                                if (y1AxisNode != null)
                                {
                                    double y1EntryBase;
                                    TelbeRen.ValiFrame.Base.UnitType y1Unit;
                                    TelbeRen.ValiFrame.Base.VFValue.UnitFromString(y1AxisNode.Attributes["unit"].Value, out y1EntryBase, out y1Unit);
                                    TelbeRen.ValiFrame.Data.VFAxisData y1Axis = new TelbeRen.ValiFrame.Data.VFAxisData(y1AxisNode.Attributes["name"].Value, y1Unit);
                                    y1Axis.Start = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(y1AxisNode.Attributes["start"].Value, System.Globalization.CultureInfo.InvariantCulture), y1Unit);
                                    y1Axis.End = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(y1AxisNode.Attributes["end"].Value, System.Globalization.CultureInfo.InvariantCulture), y1Unit);
                                    y1Axis.MinStart = y1Axis.Start;
                                    y1Axis.MaxEnd = y1Axis.End;
                                    y1Axis.Exponent = int.Parse(y1AxisNode.Attributes["recommendedExponent"].Value);
                                    y1Axis.Scale = (TelbeRen.ValiFrame.Base.ScaleType)System.Enum.Parse(typeof(TelbeRen.ValiFrame.Base.ScaleType), y1AxisNode.Attributes["scaleType"].Value);
                                    graphData.SetY1Axis(y1Axis);
                                }
                                if (y2AxisNode != null)
                                {
                                    double y2EntryBase;
                                    TelbeRen.ValiFrame.Base.UnitType y2Unit;
                                    TelbeRen.ValiFrame.Base.VFValue.UnitFromString(y2AxisNode.Attributes["unit"].Value, out y2EntryBase, out y2Unit);
                                    TelbeRen.ValiFrame.Data.VFAxisData y2Axis = new TelbeRen.ValiFrame.Data.VFAxisData(y2AxisNode.Attributes["name"].Value, y2Unit);
                                    y2Axis.Start = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(y2AxisNode.Attributes["start"].Value, System.Globalization.CultureInfo.InvariantCulture), y2Unit);
                                    y2Axis.End = new TelbeRen.ValiFrame.Base.VFValue(double.Parse(y2AxisNode.Attributes["end"].Value, System.Globalization.CultureInfo.InvariantCulture), y2Unit);
                                    y2Axis.MinStart = y2Axis.Start;
                                    y2Axis.MaxEnd = y2Axis.End;
                                    y2Axis.Exponent = int.Parse(y2AxisNode.Attributes["recommendedExponent"].Value);
                                    y2Axis.Scale = (TelbeRen.ValiFrame.Base.ScaleType)System.Enum.Parse(typeof(TelbeRen.ValiFrame.Base.ScaleType), y2AxisNode.Attributes["scaleType"].Value);
                                    // The x and y1 axes are set, while the y2 axis is added
                                    // through AddY2Axis.
                                    graphData.AddY2Axis(y2Axis);
                                }
                                System.Xml.XmlNodeList plotNodes = graphNode.SelectNodes("Plots/Plot[@y-axis='y1']");
                                foreach (XmlNode plotNode in plotNodes)
                                {
                                    // Each plot is named after its y column. GetColumnId returns
                                    // -1 for a column name the table does not contain.
                                    TelbeRen.ValiFrame.Data.VFPlotData plotData = new TelbeRen.ValiFrame.Data.VFPlotData(plotNode.Attributes["y-column"].Value);
                                    plotData.SetXColumn(this.GetColumnId(plotNode.Attributes["x-column"].Value, tableData));
                                    plotData.SetYColumn(this.GetColumnId(plotNode.Attributes["y-column"].Value, tableData));
                                    plotData.Marker = (TelbeRen.ValiFrame.Data.MarkerType)System.Enum.Parse(typeof(TelbeRen.ValiFrame.Data.MarkerType), plotNode.Attributes["markerType"].Value);
                                    plotData.PlotColor = System.Drawing.ColorTranslator.FromHtml(plotNode.Attributes["color"].Value);
                                    graphData.AddPlotOnY1Axis(plotData);
                                }
                                plotNodes = graphNode.SelectNodes("Plots/Plot[@y-axis='y2']");
                                foreach (XmlNode y2PlotNode in plotNodes)
                                {
                                    TelbeRen.ValiFrame.Data.VFPlotData y2PlotData = new TelbeRen.ValiFrame.Data.VFPlotData(y2PlotNode.Attributes["y-column"].Value);
                                    y2PlotData.SetXColumn(this.GetColumnId(y2PlotNode.Attributes["x-column"].Value, tableData));
                                    y2PlotData.SetYColumn(this.GetColumnId(y2PlotNode.Attributes["y-column"].Value, tableData));
                                    y2PlotData.Marker = (TelbeRen.ValiFrame.Data.MarkerType)System.Enum.Parse(typeof(TelbeRen.ValiFrame.Data.MarkerType), y2PlotNode.Attributes["markerType"].Value);
                                    y2PlotData.PlotColor = System.Drawing.ColorTranslator.FromHtml(y2PlotNode.Attributes["color"].Value);
                                    graphData.AddPlotOnY2Axis(y2PlotData);
                                }
                                tableData.AddGraph(graphData);
                            }
                            System.Xml.XmlNodeList imageNodes = tableNode.SelectNodes("Images/Image");
                            foreach (XmlNode imageNode in imageNodes)
                            {
                                // The image is written to a file, and the table receives that
                                // file's path rather than the original one.
                                string fileName = this.CreateImage(imageNode);
                                tableData.AddImageFilename(fileName);
                            }
                            result.TableDataList.Add(tableData);
                        }
                        results.Add(result);
                    }
                    catch (System.Exception ex)
                    {
                        Log2.VFLog2.Instance.Log(Log2.VFLogSeverityTypeE.Critical, "Could not convert current test result! " + ex.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure outside the per-result handling, including the version check, is
                // wrapped with its message and rethrown.
                throw new TelbeRen.ValiFrame.Base.VFAutomationException("Could not convert result XML to VFProcedureResult!", ex);
            }
            return results.ToArray();
        }

        /// <summary>
        /// Decodes the hex text two characters at a time, so "0AFF" gives bytes 0x0A and 0xFF.
        /// Odd-length or missing text throws, and the caller's per-result catch then skips that
        /// result.
        /// </summary>
        private string CreateImage(System.Xml.XmlNode image)
        {
            string path = image.Attributes["path"].Value;
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
            string hexText = image.FirstChild.Value;
            for (int i = 0; i < hexText.Length; i += 2)
            {
                bytes.Add(Convert.ToByte(hexText.Substring(i, 2), 16));
            }
            MemoryStream memoryStream = new MemoryStream();
            memoryStream.Write(bytes.ToArray(), 0, bytes.Count);
            memoryStream.Position = 0L;
            // GDI+ may need the source stream for as long as the image is in use, so the stream
            // is closed only after the save.
            System.Drawing.Image bitmap = System.Drawing.Image.FromStream(memoryStream);
            // FileInfo.Name drops the directory part, so a stored path of shots/eye.png keeps only
            // eye.png.
            string fileName = new FileInfo(path).Name;
            string targetPath = System.IO.Path.Combine(VFDirectories.GetDirectory("Temp"), fileName);
            if (File.Exists(targetPath))
            {
                // If the name is taken, a name is built from the current tick count plus ".png".
                // This second name is not checked again.
                targetPath = System.IO.Path.Combine(VFDirectories.GetDirectory("Temp"), System.DateTime.Now.Ticks.ToString() + ".png");
            }
            // Save without an explicit format keeps the decoded image's own format, which is PNG
            // here whatever the file name's extension.
            bitmap.Save(targetPath);
            memoryStream.Close();
            return targetPath;
        }

        /// <summary>
        /// Returns the ColumnID of the first column whose name matches exactly with ==, so with
        /// duplicate names the first one wins. It returns -1 when no column matches.
        /// </summary>
        private long GetColumnId(string columnName, TelbeRen.ValiFrame.Data.VFTableData tableData)
        {
            TelbeRen.ValiFrame.Data.VFColumnData foundColumn = null;
            foreach (TelbeRen.ValiFrame.Data.VFColumnData column in tableData.ColumnList)
            {
                if (column.Name == columnName)
                {
                    foundColumn = column;
                    break;
                }
            }
            if (foundColumn != null)
            {
                return foundColumn.ColumnID;
            }
            return -1L;
        }

        /// <summary>
        /// Has the shape of a Comparison delegate and sorts later start times first: if a started
        /// at 10:00 and b at 09:00 it returns -1, placing a before b. Equal start times give 0.
        /// </summary>
        public static int CompareProcedureResults(TelbeRen.ValiFrame.Sequence.VFProcedureResult a, TelbeRen.ValiFrame.Sequence.VFProcedureResult b)
        {
            if (a.StartTime == b.StartTime)
            {
                return 0;
            }
            if (a.StartTime > b.StartTime)
            {
                return -1;
            }
            return 1;
        }
    }
}
