/*
 * Handles a logged-in user's request to bookmark a topic, board or attachment, or to add a friend,
 * chosen by the "item" query value. Page_Load stores that value in _item and dispatches to Collect
 * or AddFriend. Collect fills _itemid, which Exists then reads together with _item, so _itemid
 * must be set before Exists runs. AddFriend checks the friend quota and the name, hands the insert
 * to UserHandler.AddFriend, and writes a notification message to the new friend. Requests with
 * style "new_style" get a plain-text reply instead of a prompt page.
 */
using System;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	public class additem : Galraria.bbs.Kernel.Main
	{
		private string _item;
		private string _itemid;
		public additem()
		{
			base.user.InitUserLimit((uint)0);
		}

        private void Collect(string type)
		{
			int maxFavourites = UserHandler.GetPopStrategyInt(base.user, PopStrategyEnum.FavouriteCount, this.conn);
			// A strategy value of -10000 skips the quota check entirely; otherwise the user's
			// existing BookMark rows are counted against the limit.
			if (maxFavourites != -10000)
			{
                if((int)this.conn.GetScalar("select count(id) from " + Galraria.Utils.Fetch.TablePrefix + "BookMark where username='" + Text.SqlEncode(base.user.Name) + "'") >= maxFavourites)
				{
					base.Prompt("Success1|系统只允许你有 " + maxFavourites + " 个收藏项目，您的收藏项目数量已经达到限制数量!", null, "转到我的收藏夹清理,user_favourite.aspx|返回上一页,"+Galraria.Utils.Fetch.Referrer, null, false);
				}
			}
			// The id is fetched as a number and later passed through int.Parse in each query, so a
			// non-numeric value cannot reach the SQL text as-is.
			this._itemid = this.SqlEncode(this.Get("itemid", Galraria.Utils.CheckGetEnum.Number));
            string sql = "select count(id) from " + Galraria.Utils.Fetch.TablePrefix + "" + this._item + " where id=" + int.Parse(this._itemid);
			// Depends on both _item and _itemid already being set.
			if (this.Exists())
			{
				base.Prompt("Success2|您已经收藏该" + type + "了!");
				return;
			}
            sql = "insert into " + Galraria.Utils.Fetch.TablePrefix + "BookMark(username, item, itemid) values('" + Text.SqlEncode(base.user.Name) + "', '" + Text.SqlEncode(this._item) + "', " + int.Parse(this._itemid) + ")";
			this.conn.Execute(sql);
			base.Prompt("Success3|该" + type + "已经成功添加到您的收藏夹!", null, "转到我的收藏夹,user_favourite.aspx?cat=" + this._item + "|返回上一页," + Galraria.Utils.Fetch.Referrer,null, false);
		}

		private void AddFriend()
		{
            // The friend limit is read from position 14 of the role's pop strategy list, and
            // -10000 again disables the check.
            int Maxfriend = int.Parse(Convert.ToString(base.user.UserBaseStrategy.UserRole_pop_strategy[14]));
			if (Maxfriend != -10000)
			{
                if ((int)this.conn.GetScalar("select count(1) from " + Galraria.Utils.Fetch.TablePrefix + "friend where F_uid=" + int.Parse(base.user.UserID.ToString()) + "") >= Maxfriend)
				{
                    if (this.Get("style") == "new_style")
                    {
                        Response.Write("系统只允许你有 " + Maxfriend + " 个好友，您的好友数量已经达到限制数量!");
                        Response.End();
                    }
                    else
                    {
                        base.Prompt("系统只允许你有 " + Maxfriend + " 个好友，您的好友数量已经达到限制数量!", null, "转到我的好友列表清理,user_friend.aspx?style=new_style|返回上一页," + Galraria.Utils.Fetch.Referrer, null, false);
                    }
				}
			}
			string friendName = this.Get("name");
			int friendId = 0;
			// uid is optional; when it is absent or empty, friendId stays 0 and only the name
			// identifies the friend.
			if (this.Get("uid") != null && this.Get("uid") != "")
			{
				friendId = int.Parse(this.Get("uid", Galraria.Utils.CheckGetEnum.Number));
			}
			if (!RegExp.IsSafety(friendName))
			{
				this.conn.Close();
                if (this.Get("style") == "new_style")
                {
                    Response.Write("不安全的 URL 地址参数，请不要手动更改 URL 地址参数!");
                    Response.End();
                }
                else
                {
                    base.Prompt("不安全的 URL 地址参数，请不要手动更改 URL 地址参数!");
                }
			}
			UserHandler.AddFriend(Text.SqlEncode(base.user.Name), base.user.UserID, Text.SqlEncode(friendName), friendId, this.conn, this.Get("style"));
			string content = "系统提示：您被" + this.SqlEncode(base.user.Name) + "加为好友！";
			string body = "您好，您被" + this.SqlEncode(base.user.Name) + "加为好友。";
            // Sends the added user a message from the current user with issend set to 1, so they
            // learn they were added.
            this.conn.ExecuteNonQuery("insert into " + Galraria.Utils.Fetch.TablePrefix + "message (sender,incept,title,content,issend) values('" + Text.SqlEncode(base.user.Name) + "','" + Text.SqlEncode(friendName) + "','" + Text.SqlEncode(content) + "','" + Text.SqlEncode(body) + "',1)");
			this.conn.Close();
			// "new_style" callers get the result as plain text and the response ends here.
			if (this.Get("style") == "new_style")
			{
				base.Response.Write("成功添加[ " + friendName + "为您的好友");
				base.Response.End();
				return;
			}
            base.Prompt("成功添加 [ " + friendName + "] 为您的好友!", null, "转到我的好友列表,user_friend.aspx|返回上一页,"+Galraria.Utils.Fetch.Referrer, null, false);
		}

        private bool Exists()
		{
            // Matches on user, item kind and id together, so one user can bookmark the same item
            // only once, while different kinds with the same id stay separate.
            string sql = "select count(id) from " + Galraria.Utils.Fetch.TablePrefix + "BookMark where username='" + Text.SqlEncode(base.user.Name) + "' and item='" + Text.SqlEncode(this._item) + "' and itemid=" + int.Parse(this._itemid);
			return (int)this.conn.GetScalar(sql) != 0;
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// Only the exact strings below are handled; a missing or unknown item falls to the
			// default prompt.
			this._item = this.SqlEncode(this.Get("item"));
			string text;
			switch (text = this._item)
			{
			case "topic":
				this.Collect("主题");
				break;
			case "board":
				this.Collect("版面");
				break;
			case "attach":
				this.Collect("附件");
				break;
			case "friend":
				this.AddFriend();
				break;
			default:
				base.Prompt("没有指定操作!");
				break;
			}
			base.Finish();
		}

		protected override void OnInit(EventArgs e)
		{
			// Login is enforced before the Load handler is attached.
			UtilityHandler.RequireLogin();
			this.InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(this.Page_Load);
		}
	}
}
