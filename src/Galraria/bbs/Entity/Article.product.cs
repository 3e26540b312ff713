/*
 * Handles product trades: placing and editing an order, closing or completing it, mutual rating
 * after a trade, and the credit badge and cached rating counts. The action methods read the
 * current request's query string and form, check the fields, build SQL against tables named with
 * Fetch.TablePrefix, run it on the passed Connection, and end with UtilityHandler.Prompt linking
 * to trade.aspx. Orders sit in protrade and are keyed by the generated protradeid. PayProduct
 * raises product.traingcount and UpdatePayProduct adjusts it. newcredit inserts a procredit row
 * and then calls CreateCredeCache, which stores GetCreditList's 24 counts as columns c0–c23 of the
 * user's prostore row.
 */
using System;
using System.Data;
using System.Web;
using Galraria.Model;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;

namespace Galraria.bbs.Entity
{
	public partial class Article
	{
		/// <summary>
		/// 商品操作
		/// </summary>
		public partial class product
		{
			/// <summary>
			/// 购买物品
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			public void PayProduct(Galraria.Data.Connection conn, User user)
			{
				// productid must be present and numeric in the query string, because later steps
				// parse it with Int32.Parse; otherwise Response.End stops the request before any
				// database work.
				object oProductId = HttpContext.Current.Request.QueryString["productid"];
				if (oProductId == null || !Galraria.Utils.RegExp.IsNumeric(oProductId.ToString()))
				{
					HttpContext.Current.Response.End();
				}
				// protrasport selects the shipping method. Only the values 1, 2 and 3 pick a
				// postage column further down; any other non-empty value keeps postage at 0.
				object oTraPort = HttpContext.Current.Request.Form["protrasport"];
				if (oTraPort == null || oTraPort.ToString().Length <= 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：请选择物流的方式。");
				}
				object oMoney = HttpContext.Current.Request.Form["tramoney"];
				if (oMoney == null || (!Galraria.Utils.RegExp.IsUnsFlaot(oMoney.ToString()) && !Galraria.Utils.RegExp.IsUnsNumeric(oMoney.ToString())))
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：支付金额不正确。" + oMoney.ToString());
				}
				object oTraCount = HttpContext.Current.Request.Form["tracount"];
				// tracount is parsed with Int32.Parse both for the order row and for the product's
				// traingcount increment, so it has to pass IsNumeric here.
				if (oTraCount == null || !Galraria.Utils.RegExp.IsNumeric(oTraCount.ToString()))
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：购买数量。");
				}
				object oTraTUser = HttpContext.Current.Request.Form["tratuser"];
				if (oTraTUser == null || oTraTUser.ToString().Length == 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：收货人姓名。");
				}
				object oTraTAddress = HttpContext.Current.Request.Form["trataddress"];
				if (oTraTAddress == null || oTraTAddress.ToString().Length == 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：收货人地址。");
				}
				object oTraTZip = HttpContext.Current.Request.Form["tratzip"];
				if (oTraTZip == null || oTraTZip.ToString().Length == 0)
				{
					// Zip is optional. A missing field becomes the empty string and an empty one
					// is kept, so the insert always receives a string.
					oTraTZip = (oTraTZip == null) ? "" : oTraTZip;
				}
				object oTraTTel = HttpContext.Current.Request.Form["trattel"];
				if (oTraTTel == null)
				{
					oTraTTel = "";
				}
				object oTraTMobi = HttpContext.Current.Request.Form["tratmobi"];
				if (oTraTMobi == null)
				{
					oTraTMobi = "";
				}

