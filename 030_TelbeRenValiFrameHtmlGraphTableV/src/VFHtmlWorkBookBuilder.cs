using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// This class is responsible for building the workbook Html file (Full page view mode).
    /// </summary>
    /// Based on the workbook file already present.
    public class VFHtmlWorkBookBuilder : VFObject
    {
        // Used to store the workbook files path.
        private string m_WorkBookName;
        private string m_WorkBookDir;
        private string m_WorkBookPath;
        private string m_WorkBookTemplateHolder;
        private string m_ProcedureTemplateHolder;

        // The procedures list.
        private VFObjectList m_TableDataList;

        // Stores the Procedures Html.
        private string m_ProceduresHtml;
        // Stores the WorkBook menu Html.
        private string m_WorkBookMenuHtml;

        #region Filenames
        private const string StyleSheet = "StyleSheet.css";
        private const string WorkBookTemplate = "WorkBookTemplate.html";
        private const string ProcedureTemplate = "ProcedureTemplate.html";
        private const string JavaScript = "jscript.js";
        private const string Logo1 = "logo1.png";
        private const string Logo2 = "logo2.png";
        #endregion

        /////////////////////////////////////
        // Public functions
        public VFHtmlWorkBookBuilder(VFObjectList tableDataList, string workbook)
            : base("VFHtmlWorkBookBuilder")
        {
            // Can't proceed.
            if (tableDataList == null || tableDataList.Count == 0)
                return;

            // Can't proceed.
            if (workbook == null || workbook == "")
                return;

            // The object list.
            m_TableDataList = tableDataList;

            // Splits the complete path, to form a path without the filename.
            int lastSeperator = workbook.LastIndexOf("\\");
            // Without a backslash lastSeperator is -1 and Remove throws, so workbook must hold a
            // directory part, e.g. "C:\\out\\run.html" gives "C:\\out".
            m_WorkBookPath = workbook.Remove(lastSeperator, workbook.Length - lastSeperator);

            // Store the filename.
            m_WorkBookName = workbook.Substring(lastSeperator + 1, workbook.Length - (lastSeperator + 1));

            // Remove .html from name.
            if (m_WorkBookName.EndsWith(".html"))
            {
                // Replace strips every ".html" in the name, not only the suffix, so "a.html.html"
                // gives directory "a_files".
                m_WorkBookDir = m_WorkBookName.Replace(".html", "") + "_files";
            }
            // Or add _files to directory name.
            else
            {
                // A name without the extension gets one, so "run" is saved as "run.html" beside
                // the folder "run_files".
                m_WorkBookDir = m_WorkBookName + "_files";
                m_WorkBookName = m_WorkBookName + ".html";
            }

            // Create the workbook directory.
            try
            {
                // Create the directory to store all the workbook files.
                DirectoryInfo di = Directory.CreateDirectory(string.Format("{0}\\{1}", m_WorkBookPath, m_WorkBookDir));
                // Directory could not be created.
                if (di.Exists == false)
                {
                    // Returning here leaves the support files uncopied; SaveWorkBook still runs
                    // later and only fails when it writes into the folder.
                    Log(VFLogSeverityTypeE.Critical, "Could not create the workbook directory!");
                    return;
                }

                // Copy the stylesheet to files folder.
                File.Copy(string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root", ""), StyleSheet), string.Format("{0}\\{1}\\{2}", m_WorkBookPath, m_WorkBookDir, StyleSheet), true);
                // Same for JS and logos images.
                File.Copy(string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root", ""), JavaScript), string.Format("{0}\\{1}\\{2}", m_WorkBookPath, m_WorkBookDir, JavaScript), true);
                // Existing copies are overwritten so a rebuilt workbook always carries the current
                // installation files.
                File.Copy(string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root", ""), Logo1), string.Format("{0}\\{1}\\{2}", m_WorkBookPath, m_WorkBookDir, Logo1), true);
                File.Copy(string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root", ""), Logo2), string.Format("{0}\\{1}\\{2}", m_WorkBookPath, m_WorkBookDir, Logo2), true);
            }
            catch (Exception e)
            {
                // Any failure during directory creation or copying is logged and swallowed, so a
                // constructed builder may lack its support files.
                this.Log(VFLogSeverityTypeE.Critical, e.Message);
                return;
            }
        }

        // Stores the workbook in the given directory.
        // Iterates through the table data list, and stores the individual procedures available.
        public void SaveWorkBook()
        {
            // Load the workbook and the procedure template.
            LoadWorkBookTemplate();
            // Both templates must be loaded before BuildHtml, which reads
            // m_ProcedureTemplateHolder for every procedure.
            LoadProcedureTemplate();
            // Build the Html.
            BuildHtml();
            // Store the html files.
            StoreWorkBook();
        }

        /////////////////////////////////////
        // Internal functions

        // Iterates through the table data and builds the html file content.
        private void BuildHtml()
        {
            // Reset the html holder.
            m_ProceduresHtml = "";
            // Stream of proceduresHtml.
            using (StringWriter proceduresHtml = new StringWriter())
            {
                // Write the procedures Html and the procedures menu Html.
                using (HtmlTextWriter writer = new HtmlTextWriter(proceduresHtml))
                {
                    // Begin to write Html.
                    writer.BeginRender();

                    #region Procedures Menu
                    // Begin the list.
                    writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                    // Create a link for each items in the list.
                    foreach (VFTableData item in m_TableDataList)
                    {
                        // Li.
                        writer.RenderBeginTag(HtmlTextWriterTag.Li);
                        // Add the attributes to the juscript:void.
                        writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");
                        // The procedure name is put into the script text as it stands, and must
                        // match the div id written in BuildProcedureHtml for ShowOnly to find it.
                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "ShowOnly('" + item.Name + "')");
                        // Acnhor in the Li.
                        writer.RenderBeginTag(HtmlTextWriterTag.A);
                        // The text pointed by the acnhor.
                        writer.WriteEncodedText(item.Name);
                        // Closes the anchor; the next RenderEndTag closes the list item.
                        writer.RenderEndTag();
                        writer.RenderEndTag();
                        // Store the current procedure Html.
                        BuildProcedureHtml(item);
                    }
                    writer.RenderEndTag();
                    #endregion

                    // Finalize the writer.
                    writer.EndRender();
                }
                // Store the Html part.
                m_WorkBookMenuHtml = proceduresHtml.ToString();
            }
        }

        // Load workbook template from installation directory.
        // Checks the content of the templates for required fields.
        private void LoadWorkBookTemplate()
        {
            // Path.
            string inFile = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root"), WorkBookTemplate);

            // Can't load the template file.
            if (File.Exists(inFile) == false)
            {
                // Thrown rather than logged, so SaveWorkBook stops before anything is written.
                throw new Exception("The WorkBook template was not found on the installation directory!");
            }
            else
            {
                // Load the template file.
                using (StreamReader reader = new StreamReader(inFile))
                {
                    // The whole template is kept in memory and all placeholders are replaced on
                    // that copy in StoreWorkBook.
                    m_WorkBookTemplateHolder = reader.ReadToEnd();
                }
                // Template can't be empty.
                if (m_WorkBookTemplateHolder == string.Empty)
                {
                    throw new Exception("Empty WorkBook template!");
                }
                // Validate the workbook template.
                CheckWorkBookTemplate();
            }
        }

        // Used to check invalid templates for the workbook.
        // Especially when the user is building up a new customized version.
        private void CheckWorkBookTemplate()
        {
            // The logo markers are not required, so a template may leave the logos out.
            string[] criticalFields = { "[FIRSTPROCEDUREID]", "[HEADTITLE]", "[JAVASCRIPT]",
                                        "[STYLESHEET]", "[PROCEDUREMENU]", "[PROCEDURES]" };

            foreach (string item in criticalFields)
            {
                if (m_WorkBookTemplateHolder.Contains(item) == false)
                {
                    // Stops on the first missing field without naming it.
                    throw new Exception("Invalid WorkBook template!");
                }
            }
        }

        // Load procedure template from installation directory.
        private void LoadProcedureTemplate()
        {
            // Path.
            string inFile = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root"), ProcedureTemplate);

            // Can't load the template file.
            if (File.Exists(inFile) == false)
            {
                // This message names the WorkBook template although the missing file is the
                // procedure template.
                throw new Exception("The WorkBook template was not found on the installation directory!");
            }
            else
            {
                // Load the template file.
                using (StreamReader reader = new StreamReader(inFile))
                {
                    m_ProcedureTemplateHolder = reader.ReadToEnd();
                }
                // Template can't be empty.
                if (m_ProcedureTemplateHolder == string.Empty)
                {
                    throw new Exception("Empty Procedure template!");
                }
                // Keep only what is inside the body tag.
                int lastSeperator = m_ProcedureTemplateHolder.IndexOf("<body>");
                // The 6 skips the length of "<body>"; a template without that tag makes IndexOf
                // return -1 and keeps the whole text from index 5 on.
                m_ProcedureTemplateHolder = m_ProcedureTemplateHolder.Remove(0, lastSeperator + 6);
                lastSeperator = m_ProcedureTemplateHolder.IndexOf("</body>");
                // A template without "</body>" makes Remove throw on index -1.
                m_ProcedureTemplateHolder = m_ProcedureTemplateHolder.Remove(lastSeperator, m_ProcedureTemplateHolder.Length - lastSeperator);
            }
        }

        // Builds the Procedure html portion.
        private void BuildProcedureHtml(VFTableData tableData)
        {
            // Generate the procedure Html.
            VFTableDataHtmlConverter htmlConverter = new VFTableDataHtmlConverter(tableData, tableData.NameWithoutSpecialCharacters);
            // Set the graph and the images path.
            htmlConverter.SetGraphImgPath(string.Format("{0}\\{1}", m_WorkBookPath, m_WorkBookDir), m_WorkBookDir, true);
            // Build the full Html.
            htmlConverter.Render();

            // Build this procedure content from the template.
            string proceduresHtml = m_ProcedureTemplateHolder.ToString();
            // Placeholders are replaced on the body fragment only, so a marker written outside
            // <body> in the procedure template is dropped.
            proceduresHtml = proceduresHtml.Replace("[HEADER]", htmlConverter.HeaderHtml);
            proceduresHtml = proceduresHtml.Replace("[TITLE]", htmlConverter.TitleHtml);
            proceduresHtml = proceduresHtml.Replace("[SUBTITLE]", htmlConverter.SubTitleHtml);
            proceduresHtml = proceduresHtml.Replace("[GRAPH]", htmlConverter.GraphHtml);
            proceduresHtml = proceduresHtml.Replace("[IMAGES]", htmlConverter.ImagesHtml);
            proceduresHtml = proceduresHtml.Replace("[PARAMETERSTABLE]", htmlConverter.ParamTableHtml);
            proceduresHtml = proceduresHtml.Replace("[RESULTSTABLE]", htmlConverter.ResultsTableHtml);

            using (StringWriter buffer = new StringWriter())
            {
                // Write the procedures Html.
                using (HtmlTextWriter writer = new HtmlTextWriter(buffer))
                {
                    // Begin to write Html.
                    writer.BeginRender();
                    // Write the div's procedures.
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "procedure");
                    // The raw name becomes the id, matching the ShowOnly argument in the menu and
                    // the [FIRSTPROCEDUREID] value.
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, tableData.Name);
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    // The filled template is written unencoded, since it already holds HTML.
                    writer.Write(proceduresHtml);
                    // Write the div's hr.
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "procfooter");
                    // The hr closes before the div, so each procedure ends with its own footer
                    // rule inside its div.
                    writer.RenderBeginTag(HtmlTextWriterTag.Hr);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                    // Finalize the writer.
                    writer.EndRender();
                }
                // Store the Html part.
                m_ProceduresHtml += buffer.ToString();
            }
        }

        // Store the built html files.
        // The main one plus the required replacement on the workbook template file.
        private void StoreWorkBook()
        {
            // Replace the required fields.
            string workBookHtml = m_WorkBookTemplateHolder.ToString();
            // The first procedure in the list is the one the template shows first; the constructor
            // requires the list to be non-empty.
            workBookHtml = workBookHtml.Replace("[FIRSTPROCEDUREID]", (m_TableDataList[0] as VFTableData).Name);
            // Same Replace as in the constructor, so "run.html" gives the page title "run".
            workBookHtml = workBookHtml.Replace("[HEADTITLE]", m_WorkBookName.Replace(".html", ""));
            // The paths are relative to the workbook file, so the workbook and its _files folder
            // have to be moved together.
            workBookHtml = workBookHtml.Replace("[LOGO1]", string.Format(".\\{0}\\{1}", m_WorkBookDir, Logo1));
            workBookHtml = workBookHtml.Replace("[LOGO2]", string.Format(".\\{0}\\{1}", m_WorkBookDir, Logo2));
            workBookHtml = workBookHtml.Replace("[JAVASCRIPT]", string.Format(".\\{0}\\{1}", m_WorkBookDir, JavaScript));
            workBookHtml = workBookHtml.Replace("[STYLESHEET]", string.Format(".\\{0}\\{1}", m_WorkBookDir, StyleSheet));
            // BuildHtml must have run first, otherwise the menu and procedure markers are replaced
            // by nothing.
            workBookHtml = workBookHtml.Replace("[PROCEDUREMENU]", m_WorkBookMenuHtml);
            workBookHtml = workBookHtml.Replace("[PROCEDURES]", m_ProceduresHtml);

            // Path to create the file.
            string outFile = string.Format("{0}\\{1}", m_WorkBookPath, m_WorkBookName);
            // Create the stream.
            using (StreamWriter reader = new StreamWriter(outFile))
            {
                // Write the file content.
                reader.Write(workBookHtml);
            }
        }
    }
}
