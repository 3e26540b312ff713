/*
 * Builds a summary XML file of forum statistics each time the page loads. Page_Load calls GetData,
 * which streams the statistics file with a reader and, in the same pass, writes a new file. That
 * file holds a single forum element carrying the board name, the board URL and one attribute per
 * recognised statistic element. Finish is called afterwards. The reader and writer are held in
 * fields but used only inside GetData, which sets both back to null when it ends.
 */
using System;
using Galraria.bbs.Kernel;
using System.Xml;
using Galraria.Utils;


namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// Summary description for ForumInfo.
    /// </summary>
    public class ForumInfo : Main
    {
        /// <summary>
        /// Source of the statistics; this page reads it but never changes it.
        /// </summary>
        string filePath="files/localfiles/statistic.xml";
        /// <summary>
        /// Output file, recreated on every request, so earlier contents are overwritten.
        /// </summary>
        string InfofilePath="files/localfiles/ForumInfo.xml";
        XmlTextWriter writer=null;
        XmlTextReader reader=null;
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            GetData();
            Finish();
        }

        private void GetData()
        {
            try
            {
                reader = new XmlTextReader(Fetch.MapPath(filePath));
                // With no resolver, external entities or DTDs referenced by the statistics file
                // are not fetched.
                reader.XmlResolver = null;
                reader.WhitespaceHandling=WhitespaceHandling.None;
                // Positions the reader on the root element, past the XML declaration, so the loop
                // below starts inside the document's content.
                reader.MoveToContent();		
                writer=new XmlTextWriter(Fetch.MapPath(InfofilePath),System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("Galraria");
                writer.WriteStartElement("forum");
                // Attributes go straight onto the open forum element and no child element is ever
                // written, which keeps every later WriteStartAttribute call valid.
                writer.WriteStartAttribute("Type","");
                writer.WriteString(Config.Settings["bbsName"].ToString());
                writer.WriteEndAttribute();

                writer.WriteStartAttribute("URL","");
                writer.WriteString(Config.Settings["bbsurl"].ToString());
                writer.WriteEndAttribute();

                // Elements are matched by name at any depth, and attributes appear in the order
                // their elements occur in the source. Names not listed are ignored, so a missing
                // statistic yields no attribute at all.
                while(reader.Read())
                {
                    switch (reader.Name)
                    {
                        case "MaxOnlines":
                            writer.WriteStartAttribute("OnLine","");
                            // ReadString returns the element's text, or an empty string for an
                            // empty element, and leaves the reader on the end tag; the next Read
                            // steps past it.
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute(); 
                            break;
                        case "Users":
                            writer.WriteStartAttribute("Users","");
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute();
                            break;
                        case "Topics":
                            writer.WriteStartAttribute("Topics","");
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute();
                            break;
                        case "Replies":
                            writer.WriteStartAttribute("Replies","");
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute();
                            break;
                        case "TodayTopics":
                            writer.WriteStartAttribute("TodayTopics","");
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute();
                            break;
                        case "YestodayTopics":
                            writer.WriteStartAttribute("YestodayTopics","");
                            writer.WriteString(reader.ReadString().ToString());
                            writer.WriteEndAttribute();
                            break;
                    }
                }
                // Only the forum element is ended here; the Galraria root is still open when Close
                // runs.
                writer.WriteEndElement();
                writer.Close();
            }
            finally
            {
                // The reader is closed even when reading or writing throws.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                writer=null;
            }
        }
    }
}
