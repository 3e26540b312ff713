/*
 * Admin page for editing one user group's title and its pop_strategy, a semicolon-separated list
 * of values. GetGroup runs on every request, loads the row chosen by the id query value and splits
 * pop_strategy into _strategy. On post-back SavePost overwrites each entry from the posted
 * strategyN fields and writes the row back. GetData then binds the entries, labelled with their
 * PopStrategyEnum names where one exists, to the repeater.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 用户组修改页面 (用户组列表的“修改”): 名称与用户组权限 (usergroups.pop_strategy)
	/// </summary>
	public class admin_usergroup_alter : AdminMain
	{
		protected TextBox title;
		protected Repeater list;
		private string[] _strategy;
		private int _id;

		private void GetGroup()
		{
			// A missing or non-numeric id becomes 0.
			_id = IsNumeric(Get("id")) ? int.Parse(Get("id")) : 0;
			DataTable dt = conn.GetDataTable("select title, pop_strategy from " + Fetch.TablePrefix + "usergroups where id=" + _id);
			if(dt.Rows.Count == 0)
				Throw("不存在该用户组");
			if(!IsPostBack)
				title.Text = dt.Rows[0]["title"].ToString();
			_strategy = dt.Rows[0]["pop_strategy"].ToString().Split(';');
		}

		private void GetData()
		{
			DataTable items = new DataTable();
			items.Columns.Add("index", typeof(int));
			items.Columns.Add("name");
			items.Columns.Add("value");
			for(int i = 0; i < _strategy.Length; i++)
				items.Rows.Add(i, Enum.IsDefined(typeof(PopStrategyEnum), i) ? ((PopStrategyEnum)i).ToString() : string.Empty, _strategy[i]);
			list.DataSource = items;
			list.DataBind();
		}

		private void SavePost()
		{
			if(title.Text.Trim() == string.Empty)
				Alert("请填写用户组名称");
			for(int i = 0; i < _strategy.Length; i++)
				_strategy[i] = Post("strategy" + i).Replace(";", "");
			conn.Execute("update " + Fetch.TablePrefix + "usergroups set title='" + SqlEncode(title.Text.Trim()) + "', pop_strategy='" + SqlEncode(string.Join(";", _strategy)) + "' where id=" + _id);
			// After the update, the per-user limits are rebuilt and the cached "usergroup" entry
			// is removed.
			User.CreateAllUserLimit();
			Caching.Remove("usergroup");
			Throw("用户组已经更新。", null, "返回用户组列表,admin_usergroup.aspx", null, false);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			GetGroup();
			if(IsPostBack)
				SavePost();
			GetData();
			Finish();
		}

		protected override void OnInit(EventArgs e)
		{
			this.Load += new EventHandler(this.Page_Load);
			base.OnInit(e);
		}
	}
}