				object oTraTFMsg = HttpContext.Current.Request.Form["trafmsg"];
				if (oTraTFMsg == null)
				{
					oTraTFMsg = "";
				}
				// Postage stays "0" unless protrasport is 1, 2 or 3. The chosen value later goes
				// through Int32.Parse, so the product's postage columns must hold whole numbers.
				string PostAge="0";
				//获取商品信息
				DataTable dData = new product().GetCounterPro(conn,0, Int32.Parse(oProductId.ToString()));
				// GetCounterPro with productid returns the product. Row 0 supplies the name, price
				// and postage fields, plus the owner's username and userid used below.
				if (dData.Rows.Count <= 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：没有找到你要买的商品，请联系管理员。");
				}
				if ("1" == oTraPort.ToString())
				{
					PostAge = dData.Rows[0]["propostage_mail"].ToString();
				}
				else if ("2" == oTraPort.ToString())
				{
					PostAge = dData.Rows[0]["propostage_express"].ToString();
				}
				else if ("3" == oTraPort.ToString())
				{
					PostAge = dData.Rows[0]["propostage_ems"].ToString();
				}
				UbbCode uCode = new UbbCode();

                #region 构建交易号，

                //根据当前系统时间和订单记录编号生成订单号，格式为NB-时间-编号
                //创建交易号
                string USERNAME = dData.Rows[0]["username"].ToString();
				// The order stores the product owner as trafusername/trafuserid and the current
				// user as tratusername/tratuserid; newcredit uses this pairing to decide who rates
				// whom. tramoney in the insert is tracount times pronowprice, e.g. 3 items at 25
				// give 75.
				string USERID = dData.Rows[0]["userid"].ToString();
				
