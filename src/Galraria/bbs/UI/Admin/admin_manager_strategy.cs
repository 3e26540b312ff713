/*
 * Shows and saves one user group's manager strategy, picked by the roleid query value. The first
 * request reads the group's mng_strategy text into a Strategy and selects the matching radio
 * button list for each setting. A postback reads one form field per setting back into a Strategy,
 * writes it to the usergroups row, clears the "userrole" cache and shows a message. Both paths end
 * with Finish.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Kernel;
	using Galraria.Utils;
	using Galraria.bbs.Entity;
	using System.Data;

	public class admin_manager_strategy:AdminMain
	{
		public HtmlForm form;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(IsPostBack==false)
			{
				GetData();
			}
			else
			{
				SavePost();
			}
			Finish();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void SavePost()
		{
			// Slot i of the strategy belongs to the enum member whose value is i, and that
			// member's name is the form key read here, so enum order and slot order must agree.
			Strategy strategy=new Strategy(StrategyLength.ManagerStrategy);
			ManagerStrategyEnum mngEnum;
			for(int i=0;i<StrategyLength.ManagerStrategy;i++)
			{
				mngEnum=(ManagerStrategyEnum)i;
				strategy[i]=Request.Form[mngEnum.ToString()];
			}
			// A roleid that is not a number makes int.Parse throw before anything is written.
			conn.Execute("update "+Fetch.TablePrefix+"usergroups set mng_strategy='"+SqlEncode(strategy.ToString())+"' where id="+int.Parse(Get("roleid")));
			// Dropping the "userrole" cache entry means the next read of roles sees the saved
			// strategy.
			Caching.Remove("userrole");
			Throw("保存修改成功。",null,"返回查看,"+Fetch.CurrentUrl,null,false);
		}
		private void GetData()
		{
			IDataReader reader=conn.GetReader("select mng_strategy from "+Fetch.TablePrefix+"usergroups where id="+Get("roleid",CheckGetEnum.Int));
			// If no group has that id, the page renders with no radio list changed.
			if(reader.Read()==false)
			{
				reader.Close();
				return;
			}
			Strategy strategy=new Strategy(reader["mng_strategy"].ToString());
			reader.Close();
			ManagerStrategyEnum mngEnum;
            for(int i=0;i<StrategyLength.ManagerStrategy;i++)
			{
				mngEnum=(ManagerStrategyEnum)i;
				// Only members named "Allow…" have a radio list; the other slots are not shown
				// here.
				if(mngEnum.ToString().StartsWith("Allow"))
				{
					RadioButtonList list=form.FindControl(mngEnum.ToString()) as RadioButtonList;
					// If the stored value matches no item, FindByValue gives null, IndexOf gives
					// -1 and no button is selected.
					list.SelectedIndex=list.Items.IndexOf(list.Items.FindByValue(strategy[i]));
				}
			}
		}

	}
}
