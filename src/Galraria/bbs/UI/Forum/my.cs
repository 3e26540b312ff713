/*
 * Trade and activity page of the personal centre. The a query value picks which DataTable fills
 * GetMyCrede. a=0, or a absent (read as -1), loads GetCountPro. a=1 loads GetCrede and a=2 loads
 * GetCredeS, both filtered by the stat value. a=10, 11 and 12 load the user's PK, convene and
 * reward lists through a ten-per-page pager, whose links call ajaxpage with msgdlg8. Header and
 * footer templates are hidden for every value of a.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using static Galraria.bbs.Entity.Article;


namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// my 的摘要说明。
    /// </summary>
    public class my : Galraria.bbs.Kernel.Main
    {
        #region 
        public TempPager _TplPager = null;
        public my()
        {
        }

        public Galraria.bbs.Entity.pay mPay = new Galraria.bbs.Entity.pay();
        public System.Data.DataTable GetMyCrede;

        private string _mA_ = null;
        private string _mStat_ = null;
        /// <summary>
        /// _A_ and _Stat_ read the query string once and cache the text. Absent values become "-1"
        /// and "0".
        /// </summary>
        public string _A_
        {
            get
            {
                if (_mA_ == null)
                {
                    _mA_ = Request.QueryString["a"] == null ? "-1" : Request.QueryString["a"].ToString();
                }
                return _mA_;
            }
        }

        public string _Stat_
        {
            get
            {
                if (_mStat_ == null)
                {
                    _mStat_ = Request.QueryString["stat"] == null ? "0" : Request.QueryString["stat"].ToString();
                }
                return _mStat_;
            }
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            _TplPager = new TempPager();
            _TplPager.Per = 10;
            _TplPager._module = 0;
            _TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg8');return false;\"";

            _TplNav_.Add("个人管理中心", "my.aspx");
            _TplNav_.Add("我的交易", "");

            // Any a value not handled here leaves GetMyCrede null.
            if ("0" == this._A_ || "-1" == this._A_)
            {
                GetMyCrede = new Galraria.bbs.Entity.Article.product().GetCountPro(conn, user);
            }
            else if ("1" == this._A_)
            {
                // int.Parse throws when stat is not numeric; an absent stat is parsed as 0.
                GetMyCrede = new Galraria.bbs.Entity.Article.product().GetCrede(conn, int.Parse(_Stat_), user);
            }
            else if ("2" == this._A_)
            {
                GetMyCrede = new Galraria.bbs.Entity.Article.product().GetCredeS(conn, int.Parse(_Stat_), user);
            }
            else if ("10" == _A_)
            {
                GetMyCrede = new Galraria.bbs.Entity.Article.mymsg().GetMyPk(conn, user, _TplPager);
                _TplPager._url = "my.aspx?a=10&page={p}";
            }
            else if ("11" == _A_)
            {
                GetMyCrede = new Galraria.bbs.Entity.Article.mymsg().GetMyConvene(conn, user, _TplPager);
                _TplPager._url = "my.aspx?a=11&page={p}";
            }
            else if ("12" == _A_)
            {
                GetMyCrede = new Galraria.bbs.Entity.Article.mymsg().GetMyReward(conn, user, _TplPager);
                _TplPager._url = "my.aspx?a=12&page={p}";
            }
            _TplHeader_.Visible = false;
            _TplFooter_.Visible = false;

        }

        #endregion


        #region
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            UtilityHandler.RequireLogin();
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
    }
}
