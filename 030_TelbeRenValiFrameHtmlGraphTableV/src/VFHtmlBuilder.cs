/*
 * Builds a standalone HTML page from a VFTableData by filling placeholder tags in a template with
 * fragments rendered by VFTableDataHtmlConverter. The constructor runs the whole pipeline once. It
 * names the temp file from the table name and the current time, loads the template from Root and
 * copies the stylesheet into Temp, and checks that every tag is present. It then renders,
 * substitutes the tags and writes the page to Temp. Reload repeats the render, substitution and
 * save into the same file. RelocateToStationTemp renders again for another folder and writes a
 * copy there with its own stylesheet.
 */
using System;
using System.IO;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFHtmlBuilder : VFObject
    {
        #region Variables

        /// <summary>
        /// BuildHtmlFile picks tags by index 0 to 7, so reordering or inserting entries changes
        /// which fragment fills which tag; CheckHtmlTemplateTags requires every entry to be present
        /// in the template.
        /// </summary>
        private readonly string[] m_TagsList = { "[PROCEDURE TITLE]", 
            "[HEADER]", "[TITLE]", "[SUBTITLE]", 
            "[GRAPH]", 
            "[IMAGES]", 
            "[PARAMETERSTABLE]", "[RESULTSTABLE]" };

        private const string StyleSheetName = "StyleSheet.css"; 
        private const string TemplateFileName = "ProcedureTemplate.html";
        
        /// <summary>
        /// Base name without extension, shared by the temp HTML file and the converter; it is set
        /// once in the constructor, so Reload overwrites the same file.
        /// </summary>
        private string m_TempFileName = "";
        /// <summary>
        /// Raw template text that is never modified, so each BuildHtmlFile call finds all tags
        /// again.
        /// </summary>
        private string m_HtmlTemplateContent;
        private string m_HtmlContent;

        private VFTableData      m_TableData;
        private VFTableDataHtmlConverter m_TableDataConverter;

        /// <summary>
        /// Held while SaveInTemp writes; readers that lock the same object do not overlap with the
        /// write.
        /// </summary>
        private object m_FileLock = null;

        #endregion

        public string TempFileLocation 
        {
            get 
            { 
                // Same path SaveInTemp writes to.
                return String.Format("{0}\\{1}.html", VFDirectories.GetDirectory("Temp"), m_TempFileName);
            }
        }

        /// <summary>
        /// With null table data, or a template that is missing or lacks a tag, the constructor logs
        /// and returns early. The converter then stays null and no file is written; Reload and
        /// RelocateToStationTemp then do nothing.
        /// </summary>
        public VFHtmlBuilder(VFTableData tableData, object fileLock) : base("HTML Builder") {
            if (tableData == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Empty VFTableData!");
                return;
            }
            m_TableData = tableData;
            m_FileLock = fileLock;
            DateTime time = DateTime.Now;
            // Time parts are not zero-padded and stop at seconds, e.g. hour 9, minute 5, second 7
            // gives "_9_5_7" at the end; two builders for the same table within one second get the
            // same name.
            m_TempFileName = String.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", m_TableData.NameWithoutSpecialCharacters, time.Day, time.Month, time.Year, time.Hour, time.Minute, time.Second);
            
            // The return value is ignored here; a failed load leaves m_HtmlTemplateContent null,
            // which the tag check below rejects.
            LoadHtmlTemplate();
            if (!CheckHtmlTemplateTags()) {
                Log(VFLogSeverityTypeE.Critical, "The HTML template is corrupted!");
                return;
            }

            
            m_TableDataConverter = new VFTableDataHtmlConverter(m_TableData, m_TempFileName);
 
            // Graph images are pointed at Temp, the folder where the page itself is saved;
            // RelocateToStationTemp repeats this with its own target folder.
            m_TableDataConverter.SetGraphImgPath(VFDirectories.GetDirectory("Temp"), ".\\", true);
            m_TableDataConverter.Render();            

            BuildHtmlFile();
            SaveInTemp();
            
        }
        
        private bool LoadHtmlTemplate()
        {
            // Check of existence of the templete and load it as a string.
            string pathTemplate = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root"), TemplateFileName);
            
            if (!File.Exists(pathTemplate))
            {
                Log(VFLogSeverityTypeE.Critical, "Is not possible to load the HTML template to display the results!");
                return false;                
            }

            string pathCSS = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root"), StyleSheetName);
            // A missing stylesheet also ends the load before the template is read, so the
            // constructor stops just as it does for a missing template.
            if (!File.Exists(pathCSS)) {
                Log(VFLogSeverityTypeE.Warning, "Is not possible to load the HTML style! Formating the results is not possible.");
                return false;
            }

            string newCSS = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Temp"), StyleSheetName);

            
            try
            {
                // The copy in Temp sits beside the page that SaveInTemp writes there.
                File.Copy(pathCSS, newCSS, true); // Is overwriting

                using (StreamReader sr = new StreamReader(pathTemplate)) {
                    m_HtmlTemplateContent = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Exception, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Renders again from the current table data and overwrites the same temp file; it does
        /// nothing unless the constructor got past the tag check.
        /// </summary>
        public void Reload() {
            if (m_TableDataConverter == null) return;
            m_TableDataConverter.Render();            
            BuildHtmlFile();
            SaveInTemp();
        }

        private bool CheckHtmlTemplateTags()
        {
            // Null when LoadHtmlTemplate failed or returned early.
            if (m_HtmlTemplateContent == null) return false;

            foreach( string tag in m_TagsList )
                if (!m_HtmlTemplateContent.Contains(tag)) return false;

            return true;
        }

        private void BuildHtmlFile()
        {
            // String.Replace returns new strings and replaces every occurrence of a tag, so the
            // stored template keeps its tags for the next build.
            m_HtmlContent = m_HtmlTemplateContent.ToString();
            
            // Find each tag and replace each by the corresponding infomration

            // [PROCEDURE TITLE]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[0], m_TableDataConverter.TitleHtml);

            // [HEADER]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[1], m_TableDataConverter.HeaderHtml);

            // [TITLE]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[2], m_TableDataConverter.TitleHtml);

            // [SUBTITLE]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[3], m_TableDataConverter.SubTitleHtml);

            // [GRAPH]            
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[4], m_TableDataConverter.GraphHtml);
            
            // [IMAGES]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[5], m_TableDataConverter.ImagesHtml);

            // [PARAMETERSTABLE]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[6], m_TableDataConverter.ParamTableHtml);

            // [RESULTSTABLE]
            m_HtmlContent = m_HtmlContent.Replace(m_TagsList[7], m_TableDataConverter.ResultsTableHtml);
        }

        private void SaveInTemp() {
            string fileName = String.Format("{0}\\{1}.html", VFDirectories.GetDirectory("Temp"), m_TempFileName);
            try
            {
                // Only this write is locked; the copy that RelocateToStationTemp writes is not.
                lock (m_FileLock) {
                    using (StreamWriter sw = new StreamWriter(fileName)) {
                        sw.Write(m_HtmlContent);                        
                    }
                }
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Exception, ex.ToString());
            }
        }

        /// <summary>
        /// Writes a second copy to the folder part of filePathName, named by its last segment plus
        /// ".html". For example, "D:\\Out\\Run1" gives D:\\Out\\Run1.html, with StyleSheet.css
        /// copied into D:\\Out. A missing folder throws, a failed stylesheet copy is logged and
        /// stops before rendering, and a failed page write is only logged.
        /// </summary>
        public void RelocateToStationTemp(string filePathName)
        {
            if (m_TableDataConverter == null) return;
            string path = GetPath(filePathName);
            string fileName = GetFileName(filePathName);

            if (!Directory.Exists(path)) {
                throw new Exception("The path " + path + " does not exist!");
            }

            string pathCSS = string.Format("{0}\\{1}", path, StyleSheetName);            
            // The stylesheet is taken from Root, not from the copy in Temp.
            string oldCSS = string.Format("{0}\\{1}", VFDirectories.GetDirectory("Root"), StyleSheetName);
            try
            {
                File.Copy(oldCSS, pathCSS, true); // Is overwriting
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Exception, ex.ToString());
                return;
            }

            // Name and image folder are set before Render, which produces the fragments that
            // BuildHtmlFile reads.
            m_TableDataConverter.SetProcedureName(fileName);

            m_TableDataConverter.SetGraphImgPath(path, ".\\", true);            
            m_TableDataConverter.Render();
            
            BuildHtmlFile();

            try
            {
                using (StreamWriter sw = new StreamWriter(String.Format("{0}\\{1}.html", path, fileName)))
                {
                    sw.Write(m_HtmlContent);                   
                }
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, ex.ToString());
            }
        }

        /// <summary>
        /// Returns everything before the last backslash. With no backslash the whole string comes
        /// back, so GetPath and GetFileName then return the same thing, e.g. "Run1" for both.
        /// </summary>
        private string GetPath(string filePathName)
        {
            if (filePathName == null || filePathName == "") return "";

            int indexPosition = filePathName.LastIndexOf("\\");
            if (indexPosition == -1) return filePathName;

            return filePathName.Remove(indexPosition);
        }

        private string GetFileName(string filePathName)
        {
            if (filePathName == null || filePathName == "") return "";

            int indexPosition = filePathName.LastIndexOf("\\");
            if (indexPosition == -1) return filePathName;

            // Skips the backslash itself: for "D:\\Out\\Run1" index 6 becomes 7, and Substring(7,
            // 4) gives "Run1".
            indexPosition++;
            return filePathName.Substring(indexPosition, filePathName.Length - indexPosition);
        }
    }
}
