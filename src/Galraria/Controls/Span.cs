using System;
using System.Web.UI.WebControls;

namespace Galraria.Controls
{
	/// <summary>
	/// &lt;span&gt; 服务器控件, Text 为其内容
	/// </summary>
	public class Span : Label
	{
	}
}
