/*
 * Computes paging state (current page, page count, records skipped) from a record total and page
 * size, and builds the links for moving between pages. Calculate reads the requested page from the
 * "page" query value, clamps it into range, and adds "total" to the parameter collection.
 * QueryString turns that collection into link parameters. InitPager then either only fixes the
 * base URL with a {p} page placeholder, when the PagerAtServer setting is true, or returns a
 * script block that calls a client pager function with that URL and the counts. setPage fills {p}
 * with a page number.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.UI;
using System.Web.UI.WebControls;


namespace Galraria.bbs.Kernel
{
    ///<summary>
    /// 类名：TempPager
    /// 描述：翻页变量控制，辅助页面翻页显示。
    ///</summary>
    public class TempPager
    {

        public TempPager()
        {
            // Defaults: page 1 of 1, 25 records per page, no records, counts shown, plain links,
            // pager style 1 (Module.BoardList).
            InitValue();
        }
        #region -初始化参数-
        /// <summary>
        /// 初始化当前目前参数
        /// </summary>
        private void InitValue()
        {
            _currentPage = 1;
            _maxpage = 1;
            _per = 25;
            _total = 0;
            _showCounts = true;
            _alternate = false;
            isBoardList = false;
            _module = 1;
        }
        #endregion

        #region -定义-
        public int _currentPage;
        public int _maxpage;
        public int _per;
        public int _total;
        public int _module;
        public bool _showCounts;
        public bool _alternate;
        public NameValueCollection m_itemColl;
        public string _url;
        public string _target;
        public string jsfuncs;

        /// <summary>
        /// 翻页样式 (_module)
        /// </summary>
        public class Module
        {
            public const int Common = 0;
            public const int BoardList = 1;
        }
        public string _pagestr;
        public bool countsIsVisible;
        public bool isServerPage;
        public bool isBoardList;
        #endregion

        #region -公开属性-

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set { _currentPage = value; }
        }
        public string PageStr
        {
            get { return _pagestr; }
        }
        /// <summary>
        /// 最大页数
        /// </summary>
        public int MaxPage
        {
            get { return _maxpage; }
            set { _maxpage = value; }
        }
        /// <summary>
        /// 每页记录数
        /// </summary>
        public int Per
        {
            get { return _per; }
            set { _per = value; }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total
        {
            get { return _total; }
            set { _total = value; }
        }
        /// <summary>
        /// 是否显示计数字符串
        /// </summary>
        public bool ShowCounts
        {
            get { return _showCounts; }
            set { _showCounts = value; }
        }

        //是否使用伪装链接
        bool AlternateUrl
        {
            get { return _alternate; }
            set { _alternate = value; }
        }
        /// <summary>
        /// 之前已显示的记录数
        /// </summary>
        public int PreviousRecords
        {
            // Example: page 3 with 25 per page skips 50 records; page 1 skips none.
            get { return _per * (_currentPage - 1); }
        }
        /// <summary>
        /// 取得当前页面的QueryString
        /// </summary>
        public string QueryString
        {

            get
            {
                // Each pair ends with "&", so "page={p}" can be appended directly: a=1 and b=2
                // give "?a=1&b=2&". With no items the result is just "?".
                string qstring = "?";
                if (m_itemColl == null)
                    return qstring;
                foreach (string key in Items.AllKeys)
                {
                    qstring += key + "=" + Items[key] + "&";
                }
                return qstring;
            }
        }
        /// <summary>
        /// 参数数组
        /// </summary>
        NameValueCollection Items
        {
            get
            {
                if (m_itemColl == null)
                {
                    m_itemColl = new NameValueCollection();
                }
                return m_itemColl;
            }
        }
        /// <summary>
        /// 自定义翻页链接
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        #endregion
        #region -公开方法-
        public void SetItem(string name, string value)
        {
            // NameValueCollection.Add keeps any earlier value for the same key, and the indexer
            // then returns the values comma-joined.
            Items.Add(name, HttpContext.Current.Server.UrlEncode(value));
        }
        public void SetItem(string name, object value)
        {
            // value must be non-null, because ToString is called on it.
            Items.Add(name, HttpContext.Current.Server.UrlEncode(value.ToString()));
        }

        /// <summary>
        /// /取得记录总数，只有第一次获取，如果没有获取到，则设置的也没有效果
        /// </summary>
        /// <returns></returns>
        public bool GetTotal()
        {
            String s_count = Fetch.Get("total");

            // The total is only taken from a GET request whose "total" value is numeric. Calculate
            // adds "total" to the link parameters, so later pages can reuse the count instead of
            // recounting.
            if (RegExp.IsNumeric(s_count) && HttpContext.Current.Request.HttpMethod == "GET")
            {
                _total = int.Parse(s_count);
                return true;
            }
            return false;
        }
        public void Calculate()
        {
            String s_page = Fetch.Get("page");
            _currentPage = RegExp.IsNumeric(s_page) ? int.Parse(s_page) : 1;
            // Rounds up: total 51 and per 25 gives 2 with remainder 1, so 3 pages. Total 0 still
            // yields one page. Per must not be zero.
            _maxpage = _total / _per;
            if (_total % _per != 0) _maxpage++;
            _maxpage = Math.Max(_maxpage, 1);
            // Clamps the requested page into 1..maxpage, so "page=9" with 3 pages shows page 3.
            _currentPage = Math.Max(Math.Min(_currentPage, _maxpage), 1);
            SetItem("total", _total);
        }

        /// <summary>
        /// 按给定的当前页计算页数
        /// </summary>
        public void Calculate(int currentPage)
        {
            // Same rounding as the parameterless Calculate: (51 + 24) / 25 = 3.
            _maxpage = Math.Max((_total + _per - 1) / _per, 1);
            _currentPage = Math.Max(Math.Min(currentPage, _maxpage), 1);
            SetItem("total", _total);
        }

        /// <summary>
        /// 依中断参数输出翻页
        /// </summary>
        public string InitPager()
        {
            // bool.Parse throws if the PagerAtServer setting is missing or is not "true" or
            // "false".
            isServerPage = bool.Parse(Config.Settings["PagerAtServer"]);
            if (isServerPage)
            {
                if (_url == null)
                    _url = HttpContext.Current.Request.RawUrl + QueryString + "page={p}";
                else
                {
                    // Keeps the text before the first '?' and after the last one, so
                    // "list.aspx?x=1?page={p}" becomes "list.aspx?page={p}".
                    string[] sTemp = _url.Split('?');
                    if (sTemp.Length >= 2)
                    {
                        _url = sTemp[0] + "?" + sTemp[sTemp.Length - 1];
                    }
                }
                return "";
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("<script language='javascript' type='text/javascript'>\r\n<!--\r\n");
            // $BaseURL is a placeholder that is replaced below by the final URL. The last argument
            // passes the style value from _module.
            sb.Append("\tvar strPager = pager('templates/" + TemplateInfo.CurrentTemplateName + "/skins/" + TemplateInfo.CurrentSkinName + "/icon/','$BaseURL', " +
                _currentPage + ", " + _maxpage + ", " + _total + ", " + _per + ", " + ((_showCounts) ? "1" : "0")
                + ", " + _module + ");\r\n");
            sb.Append("\tdocument.write(strPager);\r\n");
            sb.Append("//-->\r\n</script>");
            if (_alternate)
            {
                // Replaces the trailing page number of a rewritten URL with {p}: "/board_5_2.aspx"
                // becomes "/board_5_{p}.aspx". If the pattern does not match, RawUrl is kept
                // unchanged and contains no {p}.
                if (_url == null)
                    _url = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request.RawUrl, @"(^.*[,_\/]{1})\d+(\/index)?([,_\/]{1}\d+)?\.aspx$", "$1{p}.aspx", RegexOptions.IgnoreCase);

                sb.Replace("$BaseURL", (_url));
            }
            else
            {
                if (_url == null) _url = HttpContext.Current.Request.RawUrl + QueryString + "page={p}";
                sb.Replace("$BaseURL", (_url));
            }
            return sb.ToString();



        }
        public string setPage(string s,int i)
        {
            // Example: "list.aspx?page={p}" with 4 gives "list.aspx?page=4". A null template
            // returns null.
            if(s!=null)
            return s.Replace("{p}",i.ToString());
            return null;
        }
        #endregion
        #region -私有方法-
        protected void GetBarString(HtmlTextWriter output)
        {
            // Writes this object's string form to the output and stores the same text in _pagestr,
            // which PageStr returns.
            output.Write(this.ToString());
            _pagestr = this.ToString();
        }
        #endregion
    }
}
