/*
 * Renders one XML appinfo element holding the forum version and the processing time and query
 * count that the page sets before rendering.
 */
using System;
using System.Web.UI;
using Galraria.Utils;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Controls
{
	/// <summary>
	/// 无图版 (XML) 的程序信息节点: 版本、页面执行时间与查询次数
	/// </summary>
	public class ArchiverXmlAppInfoNode : Control
	{
		private double _processedTime;
		private int _queries;

		public double ProcessedTime
		{
			// These setters have no getters, so the page sets the values only to feed Render.
			set { _processedTime = value; }
		}

		public int Queries
		{
			set { _queries = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<appinfo version=\"" + Text.HtmlEncode(Property.bbsVersion) + "\" processedtime=\"" + _processedTime + "\" queries=\"" + _queries + "\" />");
		}
	}
}
