using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using System.Drawing;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// This class is responsible for generating the Html content for the current VFTableData procedure.
    /// </summary>
    public class VFTableDataHtmlConverter
    {
        // Path to store the graph file.
        private string m_GraphImgPath = "";
        // Relative path to store the graph file.
        private string m_GraphImgRelativePath = "";

        // The procedure name.
        private string m_ProcedureName = "";

        // The procedure Html content.
        private string m_HeaderHtml = "";
        /// <summary>
        /// Each fragment stays empty until Render fills it, so reading a property before Render
        /// yields "".
        /// </summary>
        private string m_TitleHtml = "";
        private string m_SubtitleHtml = "";
        private string m_ParamTableHtml = "";
        private string m_GraphHtml = "";
        private string m_ImagesHtml = "";
        private string m_ResultsTableHtml = "";

        /// <summary>
        /// Source procedure whose parameters, columns, colours and images are turned into HTML.
        /// </summary>
        private VFTableData m_TableData;

        // Store the procedure Html content.
        public string HeaderHtml
        {
            get
            {
                return m_HeaderHtml;
            }
        }

        public string TitleHtml
        {
            get
            {
                return m_TitleHtml;
            }
        }

        public string SubTitleHtml
        {
            get
            {
                return m_SubtitleHtml;
            }
        }

        public string ParamTableHtml
        {
            get
            {
                return m_ParamTableHtml;
            }
        }

        public string GraphHtml
        {
            get
            {
                return m_GraphHtml;
            }
        }

        public string ImagesHtml
        {
            get
            {
                return m_ImagesHtml;
            }
        }

        public string ResultsTableHtml
        {
            get
            {
                return m_ResultsTableHtml;
            }
        }

        // Previously generated and stored images.
        private bool m_AutoSave;
        /// <summary>
        /// Last graph image built by Render, kept for callers besides being saved to disk.
        /// </summary>
        private Image m_Graph;
        /// <summary>
        /// Null until a procedure with attached images is rendered.
        /// </summary>
        private List<Image> m_Images;

        /// <summary>
        /// Both arguments are required; procedureName prefixes every saved image filename.
        /// </summary>
        public VFTableDataHtmlConverter(VFTableData tableData, string procedureName)
        {
            if (tableData == null)
            {
                throw new Exception("Invalid VFTableData!");
            }
            if (procedureName == null || procedureName == "")
            {
                throw new Exception("Invalid procedure name!");
            }
            m_TableData = tableData;
            m_ProcedureName = procedureName;
        }

        public Image Graph
        {
            get
            {
                return m_Graph;
            }
        }

        public List<Image> Images
        {
            get
            {
                return m_Images;
            }
        }

        /// <summary>
        /// The absolute path is where images are saved and must already exist; the relative path is
        /// what the img src uses.
        /// </summary>
        public void SetGraphImgPath(string absolutePath, string relativePath, bool autoSave)
        {
            if (absolutePath == null || absolutePath == "")
            {
                throw new Exception("The graph and images path is not valid!");
            }
            if (Directory.Exists(absolutePath) == false)
            {
                throw new Exception("The graph and images path does not exist!");
            }
            // Images are saved by native GDI+, which takes no '\' separators on Linux.
            m_GraphImgPath = absolutePath.Replace('\\', Path.DirectorySeparatorChar);
            m_GraphImgRelativePath = relativePath;
            m_AutoSave = autoSave;
        }

        /////////////////////////////////////
        // Internal functions

        // Build titles Html.
        private void BuildTitlesHtml()
        {
            // Build the header.
            m_HeaderHtml = (string)m_TableData.ParameterHashTable["<Header>"] + "\t" + (string)m_TableData.ParameterHashTable["<Footer>"];
            // Build the Title.
            if (m_TableData.Title != null)
            {
                // When Title is null the previous value, "" at first, is kept.
                m_TitleHtml = m_TableData.Title;
            }
            // Build the Subtitle.
            if (m_TableData.SubTitle != null)
            {
                m_SubtitleHtml = m_TableData.SubTitle;
            }
        }

        // Builds the Html to insert into the template for this procedure.
        private void BuildGraphHtml()
        {
            // Stores the graph (if needed).
            if (m_TableData.UseGraph == true)
            {
                // Generates the graph Html content.
                StringWriter graphHtml = new StringWriter();
                using (HtmlTextWriter writer = new HtmlTextWriter(graphHtml))
                {
                    // Begin to write Html.
                    writer.BeginRender();

                    // The graph needs to be build using ZedGraph.
                    VFGraphZedGraph graph = new VFGraphZedGraph(m_TableData.Graph);
                    m_Graph = graph.GetImage();

                    // Filenames are unique only per procedure name, so two procedures with the
                    // same name overwrite each other's graph.
                    string filename = m_ProcedureName + "_Graph.png";
                    if (m_AutoSave == true)
                    {
                        // Saved without an explicit format argument; the ".png" name does not set
                        // the encoding.
                        m_Graph.Save(Path.Combine(m_GraphImgPath, filename));
                    }
                    // The src uses a backslash separator, e.g. "run_files\\P1_Graph.png".
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, string.Format("{0}\\{1}", m_GraphImgRelativePath, filename));
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    // Finalize the writer.
                    writer.EndRender();
                }
                m_GraphHtml = graphHtml.ToString();
            }
            // Stores an empty string.
            else
            {
                m_GraphHtml = "";
            }
        }

        // Builds the Html to insert into the template for this procedure.
        private void BuildImagesHtml()
        {
            // Store the images (if any).
            if (m_TableData.NumberOfFilenamesInList() != 0)
            {
                // A new list is made on each Render, so earlier images are not reused.
                m_Images = new List<Image>();

                // Generates the images Html content.
                StringWriter imagesHtml = new StringWriter();
                using (HtmlTextWriter writer = new HtmlTextWriter(imagesHtml))
                {
                    // Begin to write Html.
                    writer.BeginRender();

                    // Iterate through all the images.
                    for (int i = 0; i < m_TableData.NumberOfFilenamesInList(); i++)
                    {
                        string filename = m_TableData.GetImageFilenameAt(i);

                        // The images are already in PNG format.
                        Bitmap image = new Bitmap(filename);
                        m_Images.Add(image);
                        // Index i keeps the saved names distinct, e.g. "P1_Img0.png",
                        // "P1_Img1.png".
                        string fileName = m_ProcedureName + "_Img" + i.ToString() + ".png";

                        if (m_AutoSave == true)
                        {
                            image.Save(Path.Combine(m_GraphImgPath, fileName));
                        }
                        writer.AddAttribute(HtmlTextWriterAttribute.Src, string.Format("{0}\\{1}", m_GraphImgRelativePath, fileName));
                        writer.RenderBeginTag(HtmlTextWriterTag.Img);
                        writer.RenderEndTag();
                    }
                    // Finalize the writer.
                    writer.EndRender();

                    m_ImagesHtml = imagesHtml.ToString();
                }
            }
            // There is no image to generate.
            else
            {
                m_ImagesHtml = "";
            }
        }

        // Builds the Html to insert into the template for this procedure.
        private void BuildParamTableHtml()
        {
            // Generate the parameters Html table.
            StringWriter paramTableHtml = new StringWriter();
            using (HtmlTextWriter writer = new HtmlTextWriter(paramTableHtml))
            {
                // Begin to write Html.
                writer.BeginRender();

                // Write the parameters.
                if (m_TableData.ParameterNameList.Count > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "parameters");
                    writer.RenderBeginTag(HtmlTextWriterTag.Table);
                    // Iterate between the parameters.
                    foreach (string item in m_TableData.ParameterNameList)
                    {
                        // Ignore the header and footer information.
                        if (item == "<Header>" || item == "<Footer>")
                        {
                            // These two entries are shown in the header by BuildTitlesHtml instead
                            // of as table rows.
                            continue;
                        }
                        writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                        // td1 - name
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.WriteEncodedText(item);
                        writer.RenderEndTag();
                        // td2 - value
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        // Single quotes are stripped from the value before encoding; a parameter
                        // without a table entry makes the cast null and Replace throws.
                        writer.WriteEncodedText(((string)m_TableData.ParameterHashTable[item]).Replace("'", ""));
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();
                }
                // Finalize the writer.
                writer.EndRender();
            }
            // With no parameters the fragment holds no table at all.
            m_ParamTableHtml = paramTableHtml.ToString();
        }

        // Checks the iteration table for special entry types.
        // IE: Column.EntryType.HYPERLINK: procedure jump hyperlink.
        // IE: Column.EntryType.NUMBER: formats the number.
        // IE: Column.EntryType.TEXT: writes the text.
        private void BuildResultsTableHtml()
        {
            // Generate the results Html table.
            StringWriter resultsTableHtml = new StringWriter();
            using (HtmlTextWriter writer = new HtmlTextWriter(resultsTableHtml))
            {
                // Begin to write Html.
                writer.BeginRender();

                writer.AddAttribute(HtmlTextWriterAttribute.Class, "result");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                // This class attribute is queued but consumed by the first tag rendered next, the
                // header row.
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "centered");

                // Add the labels titles.
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (VFColumnData columnInfo in m_TableData.ColumnList)
                {
                    // Set a width for each column based on the displayed character limit.
                    // Char limit * x px.
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, (columnInfo.DisplayedCharactersLimit * 8).ToString() + "px");
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(columnInfo.Label);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();

                // Runs across all cells of every row, so the colour list is indexed per cell in
                // row-major order, not per column.
                int color = 0;

                // Find the biggest column.
                int maxElements = GetMaxTableElements();
                for (int i = 0; i < maxElements; i++)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    // Add all the columns of the current line.
                    for (int j = 0; j < m_TableData.ColumnList.Count; j++)
                    {
                        // Store column info.
                        VFColumnData column = (VFColumnData)m_TableData.ColumnList[j];
                        // Clean color string.
                        string htmlColor = "";
                        // There's a color that should be used for this column.
                        if (m_TableData.ColourList.Count > 0 && m_TableData.ColourList.Count > color)
                        {
                            // Get the actual color.
                            int totalColor = (int)m_TableData.ColourList[color];

                            // Convert from the hexadecimal format.
                            int R = (255 & totalColor);
                            // The int holds red in the low byte, then green, then blue, e.g.
                            // 0x0000FF gives "#FF0000".
                            int G = (255 & (totalColor >> 8));
                            int B = (255 & (totalColor >> 16));
                            // Build the string in the right format.
                            htmlColor = "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
                        }

                        // Table does not have any info for the current line.
                        if (column.EntryList.Count <= i)
                        {
                            // Just add an empty field and continue to the next one.
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);
                            // Missing cells still advance the colour index below, so colours stay
                            // aligned with cell positions.
                            writer.RenderEndTag();
                        }
                        // Check if the current position has an information.
                        else
                        {
                            // Write the background color Html style tag.
                            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, htmlColor);
                            writer.RenderBeginTag(HtmlTextWriterTag.Td);

                            // Check if it's a text
                            if (column.EntryType == ColumnEntryType.String || column.EntryType == ColumnEntryType.Link)
                            {
                                // AKA it's a hyperlink (for exemple jumping within workbook)
                                string textValue = (string)column.EntryList[i];
                                // Verify if its a hyperlink.
                                if (textValue.Contains("HYPERLINK"))
                                {
                                    // Cleans the hyperlink.
                                    string[] cleanedHyperlink = CleanHyperlink(textValue);
                                    // Write the Html.
                                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");
                                    // The target becomes a ShowOnly argument, so it must equal a
                                    // procedure id in the workbook.
                                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "ShowOnly('" + cleanedHyperlink[0] + "')");
                                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                                    writer.Write(cleanedHyperlink[1]);
                                    writer.RenderEndTag();
                                }
                                else
                                {
                                    // Formatting when the string contains a new line.
                                    textValue = textValue.Replace("\n", "<br/>");
                                    // Written unencoded so the inserted <br/> stays markup; any
                                    // other HTML in the text passes through too.
                                    writer.Write(textValue);
                                }
                            }
                            else if (column.EntryType == ColumnEntryType.Number)
                            {
                                double multiplier = column.Multiplier;
                                double precision = column.DisplayedPrecision;
                                // Only the displayed value is scaled; the checks below use the
                                // unscaled entry.
                                double value = (double)(column.EntryList[i]) * multiplier;
                                VFValue parameter = new VFValue((double)(column.EntryList[i]), UnitType.Ratio);

                                double result = parameter.Value;
                                if (result.Equals(VFNumber.NotApplicable) || result.Equals(VFNumber.Invalid) || parameter.Value.Equals(VFNumber.EmptyString))
                                {
                                    writer.WriteEncodedText(parameter.ToString());
                                }
                                else
                                {
                                    // Check if the format is exponential.
                                    if (column.Unit == 17)
                                    {
                                        writer.WriteEncodedText(value.ToString("E3"));
                                    }
                                    else
                                    {
                                        // The precision is a double; "F" plus its text works only
                                        // for whole values, e.g. 2 gives "F2".
                                        writer.WriteEncodedText(value.ToString("F" + (precision).ToString()));
                                    }
                                }
                            }
                            else if (column.EntryType == ColumnEntryType.TextArea)
                            {
                                // Send it to the table direct.
                                string paragraphValue = (string)column.EntryList[i];
                                writer.Write(paragraphValue);
                            }
                            else
                            {
                                // Unknown entry types stop the whole workbook build rather than
                                // leave a blank cell.
                                throw new Exception("EntryType not defined! Please add the required code to generate the HTML for this EntryType!");
                            }
                            writer.RenderEndTag();
                        }
                        // Iterate on color.
                        color++;
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                // Finalize the writer.
                writer.EndRender();
            }
            m_ResultsTableHtml = resultsTableHtml.ToString();
        }

        // Iterates through all rows and columns of the table and return the biggest ListEntries size.
        private int GetMaxTableElements()
        {
            int max = 0;
            foreach (VFColumnData item in m_TableData.ColumnList)
            {
                // Looks each column up again by name; a name missing from ColumnHashTable gives
                // null and throws.
                VFColumnData column = (VFColumnData)m_TableData.ColumnHashTable[item.Name];
                if (max < column.EntryList.Count)
                {
                    max = column.EntryList.Count;
                }
            }
            return max;
        }

        // Hyperlink cleaner.
        private string[] CleanHyperlink(string hyperLinkValue)
        {
            string[] cleanedStringArray = { "", "" };
            // Split at the first comma only, as in a spreadsheet
            // HYPERLINK("file#Target!A1","Title") formula; the title may hold further commas.
            string[] pieces = hyperLinkValue.Split(new[] { ',' }, 2);
            if (pieces.Length == 2)
            {
                // Cleans the user space portion out, leaving: hyperlink value
                int userSpace = pieces[0].IndexOf('#');
                if (userSpace != -1)
                {
                    // Keeps the part after '#', which becomes the procedure id.
                    cleanedStringArray[0] = pieces[0].Remove(0, userSpace + 1);
                }
                // Cleans the html file reference portion out.
                userSpace = cleanedStringArray[0].IndexOf('!');
                if (userSpace != -1)
                {
                    // Drops the cell reference after '!', e.g. "Target!A1" becomes "Target".
                    cleanedStringArray[0] = cleanedStringArray[0].Remove(userSpace, cleanedStringArray[0].Length - userSpace);
                }
                // Cleans the hyperlink title (2nd portion of the string).
                char[] toTrim = { '"', ')', '\\' };
                // Trims quotes, closing brackets and backslashes from both ends of the title.
                cleanedStringArray[1] = (pieces[1]).Trim(toTrim);
            }
            else
            {
                // Thrown when there is no comma at all.
                throw new Exception("More than two item after a split was not expected!");
            }

            return cleanedStringArray;
        }

        // Public functions
        public void Render()
        {
            // Titles come first and the fragments are independent; the graph and image paths must
            // be set before this call.
            BuildTitlesHtml();
            BuildGraphHtml();
            BuildImagesHtml();
            BuildParamTableHtml();
            BuildResultsTableHtml();
        }

        // Allow this operation after the initialization of the object.
        public void SetProcedureName(string procedureName)
        {
            // Has no checks, unlike the constructor, so an empty name here gives unprefixed image
            // filenames.
            m_ProcedureName = procedureName;
        }
    }
}
