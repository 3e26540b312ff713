/*
 * Renders a select of all boards in tree order, indented by depth, with an all-boards option of -1
 * first. The option whose id string equals SelectedValue is marked selected.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Controls
{
	/// <summary>
	/// 版面下拉框 (name 为控件 ID), -1 为所有版面; SelectedValue 为选中的版面号
	/// </summary>
	public class BoardSelect : WebControl
	{
		private string _selectedValue = "-1";

		public BoardSelect() : base(HtmlTextWriterTag.Select)
		{
		}

		public string SelectedValue
		{
			get { return _selectedValue; }
			set { _selectedValue = value; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The name is UniqueID, so the posted value arrives under the control's unique id.
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			base.AddAttributesToRender(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write("<option value=\"-1\">所有版面</option>");
			// Sorting by rootid then Orders keeps each board under its parent.
			DataTable dt = Connection.Current.GetDataTable("select boardid, boardtype, depth from " + Fetch.TablePrefix + "board order by rootid, Orders asc");
			foreach (DataRow dr in dt.Rows)
			{
				string depthStr = "";
				// Each depth level adds one full-width space, so a depth-2 board shows as two
				// spaces, then |－ and its name.
				for (int i = 0; i < (int)dr["depth"]; i++)
				{
					depthStr += "　";
				}
				string id = dr["boardid"].ToString();
				// Board ids and SelectedValue are compared as strings.
				writer.Write("<option value=\"" + id + "\"" + (id == _selectedValue ? " selected=\"selected\"" : "") + ">" + depthStr + "|－" + HttpUtility.HtmlEncode(dr["boardtype"].ToString()) + "</option>");
			}
		}
	}
}
