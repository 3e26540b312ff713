/*
 * Loads the stats XML file into a DataSet, keeping it in the cache under "stats" with a file
 * dependency so edits to the file force a reload; returns null when nothing loads.
 */
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using System.Web.Caching;
using Galraria.Utils;



namespace Galraria.bbs.Handlers
{
	public class StatsHandler
	{
		static string xmlPath { get { return Fetch.MapPath("files/localfiles/stats.xml"); } }
		public static DataSet Stats
        {
			get
			{
				DataSet objDs=new DataSet();
				if (File.Exists(xmlPath))
				{
                    XmlTextReader reader = new XmlTextReader(xmlPath);

                    while (reader.Read())
                    {
						if (reader.NodeType == XmlNodeType.Element)
						{
                            switch (reader.Name)
							{
							case "Profile":
                                Encoding.UTF8.GetBytes(reader.Value);
								break;
							}
						}
					}
					reader.Close();
					// On a cache miss the schema is read first, so that ReadXml with IgnoreSchema
					// has tables to fill.
					if (Caching.Get("stats")==null)
					{
						objDs.ReadXmlSchema(xmlPath);
						foreach(DataTable tble in objDs.Tables)
						{
							// BeginLoadData suspends constraints and notifications until
							// EndLoadData runs after the rows are read.
							tble.BeginLoadData();
						}

						objDs.ReadXml(xmlPath, XmlReadMode.IgnoreSchema);
						foreach(DataTable tble in objDs.Tables)
						{
							tble.EndLoadData();
						}
						// The CacheDependency drops this entry whenever the file changes.
						Caching.Set("stats", objDs, new CacheDependency(xmlPath));
					}
					else
					{
						objDs=(DataSet)Caching.Get("stats");
					}
				}
				// A missing file leaves the DataSet with no tables, so callers get null.
				if (objDs.Tables.Count>0)
				{
					return objDs;
				}
				else
				{
					return null;
				}	
			}
		}
	}
}
