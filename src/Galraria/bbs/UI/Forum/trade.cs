/*
 * Runs the trade page, choosing an action from the "s" query value. "1" loads a product for a
 * buyer and pays on a form post. "2" loads a trade and lets the seller update it. "3-1" and "3-2"
 * close a trade. "3" saves the user's payment account to the database and the user cookie. "4"
 * builds a signed query for the payment gateway and redirects to it. The query values are read
 * lazily through cached properties. The credit-picture properties depend on mproduct, which only
 * the "1" branch sets.
 */
using System;
using System.Data;
using System.Web;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
	public class trade : Main
	{
		private string _mA_ = null;
		private string mProtradeId = null;
		private int mProductId = 0;

		private string mbuycredit = null;
		private string msellcredit = null;

		/// <summary>
		/// Defaults to "0" when "s" is absent; "0" matches no branch, so nothing is loaded or
		/// changed.
		/// </summary>
		protected string _A_
		{
			get
			{
				if ( _mA_ == null )
				{
					_mA_ = Request.QueryString["s"] == null ? "0" : Request.QueryString["s"].ToString();
				}
				return _mA_;
			}
		}

		protected string ProtradeId
		{
			get
			{
				// The value is cached only when Fetch.Get returns non-null; a null result is
				// fetched again on each read.
				if ( mProtradeId == null )
				{
					mProtradeId = Galraria.Utils.Fetch.Get("protradeid");
				}
				return mProtradeId;
			}
		}

		protected int ProductId
		{
			get
			{
				// 0 doubles as "not read yet", so a missing id is reread on each access. int.Parse
				// throws if the fetched text is not an integer.
				if ( mProductId == 0 )
				{
					mProductId = Request.QueryString["productid"] == null ? 0 : int.Parse(Galraria.Utils.Fetch.Get("productid"));
				}
				return mProductId;
			}
		}

		protected Galraria.bbs.Entity.Article.product mproduct;
		

		/// <summary>
		/// Needs mproduct to be set before the first read. The setter stores the converted picture,
		/// not the raw value.
		/// </summary>
		public string buycredit
		{
			get
			{
				if ( mbuycredit == null )
				{
					mbuycredit = mproduct.GetCredePic(user.buycredit);
				}
				return mbuycredit;
			}
			set
			{
				mbuycredit = mproduct.GetCredePic(value);
			}
		}

		public string sellcredit
		{
			get
			{
				if ( msellcredit == null )
				{
					msellcredit = mproduct.GetCredePic(user.sellcredit);
				}
				return msellcredit;
			}
			set
			{
				msellcredit = mproduct.GetCredePic(value);
			}
		}

		protected DataTable GetCounterPro;
		protected DataTable GetTrade;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			_TplNav_.Add("控制面版", "user_edit.aspx");

			if ( "1" == _A_ )
			{
				if ( ProductId == 0 )
				{
					Response.End();
				}
				GetCounterPro = new Galraria.bbs.Entity.Article.product().GetCounterPro(conn, 0, ProductId);
				// Compares the seller's name in the first returned row with the current user, so a
				// user can't buy their own product.
				if ( user.Name == GetCounterPro.Rows[0]["username"].ToString() )
				{
					Galraria.bbs.Handlers.UtilityHandler.Prompt("不能购买自己出售的商品。");
				}

				// Payment runs only when the form was posted with a "send" field; a plain GET only
				// shows the product.
				if ( Request.Form["send"] != null )
				{
					new Galraria.bbs.Entity.Article.product().PayProduct(conn, user);
				}

				// Assigned here so the buycredit and sellcredit properties can render later in
				// this request.
				mproduct = new Galraria.bbs.Entity.Article.product();
			}
			else if ( "2" == _A_ )
			{
				if ( ProtradeId == null )
				{
					Response.End();
				}
				if ( Request.Form["send"] != null )
				{
					// 交易  卖家 提交  信息
					new Galraria.bbs.Entity.Article.product().UpdatePayProduct(conn, user);
				}
				GetTrade = new Galraria.bbs.Entity.Article.product().GetTrade(conn, ProtradeId);
			}
			else if ( "3-1" == _A_ ) // 买家 关闭  交易
			{
				if ( ProtradeId == null )
				{
					Response.End();
				}

				if ( Request.Form["send"] != null )
				{
					new Galraria.bbs.Entity.Article.product().CloseTrade(conn, user, ProtradeId);
				}
			}
			else if ( "3-2" == _A_ ) // 卖家 关闭 交易
			{
				if ( ProtradeId == null )
				{
					Response.End();
				}
				new Galraria.bbs.Entity.Article.product().SuccessCloseTrade(conn, user, ProtradeId);
			}
			else if ( "3" == _A_ )
			{
				if ( Request.QueryString["vheadfoot"] != null )
				{
					_TplHeader_.Visible = false;
					_TplFooter_.Visible = false;
				}

				if ( Request.Form["send"] != null )
				{
					object trafutong = Request.Form["trafutong"] ;
					if ( trafutong != null )
					{
						string strsql = "update "+Galraria.Utils.Fetch.TablePrefix+"user set trafutong=@trafutong where userid=@UserID";
						IDbDataParameter par_trafutong = conn.CreateParameter();
						par_trafutong.ParameterName = "@trafutong";
						par_trafutong.DbType = System.Data.DbType.String;
						par_trafutong.Size = 255;
						par_trafutong.Value = trafutong;
					

						IDbDataParameter par_userid = conn.CreateParameter();
						par_userid.ParameterName = "@UserID";
						par_userid.DbType = System.Data.DbType.Int32;
						par_userid.Size = 4;
						par_userid.Value = user.UserID;
						conn.ExecuteNonQuery(strsql,par_trafutong,par_userid);

						// The cookie copy is updated so it matches the column just saved.
						HttpCookie mCookie = Utils.Cookie.Get("user");

						mCookie.Values["trafutong"] = trafutong.ToString();
						Utils.Cookie.Save(mCookie);

						// GetLocalUrl returns null for a target on another host or scheme; then
						// the user sees the saved alert instead of being redirected.
						string reurl = Request.QueryString["reurl"] == null ? null : GetLocalUrl(Server.UrlDecode(Request.QueryString["reurl"].ToString()));
						if ( reurl != null )
						{
							Response.Write("<script>parent.window.location.href='"+JavaScriptEncode(reurl)+"';</script>");						
						}
						else
						{
							UtilityHandler.UserAlert("保存成功。");
						}
						// Returning skips the rest of the page logic once the account is saved.
						return;
					}


				}
			}
			else if ( "4" == _A_ ) // 产生 支付信息   转向财付通  支付
			{
				DataTable dt = new Galraria.bbs.Entity.Article.product().GetProTrade(conn,ProtradeId);
				if ( dt.Rows.Count <= 0 )
				{
					UtilityHandler.UserAlert("错误的参数：没有找到你要买的商品，请联系管理员。");
				}
				string seller = dt.Rows[0]["trafutong"].ToString();
				if ( String.Empty == seller )
				{
					UtilityHandler.Prompt("卖家财付通帐号未设定，请联系卖家以续继正常交易。");
				}

				string notifyURL  = "http://" + Request.Url.Host + ("80" == Request.Url.Port.ToString() ? "" : ":" + Request.Url.Port.ToString()) + Request.RawUrl.ToString() ;
				notifyURL = notifyURL.Substring(0,notifyURL.LastIndexOf("/")+1);
			
				string Parameter0 = "cmdno=12"; // 接口编号
				// Characters that would split or alter the query string are removed from the
				// seller account and product name.
				string Parameter1 = "&seller=" + seller.Replace("&","").Replace("=","").Replace("#","") ;// 卖家财付通帐号	
				string Parameter2 = "&mch_name=" + dt.Rows[0]["protradeid"].ToString() +"_"+ dt.Rows[0]["proname"].ToString().Replace("<","").Replace(">","").Replace("'","").Replace("\"","").Replace("%","").Replace("&","").Replace("=","").Replace("#","").Replace("+",""); // 商品名称	
				string Parameter3 = "&mch_price=" + dt.Rows[0]["tramoney"].ToString();   // 商品价格
				// 运费承担方式
				string Parameter4 =  "0"== dt.Rows[0]["protrasport"].ToString() ? "&fee_payer=0": ("1"== dt.Rows[0]["protrasport"].ToString() ? "&fee_payer=1" : "&fee_payer=2");
				// 运费
				string Parameter5 =  "1"== dt.Rows[0]["trauseport"].ToString() ? "&fee1=" + dt.Rows[0]["tragivemoney"].ToString() : "&fee1=0";
				// trauseport picks which of fee1 or fee2 carries tragivemoney; the other, and both
				// when it is neither 1 nor 2, are sent as 0.
				string Parameter6 =  "2"== dt.Rows[0]["trauseport"].ToString() ? "&fee2=" + dt.Rows[0]["tragivemoney"].ToString() : "&fee2=0";
				// 交易备注
				string Parameter7 = ""==dt.Rows[0]["trafmsg"].ToString() ? "" : "&mch_desc=" + dt.Rows[0]["trafmsg"].ToString().Replace("<","").Replace(">","").Replace("'","").Replace("\"","").Replace("%","").Replace("&","").Replace("=","").Replace("#","").Replace("+","");
				// 支付后返回URL 即 买、家取回数据库URL（重要参数）
				string Parameter8 =  "&mch_url="+notifyURL+"viewproitem.aspx?protradeid="+dt.Rows[0]["protradeid"].ToString()+"";
				// mch_type=1 is added only when protrasport is not "0".
				string Parameter9 = "0"==dt.Rows[0]["protrasport"].ToString() ? "" : "&mch_type=1";
				string Parameter10 =  "&chnid=" + Config.Settings["futongacount"].ToString();  //财付通账号
				string Parameter11 =  "&key=" + Config.Settings["futongkey"].ToString();  // 密钥
				string Parameter12 =  "&mch_vno=" + dt.Rows[0]["protradeid"].ToString();   // 交易编号
				string Parameter13 =  "&mch_returl=" + notifyURL + Utils.Fetch.GetCurrentForumSystemConfigInfo().TenPay_ReturnUrl;  //返回URL

				string Parameter ="" ; // 加入验证数据

				string Parameter_ = "" ; // 加入验证数据
				// The order here sets the exact signed string: parts 0 to 10, then 12 and 13, then
				// the key part 11 last. The sign is the MD5 of this string, so reordering changes
				// the signature.
				Parameter_ = Parameter0 + Parameter1 + Parameter2 + Parameter3 + Parameter4 + Parameter5 + Parameter6 +  Parameter7   + Parameter8 + Parameter9 + Parameter10 + Parameter12 +Parameter13+ Parameter11; 
				string MD5Parameter = Galraria.Utils.Text.MD5(Parameter_); 
				//  取加密  验证数据
				Parameter = Parameter_ + "&sign=" +  MD5Parameter ; 

				// 到财付通 请求
				string SendPay = CurrentForumSystemConfigInfo.TenPay_PayGateUrl+Parameter;
				Response.Redirect(SendPay);
			}
		}

		private string GetLocalUrl(string url)
		{
			Uri target;
			if ( url == null || !Uri.TryCreate(Request.Url, url, out target) )
				return null;
			if ( ( target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps ) || String.Compare(target.Host, Request.Url.Host, true) != 0 )
				return null;
			return target.AbsoluteUri;
		}

		protected override void OnInit(EventArgs e)
		{
			UtilityHandler.RequireLogin();
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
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
	}
}
