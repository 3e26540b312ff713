/*
 * Keeps the stake and stance data of PK topics in the appraise, pkbet and appraiseindex tables,
 * and looks up trading counters, products and trades for a topic. The pkpost methods follow a
 * topic through its life. NewPostDeal records each reply's side and bumps a side counter, and
 * DeletePostDeal reverses that counter. PkisKo sets the winning side and closes the topic, and
 * GetMyWinMoney then pays a bettor and zeroes the stake so it cannot be claimed again. The product
 * half keeps per-instance DataTable caches, so each lookup runs its query once for the lifetime of
 * the object.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galraria.Data;
using Galraria.Model;

namespace Galraria.bbs.Entity
{
	public partial class Article
	{
		/// <summary>
		/// Pk帖类
		/// </summary>
		public partial class pkpost
		{
			/// <summary>
			/// 帖结分胜负
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid"></param>
			/// <param name="user"></param>
			/// <param name="wintype"></param>
			public void PkisKo(Data.Connection conn, object topicid, User user, object wintype)
			{
				// The topic ID must be text of unsigned digits, because it is later put into SQL
				// through int.Parse.
				if (topicid == null || !Utils.RegExp.IsUnsNumeric(topicid.ToString()))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
				}
				// Only "1", "2" or "3" are accepted; the number is stored in winstat, and
				// GetMyWinMoney later matches it against pkbet.type.
				if (wintype == null || (("1" != wintype.ToString()) && ("2" != wintype.ToString()) && ("3" != wintype.ToString())))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：获胜方的类型不正确。");
				}
				// A null scalar means no appraise row exists for the topic; the closed column is
				// then read to refuse a second settlement.
				object osConnect = conn.GetScalar("select closed from " + Utils.Fetch.TablePrefix + "appraise where topicid=" + int.Parse(topicid.ToString()) + "");
				if (osConnect == null)
				{
					Handlers.UtilityHandler.Prompt("错误的参数：不存在这个PK帖。");
				}
				// A closed value of "1" means the topic was already settled by an earlier call.
				if (("1" == osConnect.ToString()))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：该帖已经结束PK，不需要重得操作。");
				}

				// The update also requires the appraise row's username to be the current user, so
				// for anyone else no row changes, while the success prompt below still runs.
				string strSql = "update " + Utils.Fetch.TablePrefix + "appraise set winstat=" + int.Parse(wintype.ToString()) + ", closed=1 where topicid=" + int.Parse(topicid.ToString()) + " and username='" + Utils.Text.SqlEncode(user.Name) + "'";
				conn.Execute(strSql);
				// The link goes back to dealpkpost.aspx with a=1 for the same topic.
				Handlers.UtilityHandler.Prompt("恭喜，帖结整完成。", "帖结整完成", "返回PK祥细列表,dealpkpost.aspx?a=1&topicid=" + topicid.ToString() + "", "dealpkpost.aspx?a=1&topicid=" + topicid.ToString() + "", false, "", true);
			}


			/// <summary>
			/// 取得PK帖的下注情况
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			/// <param name="topicid"></param>
			/// <returns></returns>
			public System.Data.DataTable GetDealedPost(Data.Connection conn, User user, object topicid)
			{
				// The same topic ID check as in PkisKo.
				if (topicid == null || !Utils.RegExp.IsUnsNumeric(topicid.ToString()))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
				}

				// Every pkbet row of the topic is joined to the appraise row, but only when the
				// current user owns that appraise row. The rows are grouped by bettor and then by
				// bet type.
				string strSql = "select * from " + Utils.Fetch.TablePrefix + "appraise as a, " + Utils.Fetch.TablePrefix + "pkbet as b where a.topicid=" + int.Parse(topicid.ToString()) + " and a.username='" + Utils.Text.SqlEncode(user.Name) + "' and a.topicid=b.topicid  order by b.userid, b.type";
				return conn.GetDataTable(strSql);
			}

			/// <summary>
			/// 取得PK帖的下注情况(游客)
			/// </summary>
			/// <param name="conn">conn</param>
			/// <param name="topicid">TopicID</param>
			/// <returns></returns>
			public System.Data.DataTable GuestGetDealedPost(Data.Connection conn, object topicid)
			{
				if (topicid == null || !Utils.RegExp.IsUnsNumeric(topicid.ToString()))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
				}

				// The same join as GetDealedPost without the owner filter, so any caller sees all
				// bets on the topic.
				string strSql = "select * from " + Utils.Fetch.TablePrefix + "appraise as a, " + Utils.Fetch.TablePrefix + "pkbet as b where a.topicid=" + int.Parse(topicid.ToString()) + " and a.topicid=b.topicid  order by b.userid, b.type";
				return conn.GetDataTable(strSql);
			}

			/// <summary>
			/// 取得赢款
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			/// <param name="topicid"></param>
			/// <param name="isUpdate">是否实实进行更新金钱</param>
			/// <returns></returns>
			public System.Data.DataTable GetMyWinMoney(Data.Connection conn, object topicid, User user, bool isUpdate)
			{
				if (topicid == null || !Utils.RegExp.IsUnsNumeric(topicid.ToString()))
				{
					Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
				}

				// Only the current user's bets on the winning side are returned, because
				// a.winstat=b.type. The empty winmoney and peilu columns are added here so they
				// can be filled in below, and the aliases separate the topic owner (ausername)
				// from the bettor (busername).
				string strSql = "select *,'' as winmoney,'' as peilu, a.username as ausername,b.username as busername,b.id as bid from " + Utils.Fetch.TablePrefix + "appraise as a, " + Utils.Fetch.TablePrefix + "pkbet as b where a.topicid=" + int.Parse(topicid.ToString()) + " and b.username='" + Utils.Text.SqlEncode(user.Name) + "' and a.topicid=b.topicid and a.winstat=b.type order by b.userid, b.type";
				System.Data.DataTable dt = conn.GetDataTable(strSql);

				// Either no matching bet exists or the topic has no winning side yet.
				if (dt.Rows.Count <= 0)
				{
					Handlers.UtilityHandler.Prompt("没有可领取的金钱。");
				}
				// An inmoney of "0" marks a stake that was already paid out by the update below.
				if (("0" == dt.Rows[0]["inmoney"].ToString()))
				{
					Handlers.UtilityHandler.Prompt("没有可领取的金钱。");
				}
				// Both side totals go through int.Parse, so these columns must hold integer text,
				// while inmoney may hold a decimal. Only the first returned row is settled.
				float zhenmoney = int.Parse(dt.Rows[0]["squaremoneys"].ToString());
				float fanmoney = int.Parse(dt.Rows[0]["againstmoneys"].ToString());
				float mymoney = float.Parse(dt.Rows[0]["inmoney"].ToString());
				// For winstat 1 the stake earns a share of the other side's pool in proportion to
				// the first side's total, and the stake itself comes back.
				if (("1" == dt.Rows[0]["winstat"].ToString()))
				{
					// Example: with squaremoneys 200, againstmoneys 100 and inmoney 50, the ratio
					// is 50/200 = 0.25, and winmoney is 0.25*100+50 = 75.
					dt.Rows[0]["peilu"] = Convert.ToString(mymoney / zhenmoney);
					dt.Rows[0]["winmoney"] = Convert.ToString(mymoney / zhenmoney * fanmoney + mymoney);
				}
				else if (("2" == dt.Rows[0]["winstat"].ToString()))
				{
					// The mirror case for winstat 2: with againstmoneys 100, squaremoneys 200 and
					// inmoney 50, the ratio is 0.5 and winmoney is 0.5*200+50 = 150.
					dt.Rows[0]["peilu"] = Convert.ToString(mymoney / fanmoney);
					dt.Rows[0]["winmoney"] = Convert.ToString(mymoney / fanmoney * zhenmoney + mymoney);
				}
				else
				{
					// Any other winstat (3 in practice, since PkisKo allows only 1 to 3) returns
					// the stake alone, with a ratio of 0.
					dt.Rows[0]["peilu"] = "0";
					dt.Rows[0]["winmoney"] = Convert.ToString(mymoney);
				}

				// With isUpdate false the method only computes the figures for display. With true
				// it moves money and marks the bet as paid.
				if (isUpdate)
				{
					/*全部清零*/
					conn.Execute("update " + Utils.Fetch.TablePrefix + "user set userMoney=userMoney+" + (int)float.Parse(dt.Rows[0]["winmoney"].ToString()) + " where username='" + Utils.Text.SqlEncode(dt.Rows[0]["busername"].ToString()) + "'");
					// The (int) cast above cuts off fractions, so a winmoney of 75.9 credits 75.
					// Here the topic owner is credited the topmoney value of the appraise row.
					conn.Execute("update " + Utils.Fetch.TablePrefix + "user set userMoney=userMoney+" + int.Parse(dt.Rows[0]["topmoney"].ToString()) + " where username='" + Utils.Text.SqlEncode(dt.Rows[0]["ausername"].ToString()) + "'");
					// Zeroing inmoney on this pkbet row is what makes a repeat claim stop at the
					// "0" check above.
					conn.Execute("update " + Utils.Fetch.TablePrefix + "pkbet set inmoney=0 where id=" + int.Parse(dt.Rows[0]["bid"].ToString()) + "");
					Handlers.UtilityHandler.Prompt("恭喜，金钱领取完成。", "金钱领取完成", "返回PK祥细列表,dealpkpost.aspx?a=4&topicid=" + topicid.ToString() + "", "dealpkpost.aspx?a=4&topicid=" + topicid.ToString() + "", false, "", true);
				}



				return dt;
			}

			/// <summary>
			/// 取得各种PK信息
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid"></param>
			/// <param name="user"></param>
			/// <returns></returns>
			public string[] GetPkData(Data.Connection conn, int topicid, User user)
			{
				// Seventeen slots, all empty strings, so the caller gets an array of fixed length
				// even when the topic has no appraise row.
				string[] pkinfos ={ string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,string.Empty };
				System.Data.DataTable dt = conn.GetDataTable("select top 1 a.* from " + Utils.Fetch.TablePrefix + "appraise as a where  a.topicid=" + topicid + "");
				// Slot order is fixed: 0 topicid, 1–2 min/max money, 3–5 the three rash columns, 6
				// endtime, 7 freezemoney, 8–10 the three user counters, 11 userid, 12 closed, 13
				// winstat, 14–16 the three titles.
				if (dt.Rows.Count > 0)
				{
					pkinfos[0] = dt.Rows[0]["topicid"].ToString();
					pkinfos[1] = dt.Rows[0]["minmoney"].ToString();
					pkinfos[2] = dt.Rows[0]["maxmoney"].ToString();
					pkinfos[3] = dt.Rows[0]["winrash"].ToString();
					pkinfos[4] = dt.Rows[0]["loserash"].ToString();
					pkinfos[5] = dt.Rows[0]["thirdrash"].ToString();
					pkinfos[6] = dt.Rows[0]["endtime"].ToString();
					pkinfos[7] = dt.Rows[0]["freezemoney"].ToString();
					pkinfos[8] = dt.Rows[0]["winusers"].ToString();
					pkinfos[9] = dt.Rows[0]["loseusers"].ToString();
					pkinfos[10] = dt.Rows[0]["thirdusers"].ToString();
					pkinfos[11] = dt.Rows[0]["userid"].ToString();
					pkinfos[12] = dt.Rows[0]["closed"].ToString();
					pkinfos[13] = dt.Rows[0]["winstat"].ToString();
					pkinfos[14] = dt.Rows[0]["zhetitle"].ToString();
					pkinfos[15] = dt.Rows[0]["fantitle"].ToString();
					pkinfos[16] = dt.Rows[0]["zhltitle"].ToString();
				}
				return pkinfos;
			}

			/// <summary>
			/// 新帖子进行PK处理
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			/// <param name="topicid"></param>
			/// <param name="announceid"></param>
			/// <param name="ischeckonley">是否检查规则</param>
			public void NewPostDeal(Data.Connection conn, User user, int topicid, int announceid, bool ischeckonley)
			{
				// Posts submitted without a PkType form field are not PK replies and are left
				// alone.
				if (System.Web.HttpContext.Current.Request.Form["PkType"] == null)
				{
					return;
				}
				int pkType = 0;
				// The checking pass only validates and never writes. The recording pass below
				// inserts the row and updates the counter.
				if (ischeckonley)
				{
					if (!Utils.RegExp.IsNumeric(System.Web.HttpContext.Current.Request.Form["PkType"].ToString()))
					{
						Handlers.UtilityHandler.UserAlert("错误的参数：观点类型。");
						return;
					}
					pkType = int.Parse(System.Web.HttpContext.Current.Request.Form["PkType"].ToString());
					// This looks up the side this user already chose in this topic, if any.
					object pkStat = conn.GetScalar("select poststat from " + Utils.Fetch.TablePrefix + "appraiseindex where topicid=" + topicid + " and postuserid=" + user.UserID);
					if (pkStat != null)
					{
						int n = int.Parse(pkStat.ToString());
						string typ = "";
						if (1 == n)
						{
							typ = "正方";
						}
						else if (2 == n)
						{
							typ = "反方";
						}
						else if (3 == n)
						{
							typ = "中立";
						}
						// A different PkType only raises an alert. Posting again on the same side
						// passes silently.
						if (pkType != n)
						{
							Handlers.UtilityHandler.UserAlert("在此PK帖中，您已发过 <b>" + typ + "</b> 观点，请不要再在其它方发表您的观点。");
						}
					}
					// The checking pass returns here in every case, so nothing is written in this
					// mode.
					return;
				}

				// The recording pass does no numeric check of its own, so int.Parse throws if
				// PkType is not integer text.
				pkType = int.Parse(System.Web.HttpContext.Current.Request.Form["PkType"].ToString());
				string strSql = "insert into " + Utils.Fetch.TablePrefix + "appraiseindex(topicid, announceid, postuserid, postusername, poststat, posttable)values(" + topicid + ", " + announceid + ", " + user.UserID + ", '" + Utils.Text.SqlEncode(user.Name) + "', " + pkType + ", '" + Utils.Text.SqlEncode(Kernel.Property.CurrentPostTable) + "')";
				conn.Execute(strSql);

				// Type 3 increments thirdusers, type 2 increments loseusers, and any other value
				// increments winusers.
				conn.Execute("update " + Utils.Fetch.TablePrefix + "appraise set " + (3 == pkType ? "thirdusers=thirdusers+1" : (2 == pkType ? "loseusers=loseusers+1" : "winusers=winusers+1")) + " where topicid=" + topicid + "");
			}

			/// <summary>
			/// 删除回收站后PK增减
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			/// <param name="topicid"></param>
			/// <param name="announceid"></param>
			public void DeletePostDeal(Data.Connection conn, User user, int topicid, int announceid)
			{
				// The stored side is found by the reply's announceid. When there is no index row,
				// nothing changes.
				System.Data.DataTable dt = conn.GetDataTable("select top 1 poststat, posttable from " + Utils.Fetch.TablePrefix + "appraiseindex where announceid=" + announceid);
				int num = dt.Rows.Count;
				if (num <= 0)
				{
					return;
				}
				string sstrSql = "";
				// Each branch decreases one counter but never below zero: 5 becomes 4, 1 becomes 0
				// and 0 stays 0. The Access provider uses IIF, and the others use CASE.
				if ("1" == dt.Rows[0]["poststat"].ToString())
				{
					if (conn.Provider == Utils.DbProviderEnum.Access)
						sstrSql = " winusers = IIF(winusers<2, 0, winusers-1) ";
					else
						sstrSql = " winusers = (CASE WHEN winusers<2 THEN 0  ELSE winusers - 1 END) ";
				}
				else if ("2" == dt.Rows[0]["poststat"].ToString())
				{
					if (conn.Provider == Utils.DbProviderEnum.Access)
						sstrSql = " loseusers = IIF(loseusers<2, 0, loseusers-1) ";
					else
						sstrSql = " loseusers = (CASE WHEN loseusers<2 THEN 0  ELSE loseusers - 1 END) ";

				}
				else if ("3" == dt.Rows[0]["poststat"].ToString())
				{
					if (conn.Provider == Utils.DbProviderEnum.Access)
						sstrSql = " thirdusers = IIF(thirdusers<2, 0, thirdusers-1) ";
					else
						sstrSql = " thirdusers = (CASE WHEN thirdusers<2 THEN 0  ELSE thirdusers - 1 END) ";
				}
				// The counter expression chosen above is applied to the topic's appraise row.
				conn.Execute("update " + Utils.Fetch.TablePrefix + "appraise set " + sstrSql + " where topicid=" + topicid + "");
			}

			/// <summary>
			/// 强制结贴
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid"></param>
			/// <param name="user"></param>
			/// <param name="PkType"></param>
			public void PkTheEnd(Data.Connection conn, int topicid, User user, int PkType)
			{
			}
		}

		/// <summary>
		/// 奇摩子栏目
		/// </summary>
		public partial class product
		{
			/// <summary>
			/// Per-instance caches. Each is filled by the first call of its getter and returned
			/// unchanged afterwards, whatever arguments later calls pass.
			/// </summary>
			private System.Data.DataTable mGetCounterPro;
			private System.Data.DataTable mGetTrade;
			private System.Data.DataTable mGetProTrade;
			private string[] mGeCtradData;

			/// <summary>
			/// 初始化
			/// </summary>
			public product()
			{
			}
			/// <summary>
			/// 判断原始数据是否合法
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			protected bool IsDate(string value)
			{
				// DateTime.Parse follows the current culture, and any exception counts as not a
				// date.
				try
				{
					DateTime.Parse(value);
				}
				catch
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// 从Topicid初始化数据
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid"></param>
			/// <returns></returns>
			public System.Data.DataTable InitDataFromTopicid(Data.Connection conn, int topicid)
			{
				// Reads the first procounter row for the topic. An empty result prompts and
				// returns null.
				System.Data.DataTable dt = conn.GetDataTable("select top 1 * from " + Utils.Fetch.TablePrefix + "procounter as b where b.topicid=" + topicid);
				if (dt.Rows.Count <= 0)
				{
					Handlers.UtilityHandler.Prompt("没有找到相关信息！！");
					return null;
				}
				return dt;
			}
			/// <summary>
			/// 获取产品信息
			/// </summary>
			/// <param name="conn">conn</param>
			/// <param name="topicid">TopicID</param>
			/// <param name="productid">ProductID</param>
			/// <returns></returns>
			public System.Data.DataTable GetCounterPro(Data.Connection conn, int topicid, int productid)
			{
				// Once cached, later calls return the same table even with a different topicid or
				// productid. An empty result is cached too, so a second call returns the empty
				// table instead of null.
				if (this.mGetCounterPro == null)
				{
					// A nonzero productid selects that one product together with its counter and
					// owner's credit columns.
					if (productid != 0)
					{
						this.mGetCounterPro = conn.GetDataTable("select c.id as cid, b.*,c.*, a.buycredit,a.sellcredit,a.JoinDate from " + Utils.Fetch.TablePrefix + "user as a,"
							+ Utils.Fetch.TablePrefix + "procounter as b,"
							+ Utils.Fetch.TablePrefix + "product as c  where a.username=b.username and b.id=c.counterid and c.id=" + productid);
					}
					else
					{
						// A productid of 0 lists every product on the topic's counter, newest
						// prodate first.
						this.mGetCounterPro = conn.GetDataTable("select c.id as cid, b.*,c.*, a.buycredit,a.sellcredit,a.JoinDate from " + Utils.Fetch.TablePrefix + "user as a,"
						+ Utils.Fetch.TablePrefix + "procounter as b,"
						+ Utils.Fetch.TablePrefix + "product as c  where a.username=b.username and b.id=c.counterid and b.topicid=" + topicid + " order by c.prodate desc");
					}
					// When nothing matches, the user is prompted and null is returned.
					if (this.mGetCounterPro.Rows.Count <= 0)
					{
						Handlers.UtilityHandler.Prompt("没有找到相关信息！！");
						return null;
					}
				}
				return this.mGetCounterPro;
			}

			/// <summary>
			/// 获取交易记录
			/// </summary>
			/// <param name="conn">conn</param>
			/// <param name="protradeid">交易码</param>
			/// <returns></returns>
			public System.Data.DataTable GetTrade(Data.Connection conn, object protradeid)
			{
				// Cached like the others, so the first protradeid passed decides what later calls
				// return.
				if (this.mGetTrade == null)
				{
					if (protradeid == null)
					{
						Handlers.UtilityHandler.Prompt("错误的参数！！");
					}
					// The trade code is a string and goes through SqlEncode before being quoted.
					this.mGetTrade = conn.GetDataTable("select top 1  * from " + Utils.Fetch.TablePrefix + "protrade where protradeid='" + Utils.Text.SqlEncode(protradeid.ToString()) + "'");
					if (this.mGetTrade.Rows.Count <= 0)
					{
						Handlers.UtilityHandler.Prompt("没有找到相关信息！！");
						return null;
					}
				}
				return this.mGetTrade;
			}
			/// <summary>
			/// 获取交易记录
			/// </summary>
			/// <param name="conn">conn</param>
			/// <param name="protradeid">交易码</param>
			/// <returns></returns>
			public System.Data.DataTable GetProTrade(Data.Connection conn, object protradeid)
			{
				if (this.mGetProTrade == null)
				{
					if (protradeid == null)
					{
						Handlers.UtilityHandler.Prompt("错误的参数！！");
					}
					// The trade is joined to its product and to the user named in trafusername, to
					// get that user's trafutong value.
					string strSql = "select  c.trafutong as trafutong, a.id as proid, a.*,b.* from " + Utils.Fetch.TablePrefix + "user as c,"
						+ Utils.Fetch.TablePrefix + "product as a,"
						+ Utils.Fetch.TablePrefix + "protrade as b where c.username=b.trafusername and a.id=b.productid and b.protradeid='" + Utils.Text.SqlEncode(protradeid.ToString())
						+ "'";
					this.mGetProTrade = conn.GetDataTable(strSql);
					if (this.mGetProTrade.Rows.Count <= 0)
					{
						Handlers.UtilityHandler.Prompt("没有找到相关信息！！");
						return null;
					}
				}
				return this.mGetProTrade;
			}

			/// <summary>
			/// 获取产品信息
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid">主题ID</param>
			/// <returns></returns>
			public System.Data.DataTable GetCounterPro(Data.Connection conn, int topicid)
			{
				// Passing 0 chooses the whole-counter listing of GetCounterPro.
				return GetCounterPro(conn, topicid, 0);
			}

			/// <summary>
			/// 产品初始化
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="topicid"></param>
			/// <param name="productid"></param>
			/// <returns></returns>
			public System.Data.DataTable InitDataFromProductid(Data.Connection conn, int topicid, int productid)
			{
				// All three joins must agree: the product must belong to a counter of this very
				// topic, or no row comes back.
				System.Data.DataTable dt = conn.GetDataTable("select top 1 c.id as proid,a.Topicid as topicid,* from " + Utils.Fetch.TablePrefix + "Topic as a, "
									+ Utils.Fetch.TablePrefix + "procounter as b, "
									+ Utils.Fetch.TablePrefix + "product as c where a.topicid=" + topicid + " and a.topicid=b.topicid and b.topicid=" + topicid + " and b.id=c.counterid and c.id=" + productid);
				if (dt.Rows.Count <= 0)
				{
					Handlers.UtilityHandler.Prompt("没有找到相关信息！！");
					return null;
				}
				return dt;
			}
		}
	}
}