			// Time parts are joined without zero padding, so a month of 3 or a second of 7 adds
			// one digit each. The identity id appended later makes the final trade number distinct
			// for each row.
			string Tradestr=DateTime.Now.Year.ToString()+DateTime.Now.Month.ToString()+
					DateTime.Now.Day.ToString()+DateTime.Now.Hour.ToString()+DateTime.Now.Minute.ToString()+DateTime.Now.Second.ToString()+DateTime.Now.Millisecond.ToString();//用来新订单号
				//生成定单Sql语句
				string TradeSql="insert into "+Galraria.Utils.Fetch.TablePrefix+"protrade(tratzip, proname, productid, trastat, tracount, tramoney, tratuser, trataddress, trattel, tratmobi, trafmsg, trauseport, tragivemoney, "+
														"trafusername, trafuserid, tratusername, tratuserid) values ('"+Galraria.Utils.Text.SqlEncode( uCode.FilterXSS(oTraTZip.ToString()))+"','"+
				Galraria.Utils.Text.SqlEncode( uCode.FilterXSS(dData.Rows[0]["proname"].ToString()))+"',"+Int32.Parse(oProductId.ToString())+", 0, "+Int32.Parse(oTraCount.ToString())+", "+(Int32.Parse(oTraCount.ToString()) * Int32.Parse(dData.Rows[0]["pronowprice"].ToString()))+", '"+
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS( oTraTUser.ToString()))+"', '"+Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTAddress.ToString()))+"', '"+
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTTel.ToString()))+"', '"+Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTMobi.ToString()))+"', '"+
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTFMsg.ToString()))+"',"+Int32.Parse(oTraPort.ToString())+", "+Int32.Parse(PostAge.ToString())+", '"+Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(USERNAME.ToString()))+"', "+Int32.Parse(USERID.ToString())+
															", '"+Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(user.Name))+"', "+
															Int32.Parse(user.UserID.ToString())+")";


				//插入数据库   
				//获取交易单号
				string GetTrasNum = (conn.GetScalar(TradeSql + ";SELECT CAST(SCOPE_IDENTITY() AS int)")).ToString();
								
				//交易订单
				string ProtradeId="NB-"+Tradestr+"-"+GetTrasNum+"";
				
				
				// The insert and SELECT SCOPE_IDENTITY() run as one batch, so GetTrasNum is the
				// identity id of the row just inserted. The "NB-<time>-<id>" string can only be
				// built after that, and it is then written back to the same row.
				Galraria.Data.Connection Conn=conn;
				//更新交易单号
				Conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"protrade set protradeid='"+Galraria.Utils.Text.SqlEncode(ProtradeId)+"' where id="+Int32.Parse(GetTrasNum)+"");

				
				//更新商品交易中数量
				string UpdateSql="update "+Galraria.Utils.Fetch.TablePrefix+"product set traingcount=traingcount+"+Int32.Parse(oTraCount.ToString())+" where id = "+Int32.Parse(oProductId.ToString())+"";//traingcount
				// Raises the product's in-progress quantity by the ordered count. UpdatePayProduct
				// later corrects this value by the difference when the order's count changes.
				conn.Execute(UpdateSql);

				// The success page links to trade.aspx for the new protradeid with s=2.
				Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，成功下订单。","成功下订单","查看订单,trade.aspx?protradeid="+ProtradeId+"&s=2","trade.aspx?protradeid="+ProtradeId+"&s=2",false,"",true);
                #endregion

            }
			
			/// <summary>
			/// 更新购买物品
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			public void UpdatePayProduct(Galraria.Data.Connection conn, User user)
			{

				// The order is looked up by the protradeid query string value; without it the
				// request ends.
				object oProtradeId = HttpContext.Current.Request.QueryString["protradeid"];
				if (oProtradeId == null)
				{
					HttpContext.Current.Response.End();
				}
				object oTraCount = HttpContext.Current.Request.Form["tracount"];
				if (oTraCount == null || !Galraria.Utils.RegExp.IsNumeric(oTraCount.ToString()))
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：购买数量。");
				}
				object oTraTUser = HttpContext.Current.Request.Form["tratuser"];
				if (oTraTUser == null || oTraTUser.ToString().Length <= 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：收货人姓名。");
				}
				object oTraTAddress = HttpContext.Current.Request.Form["trataddress"];
				if (oTraTAddress == null || oTraTAddress.ToString().Length <= 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：收货人地址。");
				}
				object oTraTZip = HttpContext.Current.Request.Form["tratzip"];
				if (oTraTZip == null)
				{
					oTraTZip = (oTraTZip == null) ? "" : oTraTZip;
				}
				object oTraTTel = HttpContext.Current.Request.Form["trattel"];
				if (oTraTTel == null)
				{
					oTraTTel = "";
				}
				object oTraTMobi = HttpContext.Current.Request.Form["tratmobi"];
				if (oTraTMobi == null)
				{
					oTraTMobi = "";
				}

				object oTraTFMsg = HttpContext.Current.Request.Form["trafmsg"];
				if (oTraTFMsg == null)
				{
					oTraTFMsg = "";
				}
				// GetProTrade returns a row that carries both order and product fields. The code
				// reads trastat, procount, trasucesscount, traingcount, tracount, pronowprice and
				// proid from row 0.
				DataTable dData = new product().GetProTrade(conn, oProtradeId);
				if (dData.Rows.Count <= 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：没有找到你要买的商品，请联系管理员。");
				}
				// Only orders still in state 0 may be edited. CloseTrade sets state 4 and
				// SuccessCloseTrade sets state 5.
				if ("0" != dData.Rows[0]["trastat"].ToString())
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：订单态态已改变，无法更新。");
				}
				//查看商品库存
				int procount = Int32.Parse(dData.Rows[0]["procount"].ToString());
				int trasucesscount = Int32.Parse(dData.Rows[0]["trasucesscount"].ToString());
				int traingcount = Int32.Parse(dData.Rows[0]["traingcount"].ToString());
				int tracount = Int32.Parse(dData.Rows[0]["tracount"].ToString());
				// Stock check: unsold stock, minus the quantity pending in other orders
				// (traingcount without this order's old count), minus the new count. Example:
				// procount 10, trasucesscount 2, traingcount 5, old tracount 3 and new count 4
				// give 8 − 2 − 4 = 2, which passes.
				if ((procount - trasucesscount) - (traingcount - tracount) - Int32.Parse(oTraCount.ToString()) < 0)
				{
					Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：您需要的数量超过库存量。");
				}
				//更新即将交易数量
				int TraIngCount = Int32.Parse(dData.Rows[0]["traingcount"].ToString()) + Int32.Parse(oTraCount.ToString()) - Int32.Parse(dData.Rows[0]["tracount"].ToString());

				// TraIngCount swaps this order's old count for the new one; with the numbers above
				// it is 5 + 4 − 3 = 6. The amount is recomputed at the current pronowprice, e.g. 4
				// × 25 = 100.
				int tramoney = Int32.Parse(oTraCount.ToString()) * Int32.Parse(dData.Rows[0]["pronowprice"].ToString());
				UbbCode uCode = new UbbCode();

				//更新订单
				string TradeSql = "update " + Galraria.Utils.Fetch.TablePrefix + "protrade set tratzip = '" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTZip.ToString())) + "', trafmsg ='" +
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTFMsg.ToString())) + "', tratmobi='" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTMobi.ToString())) + "', trattel ='" +
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTTel.ToString())) + "',trataddress='" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTAddress.ToString())) + "',tratuser='" +
															Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oTraTUser.ToString())) + "',tramoney=" + Int32.Parse(tramoney.ToString()) + ",tracount=" + Int32.Parse(oTraCount.ToString()) +
															" where protradeid='" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oProtradeId.ToString())) + "'";
				
				//更新数据库   
				conn.Execute(TradeSql);

				//更新商品交易中数量
				string UpdateSql = "update " + Galraria.Utils.Fetch.TablePrefix + "product set traingcount = " + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(TraIngCount.ToString())) + " where id = " + Int32.Parse(dData.Rows[0]["proid"].ToString()) + "";
				// Writes the absolute TraIngCount computed from the row read earlier, not an
				// increment, to the product identified by proid.
				conn.Execute(UpdateSql);
				Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，成功更新下订单。", "成功更新下订单", "查看订单,trade.aspx?protradeid=" + oProtradeId.ToString() + "&s=2", "trade.aspx?protradeid=" + oProtradeId.ToString() + "&s=2", false, "", true);

			}
			/// <summary>
			/// 关闭交易
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			public void CloseTrade(Galraria.Data.Connection conn,User user,object ProtradeId)
			{
				// A missing close reason is stored as "无". The order's trastat becomes 4 without
				// checking its current state, and no product counts change.
				object oTraSCloseDesc = HttpContext.Current.Request.Form["trasclosedesc"];
				if (oTraSCloseDesc == null)
				{
					oTraSCloseDesc = "无";
				}
				//更新交易状态
				string CloseTradeSql = "update " + Galraria.Utils.Fetch.TablePrefix + "protrade set trastat=4, trasclosedesc='" + Galraria.Utils.Text.SqlEncode(oTraSCloseDesc.ToString()) + "' where protradeid='" + Galraria.Utils.Text.SqlEncode(ProtradeId.ToString()) + "'";
				//更新数据库   
				conn.Execute(CloseTradeSql);

				Galraria.bbs.Handlers.UtilityHandler.Prompt("已成功发出订单半闭请求。", "已成功发出订单半闭请求", "查看订单,trade.aspx?protradeid=" + ProtradeId.ToString() + "&s=2", "trade.aspx?protradeid=" + ProtradeId  + "&s=2", false, "", true);
				
			}
			/// <summary>
			/// 交易成功处理
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			public void SuccessCloseTrade(Galraria.Data.Connection conn, User user, object ProtradeId)
			{
				//更新交易状态
				string CloseTradeSql = "update " + Galraria.Utils.Fetch.TablePrefix + "protrade set trastat=5 where protradeid='" + Galraria.Utils.Text.SqlEncode(ProtradeId.ToString()) + "'";
				//更新数据库   
				conn.Execute(CloseTradeSql);
				// Only trastat changes here; the product's traingcount and trasucesscount are left
				// as they are.
				Galraria.bbs.Handlers.UtilityHandler.Prompt("成功关闭订单。", "成功关闭订单", "查看订单,trade.aspx?protradeid=" + ProtradeId.ToString() + "&s=2", "trade.aspx?protradeid=" + ProtradeId + "&s=2", false, "", true);
			}

			/// <summary>
			/// 写评价签
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			/// <param name="productid"></param>
			public void newcredit(Galraria.Data.Connection conn, User user, object productid)
			{
				// productid here is the order's protradeid string, and every query below compares
				// it with protradeid. GetTrade returns that order with its two usernames,
				// traiscredit, proname and tramoney.
				DataTable dData = new product().GetTrade(conn, productid);



				// newcredit carries the rating level stored as credstat. A missing field ends the
				// request, and a non-numeric one makes Int32.Parse throw at the insert.
				object oNewCredit = HttpContext.Current.Request.Form["newcredit"];
				if (oNewCredit == null)
				{
					HttpContext.Current.Response.End();
				}

				int creddtype = 0;
				string tuser = "";//被评用户

				string updateproc="";
				// traiscredit tracks rating progress on the order. The branches below move 0 to 1
				// or 2, and any non-zero value to 3.
				string traiscredit =  dData.Rows[0]["traiscredit"].ToString();//0尚未评论|1卖家已评|2买家已评|3买卖家已评

				//根据用户名判断操作类型
				if (user.Name == dData.Rows[0]["trafusername"].ToString())
				{
					//如果是买家对卖家评价
					creddtype = 1;
					// When the current user is trafusername (the product owner in PayProduct's
					// insert), the rated party is tratusername, creddtype is 1, and that user's
					// buycredit rises by one.
					tuser = dData.Rows[0]["tratusername"].ToString();
					updateproc = "update "+Galraria.Utils.Fetch.TablePrefix+"user set buycredit = buycredit + 1 where username='" +
					   Galraria.Utils.Text.SqlEncode(tuser) + "'";
					// Example: traiscredit 0 becomes 2 here, and 1 becomes 3.
					if ("0" == traiscredit)
					{
						//尚未评论时，买家评价后将值设为2
						traiscredit = "2";
					}
					else
					{
						//对方已评，设为双方已评
						traiscredit = "3";
					}
				}
				else
				{
					//如果是卖家对买家评价
					creddtype = 0;
					// Otherwise the rated party is trafusername, creddtype is 0, and that user's
					// sellcredit rises by one.
					tuser = dData.Rows[0]["trafusername"].ToString();
					updateproc = "update "+Galraria.Utils.Fetch.TablePrefix+"user set sellcredit = sellcredit + 1 where username='" +
					   Galraria.Utils.Text.SqlEncode(tuser) + "'";
					// Example: traiscredit 0 becomes 1 here, and 2 becomes 3.
					if ("0" == traiscredit)
					{
						//尚未评论时，卖家评价后将值设为1
						traiscredit = "1";
					}
					else
					{
						//对方已评，设为双方已评
						traiscredit = "3";
					}
				}
				

				object oCredfDesc = HttpContext.Current.Request.Form["credfdesc"];
				if (oCredfDesc == null)
				{
					oCredfDesc = "";
				}

				//判断当前订单当前用户是否已经评价
				object oProCrede = conn.GetScalar("select top 1 protradeid from  " + Galraria.Utils.Fetch.TablePrefix + "procredit where protradeid='" +
					Galraria.Utils.Text.SqlEncode(productid.ToString()) + "' and credfusername='" +
					Galraria.Utils.Text.SqlEncode(user.Name) + "'");
				// Each rater may leave one procredit row per protradeid. An existing row for this
				// order with this credfusername leads to the "cannot rate twice" prompt.
				if (oProCrede != null)
				{
					Galraria.bbs.Handlers.UtilityHandler.Prompt("一笔交易不能多次评分。", "一笔交易不能多次评分","返回查看订单,trade.aspx?protradeid=" + productid.ToString() + "&s=2", "trade.aspx?protradeid=" + productid.ToString() + "&s=2", false, "",true);
				}

				UbbCode uCode = new UbbCode();
				//生成评价
				//credfusername:评论用户 | credtusername:被评用户 states1：正面|2中性|3负面 sucessmoney价格 
				string insertcredit = "insert into "+Galraria.Utils.Fetch.TablePrefix+"procredit(credtype, credfusername, credtusername,credfdesc,credproName,credsucessmoney,credstat,protradeid)"
																						+ "values(" + creddtype + ",'" + Galraria.Utils.Text.SqlEncode(user.Name) + "','" +
																						Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(tuser)) + "','" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(oCredfDesc.ToString())) + 
																						"','" + Galraria.Utils.Text.SqlEncode(uCode.FilterXSS(dData.Rows[0]["proname"].ToString())) +
																						"'," + Int32.Parse(dData.Rows[0]["tramoney"].ToString()) + "," + Int32.Parse(oNewCredit.ToString()) + ", '" +
																						Galraria.Utils.Text.SqlEncode(productid.ToString()) + "')";
				// Writes happen in this order: the rating row, then the order's traiscredit, then
				// the rated user's buycredit or sellcredit, then the cached counts.
				// CreateCredeCache runs last so that its counts include the row just inserted.
				conn.Execute(insertcredit);

				//更新订单当前状态
				conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"protrade set traiscredit=" + Int32.Parse(traiscredit) + " where protradeid='" + Galraria.Utils.Text.SqlEncode(productid.ToString()) + "'");
				//更新被评用户状态
				conn.Execute(updateproc);
				//生成用户评价缓冲为了让其他用户查看响应速度快，最近1星期，1月，6月，大于6月的正面，中性，负面

				CreateCredeCache(conn, tuser);

				Galraria.bbs.Handlers.UtilityHandler.Prompt("评价签写成功。", "评价签写成功", "返回查看订单,trade.aspx?protradeid=" + productid.ToString() + "&s=2", "trade.aspx?protradeid=" + productid.ToString() + "&s=2", false, "", true);
			}

			/// <summary>
			///  获取信誉图标
			/// </summary>
			/// <param name="crede"></param>
			/// <returns></returns>
			public string GetCredePic(object crede)
			{
				// crede is parsed as a long, so a null or non-numeric value throws before any
				// branch runs.
				long iCrede = long.Parse(crede.ToString());
				string icredegif = "";

				// Each tier uses strict bounds, e.g. 25 gives xin2.gif and 120 gives xin4.gif. A
				// value of 4 or less, negatives included, gives xinxin.gif.
				if (4 >= iCrede)
				{
					icredegif = "xinxin.gif";
				}
				else if (4 < iCrede && iCrede < 10)
				{
					icredegif = "xin1.gif";
				}
				else if (11 < iCrede && iCrede < 40)
				{
					icredegif = "xin2.gif";
				}
				else if (41 < iCrede && iCrede < 90)
				{
					icredegif = "xin3.gif";
				}
				else if (91 < iCrede && iCrede < 150)
				{
					icredegif = "xin4.gif";
				}
				else if (151 < iCrede && iCrede < 250)
				{
					icredegif = "xin5.gif";
				}
				else if (251 < iCrede && iCrede < 500)
				{
					icredegif = "xinxin1";
				}
				else if (501 < iCrede && iCrede < 1000)
				{
					icredegif = "xinxin2";
				}
				else if (1001 < iCrede && iCrede < 2000)
				{
					icredegif = "xinxin3";
				}
				else if (2001 < iCrede && iCrede < 5000)
				{
					icredegif = "xinxin4";
				}
				else if (5001 < iCrede && iCrede < 10000)
				{
					icredegif = "xinxin5";
				}
				else if (10001 < iCrede && iCrede < 20000)
				{
					// From 10002 upward the names switch to the s_cap series, e.g. 15000 gives
					// s_cap_1.gif.
					icredegif = "s_cap_1.gif";
				}
				else if (20001 < iCrede && iCrede < 50000)
				{
					icredegif = "s_cap_2.gif";
				}
				else if (50001 < iCrede && iCrede < 100000)
				{
					icredegif = "s_cap_3.gif";
				}
				else if (100001 < iCrede && iCrede < 200000)
				{
					icredegif = "s_cap_4.gif";
				}
				else if (200001 < iCrede && iCrede < 500000)
				{
					icredegif = "s_cap_5.gif";
				}
				else if (500000 < iCrede)
				{
					// Values above 500000 reuse the image of the tier just below.
					icredegif = "s_cap_5.gif";
				}
				// A value that matches no branch returns the empty string.
				return icredegif;
			}

			/// <summary>
			/// 获取用户评价列表
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="username"></param>
			/// <returns></returns>
			public DataTable GetCreditList(Galraria.Data.Connection conn, object username)
			{
				// The query stacks 24 one-row counts with UNION ALL, and CreateCredeCache reads
				// them by position in this order: i = credtype × 12 + (credstat − 1) × 4 + window.
				// Window 0 is the current week, 1 the current month, 2 fewer than six month
				// boundaries back, and 3 more than six. Example: row 13 is credtype 1, credstat 1,
				// current month.
				string Sql = "";

				//一星期/月/六月 //完全根据当前时间来做，这里只用天数对比，也会比较方便的。
				Sql += "(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=0)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 " + " and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=1 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=2 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Week, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <1 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) <6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=1)" +
					"union all(SELECT  count(*) as c FROM " + Galraria.Utils.Fetch.TablePrefix + "procredit  where DATEDIFF(Month, creddate, getdate()) >6 and credtusername='" + Galraria.Utils.Text.SqlEncode(username.ToString()) + "' and credstat=3 and credtype=1)";

				// The windows overlap, because DATEDIFF counts calendar boundaries crossed rather
				// than elapsed days; a rating from this week is also counted in the month and
				// six-month rows. Each row holds its count in column c.
				DataTable CreditList_Rs = conn.GetDataTable(Sql);
				return CreditList_Rs;
			}
			/// <summary>
			/// 生成评价缓存
			/// </summary>
			/// <param name="conn"></param>
			/// <param name="user"></param>
			public void CreateCredeCache (Galraria.Data.Connection conn,object user)
			{
				// user is the rated username. Row i of GetCreditList becomes column ci of that
				// user's prostore row.
				DataTable CreditList_Rs = GetCreditList(conn, user);
				string Creditstr = "";//用于统计当前会员的评价情况--用于数据库保存
				string FildStr = "";//表字段,便于数据库操作识别
				//字段列表 c0 - c23

				DataTable  Rs = conn.GetDataTable("select top 1 id from "+Galraria.Utils.Fetch.TablePrefix+"prostore where username='" + Galraria.Utils.Text.SqlEncode(user.ToString()) + "'");
				//把数据存放在一行中，数据库会快些
				if (((int)Rs.Rows.Count) <= 0)
				{
					//评价集合

					for (int i = 0; i < 24; i++)
					{
						// Insert path, for a user without a prostore row: builds the column list
						// c0,…,c23 and the matching value list, each joined by commas with none
						// after the last item.
						Creditstr += CreditList_Rs.Rows[i]["c"].ToString();
						FildStr += "c" + i;
						if (i < 23)
						{
							Creditstr += ",";
							FildStr += ",";
						}
					}
					// The counts come from count(*) results, so they are inserted as unquoted
					// numbers, e.g. values ('name',5,0,1,…).
					string MkProSql="insert into " + Galraria.Utils.Fetch.TablePrefix + "prostore(username, " + FildStr + ")values('" +
							Galraria.Utils.Text.SqlEncode(user.ToString()) + "'," + Creditstr + ") ";
					conn.Execute(MkProSql);
				}
				else
				{
					// Update path: builds "c0=5,c1=0,…" with a comma before every item except the
					// first, and rewrites all 24 columns on the rows with that username.
					for (int i =0; i< 24; i++)
					{
						if (0 < i)
						{
							Creditstr += ",";
						}
						Creditstr = Creditstr + "c" + i + "=" + CreditList_Rs.Rows[i]["c"].ToString();
					}
					conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "prostore set " + Creditstr + " where username='" +
											Galraria.Utils.Text.SqlEncode(user.ToString()) + "'");
				}
			}
		}
	}
}
