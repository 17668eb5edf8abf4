/*
 * Reads a compliance report held as XML and extracts results, references, image file names, spec
 * limits and descriptive text from it. The XML text is parsed into one shared XmlDocument by the
 * XmlString setter, which the string constructor and ReadXmlFile both go through, so one of these
 * must run before any getter is useful. Most getters query XPath paths built from two prefixes:
 * one for the last Result element and one for its trial Reference, and callers can redirect both
 * through the write-only ResultRoot and ReferencesRoot properties. The Multi methods ignore those
 * prefixes and walk every Result under ComplianceReporter/TestResults. Spec limits are found by
 * splitting the test descriptor text into tokens and reading the relational signs around the
 * numeric ones, after ConvertStrangeUnits has stripped known suffixes.
 */
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
    public enum TxAppE { Generic, DisplayPort, Hdmi, PciE, Sata, Usb }

    /// <summary>
    /// Derives from VFObject, whose Log method records XML errors at critical severity in the catch
    /// blocks below.
    /// </summary>
    public class XmlReportReader : VFObject
    {
        /// <summary>
        /// Raw text last assigned through XmlString, kept next to the parsed document in m_doc.
        /// </summary>
        private string m_xmlString;

        private TxAppE m_TxApp;

        public string XmlString
        {
            get
            {
                return m_xmlString;
            }
            set
            {
                // The text is stored before parsing, so if LoadXml throws an XmlException on
                // malformed input, the getter already returns the new text.
                m_xmlString = value;
                // With a null resolver, LoadXml does not fetch external DTDs or entities that the
                // report refers to.
                this.m_doc.XmlResolver = null;
                this.m_doc.LoadXml(m_xmlString);
            }
        }

        /// <summary>
        /// Shared by every getter and created empty, so queries run before loading find no nodes;
        /// methods that take [0] of such a result get null.
        /// </summary>
        private XmlDocument m_doc = new XmlDocument();

        /// <summary>
        /// A relative path evaluated from the document node, so it starts at the ComplianceReporter
        /// root; Result[last()] keeps only the last Result, but every Reference under its
        /// TrialResults matches.
        /// </summary>
        private string m_ReferencesRoot = "ComplianceReporter/TestResults/Result[last()]/ReportedTestTrials/TrialResults/Reference";

        /// <summary>
        /// Write-only and unchecked: a malformed path only fails, with an XPathException, at the
        /// next query that uses it.
        /// </summary>
        public string ReferencesRoot
        {
            set
            {
                m_ReferencesRoot = value;
            }
        }

        /// <summary>
        /// Default prefix for summary, description and table queries; it selects the last Result in
        /// the report.
        /// </summary>
        private string m_ResultRoot = "ComplianceReporter/TestResults/Result[last()]";

        public string ResultRoot
        {
            set
            {
                m_ResultRoot = value;
            }
        }

        public XmlReportReader(string xmlString, TxAppE txApp) :
            base()
        {
            // Goes through the property setter, so the text is parsed here and an XmlException
            // reaches the caller of the constructor.
            this.XmlString = xmlString;
            this.m_TxApp = txApp;
        }

        public XmlReportReader(TxAppE txApp) :
            base()
        {
            // Leaves m_doc empty; the caller must set XmlString or call ReadXmlFile before using
            // any getter.
            this.m_TxApp = txApp;
        }

        public List<VFTestReference> GetReferences()
        {
            // Builds one descriptor/value pair for each child element of ReportedTestTrialItems in
            // every Reference matched by m_ReferencesRoot, in document order.
            List<VFTestReference> list = new List<VFTestReference>();

            try
            {
                XmlNodeList nodeList = m_doc.SelectNodes(m_ReferencesRoot + "/ReportedTestTrialItems/child::*");

                foreach (XmlNode node in nodeList)
                {
                    // The indexer returns null when ActualDescriptor is missing, and the resulting
                    // NullReferenceException is not an XmlException, so the catch below does not
                    // handle it.
                    string actualDescriptor = node["ActualDescriptor"].InnerText;
                    string actualValue = "";
                    // ActualValue is preferred; if it is missing, the null indexer result throws
                    // on InnerText and the bare catch falls back to DoubleActualValue.
                    try
                    {
                        actualValue = node["ActualValue"].InnerText;
                    }
                    catch
                    {
                        actualValue = node["DoubleActualValue"].InnerText;
                    }
                    // InnerText never yields null here, so in practice this test only drops items
                    // whose descriptor text is empty.
                    if (actualDescriptor != null && actualDescriptor != "" && actualValue != null)
                    {
                        list.Add(new VFTestReference(actualDescriptor, actualValue));
                    }
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is handled; the pairs collected before the failure are still
                // returned.
                Log(VFLogSeverityTypeE.Critical, e.Message);
            }

            return list;
        }

        internal List<VFTestReference> GetMultiReferences()
        {
            // Unlike GetReferences, this walks every Result and labels each descriptor with its
            // trial, so equal descriptors from different trials stay distinct.
            List<VFTestReference> list = new List<VFTestReference>();

            try
            {
                XmlNodeList xn_results = m_doc.SelectNodes("/ComplianceReporter/TestResults/Result");
                foreach (XmlNode xn_result in xn_results)
                {
                    XmlNodeList nodeList = xn_result.SelectNodes("ReportedTestTrials/TrialResults/Reference");
                    foreach (XmlNode reference in nodeList)
                    {
                        // TrialNum is shifted from zero-based to one-based, so TrialNum 0 produces
                        // the prefix "Trial1 "; non-numeric text makes Int32.Parse throw
                        // FormatException, which is not caught here.
                        String trialNum = ((Int32.Parse(reference.SelectSingleNode("TrialNum").FirstChild.Value)) + 1).ToString();
                        XmlNodeList trialItems = reference.SelectNodes("ReportedTestTrialItems/child::*");
                        foreach (XmlNode node in trialItems)
                        {
                            string actualDescriptor = "Trial" + trialNum + " " + node["ActualDescriptor"].InnerText;
                            string actualValue = "";
                            try
                            {
                                actualValue = node["ActualValue"].InnerText;
                            }
                            catch
                            {
                                actualValue = node["DoubleActualValue"].InnerText;
                            }
                            if (actualDescriptor != null && actualDescriptor != "" && actualValue != null)
                            {
                                list.Add(new VFTestReference(actualDescriptor, actualValue));
                            }
                        }
                    }

                }
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, e.Message);
            }

            return list;
        }

        public Hashtable GetImageFilenames()
        {
            // Maps image caption to image file name; 13 is only the starting capacity.
            Hashtable table = new Hashtable(13);

            // This query runs outside the try, so a malformed m_ReferencesRoot throws to the
            // caller.
            XmlNodeList nodeList = m_doc.SelectNodes(m_ReferencesRoot + "/ReportedTestTrialComplianceItems/child::*");

            // Any exception ends this pass quietly and keeps the entries already added; a repeated
            // caption makes Hashtable.Add throw and stops the pass at that node.
            try
            {
                foreach (XmlNode node in nodeList)
                {
                    XmlNode imageFile = node.SelectNodes("ImageFile")[0];
                    XmlNode imageCaption = node.SelectNodes("ImageCaption")[0];
                    // Items whose ImageFile element is empty are skipped, so only items with an
                    // actual file name are listed.
                    if (imageFile.HasChildNodes)
                    {
                        table.Add(imageCaption.FirstChild.Value, imageFile.FirstChild.Value);
                    }
                }
            }
            catch (Exception)
            {

            }

            // Second pass over the trial items; a caption already added by the compliance pass
            // stops this pass at that node.
            nodeList = m_doc.SelectNodes(m_ReferencesRoot + "/ReportedTestTrialItems/child::*");

            try
            {
                foreach (XmlNode node in nodeList)
                {
                    XmlNode imageFile = node.SelectNodes("ImageFile")[0];
                    XmlNode imageCaption = node.SelectNodes("ImageCaption")[0];
                    if (imageFile.HasChildNodes)
                    {
                        table.Add(imageCaption.FirstChild.Value, imageFile.FirstChild.Value);
                    }
                }
            }
            catch (Exception)
            {

            }
            return table;
        }

        public VFValue GetResult()
        {
            // Reads the first TrialSummary of the result root; none of these lookups is guarded,
            // so a missing element throws to the caller.
            XmlNode summaryNode = m_doc.SelectNodes(m_ResultRoot + "/TrialSummary")[0];

            VFValue result = VFValue.Parse(summaryNode["SummaryActualValue"].InnerText);
            // The parsed value is named after its descriptor, so callers get the value and its
            // label in one object.
            result.Name = summaryNode["SummaryActualDescriptor"].InnerText;
            return result;
        }

        public string[,] GetMultiTrialTestResults(string ColumnName)
        {
            ArrayList list = new ArrayList();
            // Reads only the first TrialSummaryTable inside the last TrialSummaryTables group of
            // the result.
            String rootPath = m_ResultRoot + "/TrialSummaryTables[last()]/TrialSummaryTable[1]";
            XmlNodeList columns = m_doc.SelectNodes(rootPath + "/Header/child::*");
            int i = 0;
            // Column positions are one-based to match XPath's Column[n]; both default to column 1
            // when no header text matches.
            int columnIndex = 1;
            int actualValueCol = 1;
            // Example: headers "Trial", "Parameter", "Actual Value" with ColumnName "Parameter"
            // give columnIndex 2 and actualValueCol 3; if a name repeats, the later header wins.
            foreach (XmlNode columnth in columns)
            {
                i++;
                if ((columnth.FirstChild.FirstChild.Value) == ColumnName) { columnIndex = i; }
                if ((columnth.FirstChild.FirstChild.Value) == "Actual Value") { actualValueCol = i; }
            }
            // Only rows whose Type attribute is DATA_ROW are read, so header or summary rows in
            // the table do not produce output rows.
            XmlNodeList nodeList = m_doc.SelectNodes(rootPath + "/Rows/Row[@Type='DATA_ROW']");
            foreach (XmlNode node in nodeList)
            {
                String descriptor = node["Columns"].SelectNodes("Column[" + columnIndex + "]")[0].FirstChild.InnerText;
                String value = node["Columns"].SelectNodes("Column[" + actualValueCol + "]")[0].FirstChild.InnerText;
                // Each pair is held as one string joined with 'ß' and split again below to fill
                // the two-column array.
                list.Add(descriptor + "ß" + value);
            }
            string[,] arr = new string[list.Count, 2];
            for (int n = 0; n < list.Count; n++)
            {
                string[] s = list[n].ToString().Split('ß');
                arr[n, 0] = s[0];
                // Only the value column is stripped of unit suffixes; the descriptor is returned
                // as written.
                arr[n, 1] = ConvertStrangeUnits(s[1]);
            }
            return arr;
        }

        public string[] GetMultiTrialImageFiles()
        {
            List<String> image_list = new List<string>();
            // Collects file names from every IMAGE_SUMMARY table in the last TrialSummaryTables
            // group, taking the Name under the second column of each row, in document order.
            string rootPath = m_ResultRoot + "/TrialSummaryTables[last()]/TrialSummaryTable[@Type='IMAGE_SUMMARY']";
            XmlNodeList summaryTables = m_doc.SelectNodes(rootPath);
            foreach (XmlNode summaryTable in summaryTables)
            {
                XmlNodeList rows = summaryTable.SelectNodes("Rows/child::*");
                foreach (XmlNode row in rows)
                {
                    String imageFile = row.SelectNodes("Columns/Column[2]/Name")[0].InnerText;
                    image_list.Add(imageFile);
                }
            }
            return image_list.ToArray();
        }

        /// <summary>
        /// Takes the result value from a XML report. This value is the Actual value selected for the selected test.
        /// </summary>
        /// <returns>The actual value (or result value) form XML report.</returns>
        public double GetResultValue()
        {
            // Only the first child of the compliance items is read, so reports with several
            // compliance items yield the first one's value.
            XmlNode actualValueNode = m_doc.SelectNodes(m_ReferencesRoot + "/ReportedTestTrialComplianceItems/child::*")[0];
            string result = actualValueNode["DoubleActualValue"].InnerText;

            double resultValue = 0.0;
            // INF is checked before NaN, and any text containing INF maps to positive infinity.
            // Other text goes to double.Parse, which uses the invariant culture and throws on
            // unparsable input.
            if (result.Contains("INF"))
            {
                resultValue = double.PositiveInfinity;
            }
            else if (result.Contains("NaN"))
            {
                resultValue = double.NaN;
            }
            else
            {
                resultValue = double.Parse(result, CultureInfo.InvariantCulture);
            }
            return resultValue;
        }

        /// <summary>
        /// Finds the unit of the actual value from the XML report.
        /// </summary>
        /// <returns>The prefix factor based on the unit information from the ComplianceReporter XML output as well as the UnitType</returns>
        public double GetPrefixFactor()
        {
            // Uses the same first compliance item as GetResultValue, so the factor matches the
            // value returned there.
            XmlNode actualValueNode = m_doc.SelectNodes(m_ReferencesRoot + "/ReportedTestTrialComplianceItems/child::*")[0];
            string UnitString = "";
            // The empty catch also covers a missing compliance item, which leaves UnitString empty
            // instead of throwing.
            try
            {
                if (actualValueNode["Units"] != null)
                {
                    UnitString = actualValueNode["Units"].InnerText;
                }
            }
            catch { }

            UnitString = ConvertStrangeUnits(UnitString);

            double prefixFactor;
            UnitType unitType;
            // The unit type is discarded; only the prefix factor is returned.
            VFValue.UnitFromString(UnitString, out prefixFactor, out unitType);

            return prefixFactor;
        }

        /// <summary>
        /// This string contains the margin. The margin is the minimum distance/difference, that
        /// is left from the result to the closest spec limit (if there is any)
        /// </summary>
        /// <returns>A string, that provides information about the margin-to-spec</returns>
        public string GetMargin()
        {
            // Returns text in every case: the Margin element, a fixed message when it is absent,
            // or the XML error message.
            try
            {
                XmlNode margin = m_doc.SelectNodes(m_ResultRoot + "/TrialSummary")[0];
                if (margin["Margin"] != null)
                    return margin["Margin"].InnerText;
                else
                    return "No margin available";
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
                return "XML Error: " + e.Message;
            }
        }

        /// <summary>
        /// Find and reads the short description of a test to the user. A short description could be something like:
        /// VALUE = x, where x could be the result. 
        /// </summary>
        /// <returns>Describes how the chosen actual value compared to the spec value in the XML report</returns>
        public string GetShortTestDecription()
        {
            // The first child is expected to be text and is trimmed; an element with no children
            // gives the fixed message below.
            try
            {
                XmlNode comment = m_doc.SelectNodes(m_ResultRoot + "/TestDescription/ShortTestDescriptor")[0];
                if (comment.HasChildNodes)
                    return comment.FirstChild.Value.Trim();
                else
                    return "No short test description available";
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
                return "XML Error: " + e.Message;
            }
        }

        /// <summary>
        /// This return the test description and the test reference from a XML report.
        /// </summary>
        /// <returns>An Hashtable with the test description and the test reference</returns>
        public Hashtable GetHeaderData()
        {
            // Two keys are filled: "Spec Range" from TestDescriptor and "Reference" from
            // TestReference.
            Hashtable table = new Hashtable(3);
            try
            {
                XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

                table.Add("Spec Range", titleHeader["TestDescriptor"].InnerText);
                table.Add("Reference", titleHeader["TestReference"].InnerText);
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
            }
            return table;
        }

        /// <summary>
        /// Returns a minimum spec from a XML report
        /// </summary>
        /// <returns>Returns a minimum spec from a XML report or VFNumber.NotApplicable</returns>
        public double GetMinSpec()
        {
            // Scans the descriptor for a numeric token that VALUE must be above, such as "VALUE >
            // 5 mV" or "5 mV < VALUE".
            try
            {
                XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

                string s = titleHeader["ShortTestDescriptor"].InnerText;
                // A short descriptor that begins with "[" is replaced by the full TestDescriptor.
                if (s.StartsWith("["))
                    s = titleHeader["TestDescriptor"].InnerText;

                s = ConvertStrangeUnits(s);

                // Space-separated text is the normal form; text without spaces is split on '='
                // instead, so "VALUE=5" becomes "VALUE" and "5".
                String[] elements = s.Split(' ');
                if (elements.Length == 1)
                {
                    elements = s.Split('=');
                }
                for (int i = 0; i < elements.Length; i++)
                {
                    int noOfElementsInValue = 0;
                    string element = elements[i];
                    // Tokens holding "<" are excluded, since a number marked that way is an upper
                    // limit.
                    if (ContainsNumber(element) && element != "VALUE" && !element.Contains("<"))
                    {
                        VFValue val = new VFValue(0.0, UnitType.NoUnit);

                        // A following token without a relational sign is treated as the unit and
                        // joined on, so "5" and "mV" are parsed as "5mV".
                        if (elements.Length > i + 1 && !elements[i + 1].Contains("<") && !elements[i + 1].Contains(">"))
                        {
                            element += elements[i + 1];
                            noOfElementsInValue = 1;
                        }

                        if (val.FromString(element))
                        {
                            //Value is closest surrounded by ">" ">" => "=" "="

                            if (i >= 1)
                            {
                                if (elements[i - 1].Contains(">") || elements[i - 1].Equals("="))
                                {
                                    return val.Value;
                                }
                            }
                            if (i + noOfElementsInValue < elements.Length - 1)
                            {
                                if (elements[i + 1 + noOfElementsInValue].Contains("<") || elements[i + 1 + noOfElementsInValue].Equals("="))
                                {
                                    return val.Value;
                                }
                            }
                            // Skips the unit token that was joined on; when parsing fails, i is
                            // not advanced and the next token is examined normally.
                            i += noOfElementsInValue;

                        }
                    }
                }
                // Reached when no numeric token sits beside a ">", "<" or "=" in the direction
                // that marks a lower limit.
                return VFNumber.NotApplicable;
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
            }
            return VFNumber.NotApplicable;
        }

        /// <summary>
        /// Returns a maximum spec from a XML report
        /// </summary>
        /// <returns>Returns a maximum spec from a XML report or VFNumber.NotApplicable</returns>
        public double GetMaxSpec()
        {
            // Mirror of GetMinSpec that looks for a number VALUE must stay below.
            try
            {
                XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

                string s = titleHeader["ShortTestDescriptor"].InnerText;
                if (s.StartsWith("["))
                    s = titleHeader["TestDescriptor"].InnerText;

                s = ConvertStrangeUnits(s);

                String[] elements = s.Split(' ');
                if (elements.Length == 1)
                {
                    elements = s.Split('=');
                }
                for (int i = 0; i < elements.Length; i++)
                {
                    int noOfElementsInValue = 0;
                    string element = elements[i];
                    // Tokens holding ">" are excluded, the opposite of GetMinSpec.
                    if (ContainsNumber(element) && element != "VALUE" && !element.Contains(">"))
                    {
                        VFValue val = new VFValue(0.0, UnitType.NoUnit);

                        if (elements.Length > i + 1 && !elements[i + 1].Contains("<") && !elements[i + 1].Contains(">"))
                        {
                            element += elements[i + 1];
                            noOfElementsInValue = 1;
                        }

                        if (val.FromString(element))
                        {
                            //Value is closest surrounded by "<" "<" => "=" "="

                            if (i >= 1)
                            {
                                if (elements[i - 1].Contains("<") || elements[i - 1].Equals("="))
                                {
                                    return val.Value;
                                }
                            }
                            // Same bound as in GetMinSpec, written with the terms rearranged: the
                            // token after the value, past any unit, must exist.
                            if (i < elements.Length - 1 - noOfElementsInValue)
                            {
                                if (elements[i + 1 + noOfElementsInValue].Contains(">") || elements[i + 1 + noOfElementsInValue].Equals("="))
                                {
                                    return val.Value;
                                }
                            }
                            i += noOfElementsInValue;

                        }
                    }
                }
                return VFNumber.NotApplicable;
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
            }
            return VFNumber.NotApplicable;
        }

        public string GetMinSpecString()
        {
            // The numeric limit is preferred and formatted with the current culture; only when
            // none is found does the raw descriptor token serve as the text.
            double minSpec = GetMinSpec();
            if (minSpec != VFNumber.NotApplicable)
                return minSpec.ToString();

            return GetMinMaxSpecString(false);
        }

        public string GetMaxSpecString()
        {
            double maxSpec = GetMaxSpec();
            if (maxSpec != VFNumber.NotApplicable)
                return maxSpec.ToString();

            return GetMinMaxSpecString(true);
        }

        private string GetMinMaxSpecString(Boolean maxSpec)
        {
            // For a maximum, VALUE must be followed by "<" or preceded by ">"; for a minimum the
            // signs swap.
            String relStartString = (maxSpec) ? "<" : ">";
            String relEndString = (maxSpec) ? ">" : "<";

            XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

            string s = titleHeader["ShortTestDescriptor"].InnerText;
            if (s.StartsWith("["))
                s = titleHeader["TestDescriptor"].InnerText;

            // The descriptor is not passed through ConvertStrangeUnits here, so the token comes
            // back as written, without its separate unit token.
            String[] elements = s.Split(' ');
            if (elements.Length >= 3)
            {

                // Handles three-token forms such as "VALUE < 5" (max gives "5") or "2 < VALUE"
                // (min gives "2").
                if (elements[0].Contains("VALUE") && elements[1].Contains(relStartString))
                {
                    return elements[2];
                }
                else if (elements[1].Contains(relEndString) && elements[2].Contains("VALUE"))
                {
                    return elements[0];
                }

            }
            if (elements.Length >= 5)
            {
                // Handles VALUE in the middle of five tokens: for "2 < VALUE < 5" the maximum is
                // token 4 ("5"), while the minimum was already found by the first block as token 0
                // ("2").
                if (elements[2].Contains("VALUE") && elements[3].Contains(relStartString))
                {
                    return elements[4];
                }
                else if (elements[3].Contains(relEndString) && elements[4].Contains("VALUE"))
                {
                    return elements[2];
                }

            }

            return "N/A";
        }

        private string ConvertStrangeUnits(string entry)
        {
            // The substrings are removed wherever they appear, including inside longer words,
            // using ordinal and case-sensitive matching; for example "0.3 UI (pk)" becomes "0.3 UI
            // ".
            return entry.Replace("inst", "").Replace("(pk)", "").Replace("(rms)", "").Replace(" of Fbaud", "").Replace("Violation", "").Replace("Vrms", "");
        }


        /// <summary>
        /// This function can help a user to specific query a xml report for descriptive relevent information related to the test
        /// </summary>
        /// <param name="query">A query string that should be matched against the an xml structure (objects following reports)</param>
        /// <returns>a hashtable of information related to the query string, if any - objects table[part of xml node object] = part of node objects value. </returns>
        public Hashtable SearchInReport(string query)
        {
            // The query is prefixed with "//", so it matches elements at any depth; a malformed
            // query raises an XPathException, which the catch below does not handle.
            Hashtable table = new Hashtable(13);
            try
            {
                // Select query nodes.
                XmlNodeList xn = m_doc.SelectNodes("//" + query);
                foreach (XmlNode node in xn)
                {
                    // If the node contains child information the information are added to the hashtable
                    if (node.HasChildNodes)
                    {
                        // The key is the first child's Name, which is "#text" when that child is
                        // text; Hashtable.Add throws ArgumentException on a repeated key, and that
                        // is not caught.
                        table.Add(node.FirstChild.Name, node.FirstChild.Value);
                    }
                }
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
            }

            return table;
        }

        public void ReadXmlFile(string path)
        {
            // The whole file is read into memory and parsed by the XmlString setter; the reader is
            // disposed even when parsing throws.
            using (StreamReader sr = new StreamReader(path))
            {
                XmlString = sr.ReadToEnd();
            }
        }

        public string GetParameterName()
        {
            // Returns the trimmed text of the first child of SummaryActualDescriptor in the last
            // result.
            XmlNode paramater = m_doc.SelectNodes(m_ResultRoot + "/TrialSummary/SummaryActualDescriptor")[0];
            return paramater.FirstChild.Value.Trim();
        }

        public bool GetProcedureResult()
        {
            XmlNode node = m_doc.SelectNodes(m_ResultRoot + "/TrialSummary")[0];
            // bool.Parse accepts "True" or "False" in any case with surrounding whitespace; any
            // other text throws FormatException.
            return bool.Parse(node["Pass"].InnerText);
        }

        /// <summary>
        /// Return the min spec value for the USB and PCIe DPTX tests (returns NaN instead of null because of XML)
        /// </summary>
        /// <returns>Min spec value</returns>
        private double GetMinSpecUSB()
        {
            // Takes the text after the last '(' and removes ')', so "VALUE (>0.5)" leaves ">0.5"
            // and then "0.5"; without a '(' the whole descriptor is used.
            try
            {
                XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

                string s = titleHeader["ShortTestDescriptor"].InnerText;

                String[] elements = s.Split('(');
                s = elements[elements.Length - 1];
                s = s.Replace(")", "");

                // Only a ">" marks a minimum; any other bracket content returns NaN.
                if (s.Contains(">"))
                {
                    s = s = s.Replace(">", "");
                    VFValue val = new VFValue(0.0, UnitType.NoUnit);
                    val.FromString(s);
                    return val.Value;
                }
                else
                {
                    return double.NaN;
                }
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
                return double.NaN;
            }
        }

        /// <summary>
        /// Return the max spec value for the USB and PCIe DPTX tests (returns NaN instead of null because of XML)
        /// </summary>
        /// <returns>Max spec value</returns>
        private double GetMaxSpecUSB()
        {
            // Same bracket parsing as GetMinSpecUSB, but a "<" marks the limit, so "(<1.2)" yields
            // 1.2.
            try
            {
                XmlNode titleHeader = m_doc.SelectNodes(m_ResultRoot + "/TestDescription")[0];

                string s = titleHeader["ShortTestDescriptor"].InnerText;

                String[] elements = s.Split('(');
                s = elements[elements.Length - 1];
                s = s.Replace(")", "");

                if (s.Contains("<"))
                {
                    s = s = s.Replace("<", "");
                    VFValue val = new VFValue(0.0, UnitType.NoUnit);
                    val.FromString(s);
                    return val.Value;
                }
                else
                {
                    return double.NaN;
                }
            }
            catch (XmlException e)
            {
                Log(VFLogSeverityTypeE.Critical, "XML Error: " + e.Message);
                return double.NaN;
            }
        }

        /// <summary>
        /// Check if a given entry contains a number. Returns true if an actual number is found
        /// </summary>
        /// <param name="entry">Current string entry in string</param>
        private bool ContainsNumber(string entry)
        {

            // Only the ASCII digits 0 to 9 count, so a token such as "VALUE" or "INF" is not
            // treated as numeric.
            if (entry.Contains("0") || entry.Contains("1") ||
                entry.Contains("2") || entry.Contains("3") || entry.Contains("4")
                || entry.Contains("5") || entry.Contains("6") || entry.Contains("7") ||
                entry.Contains("8") || entry.Contains("9"))
            { return true; }
            else return false;
        }

        internal string[,] GetMultiTestResultsTestResults(string columnName)
        {
            // Builds one row for each Result in the report: the summary descriptor and the summary
            // value with unit suffixes stripped.
            XmlNodeList xn_results = m_doc.SelectNodes("/ComplianceReporter/TestResults/Result");
            string[,] arr = new string[xn_results.Count,2];
            for (int i = 0; i < xn_results.Count; i++)
            {
                XmlNode xn_result = xn_results[i];
                // SelectSingleNode returns null when a Result has no TrialSummary, and the
                // InnerText read below then throws.
                XmlNode trialDescriptor = xn_result.SelectSingleNode("TrialSummary/SummaryActualDescriptor");
                XmlNode trialValue = xn_result.SelectSingleNode("TrialSummary/SummaryActualValue");
                arr[i, 0] = trialDescriptor.InnerText;
                arr[i, 1] = ConvertStrangeUnits(trialValue.InnerText);
            }
            return arr;
        }

        internal string[] GetMultiTestResultsImageFiles()
        {
            List<String> image_list = new List<string>();
            // For each Result, takes the IMAGE_SUMMARY tables of its last TrialSummaryTables group
            // and appends the second-column names of their rows, so the files of all results end
            // up in one array in document order.
            XmlNodeList xn_results = m_doc.SelectNodes("/ComplianceReporter/TestResults/Result");
            foreach (XmlNode xn_result in xn_results)
            {
                string rootPath = "TrialSummaryTables[last()]/TrialSummaryTable[@Type='IMAGE_SUMMARY']";
                XmlNodeList summaryTables = xn_result.SelectNodes(rootPath);
                foreach (XmlNode summaryTable in summaryTables)
                {
                    XmlNodeList rows = summaryTable.SelectNodes("Rows/child::*");
                    foreach (XmlNode row in rows)
                    {
                        String imageFile = row.SelectNodes("Columns/Column[2]/Name")[0].InnerText;
                        image_list.Add(imageFile);
                    }
                }
            }            
            return image_list.ToArray();
        }
    }

}
