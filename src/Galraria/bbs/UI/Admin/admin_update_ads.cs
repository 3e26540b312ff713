/*
 * Admin page that edits the advertising scheme of one board. Page_Load reads the action, board id
 * and scheme id from the request. It then rebuilds six ad slots: top, bottom, float, fixed
 * picture, post and page text. Each slot gets a schedule string built by GetFixDate, GetFixTime or
 * GetMixDate and prefixed by GetTime. The escaped values are joined with "<>" into ads_con. With
 * action=edit and AddNewTemp posted, EditTemp writes ads_con to board_ads and rebuilds the board's
 * cache file; without AddNewTemp, InitData splits the stored setting back into initarray for the
 * form. The action deletereset instead removes the board's board_ads rows and its cached XML file,
 * and TimeTips turns a stored schedule string back into readable text.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Galraria.Utils;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Admin
{
    /// <summary>
    /// admin_update_ads 的摘要说明。
    /// </summary>
    public class admin_update_ads : Kernel.AdminMain
    {

        /// <summary>
        /// Request values; boardid and ads_id are parsed with int.Parse wherever they reach SQL or
        /// a URL, so non-numeric text throws there.
        /// </summary>
        protected string action;
        protected string boardid;
        protected string ads_id;
        protected string ads_type;
        protected string description;

        protected string ads_top;
        protected string ads_bottom;

        protected string ads_float_on;
        protected string ads_float_picurl;
        protected string ads_float_linkurl;
        protected string ads_float_picwidth;
        protected string ads_float_picheight;

        protected string ads_picad_on;
        protected string ads_picad_picurl;
        protected string ads_picad_linkurl;
        protected string ads_picad_picwidth;
        protected string ads_picad_picheight;

        protected string ads_post_on;
        protected string ads_post;

        protected string ads_text_on;
        protected string ads_text_board;
        protected string ads_text_seting;
        protected string ads_text;


        /// <summary>
        /// Schedule strings, one per slot, each "mode|details" as returned by GetTime; statfix
        /// belongs to the picad slot and statpagetext to the text slot.
        /// </summary>
        protected string stattop;
        protected string statbottom;
        protected string statfloat;
        protected string statfix;
        protected string statpagetext;
        protected string statpost;

        /// <summary>
        /// The 24 slot values, each followed by "&lt;&gt;"; this is the setting column that
        /// EditTemp writes.
        /// </summary>
        private string ads_con;

        /// <summary>
        /// Values read by the form. By default it holds 25 empty entries; InitData replaces them
        /// with the stored setting split on "&lt;&gt;".
        /// </summary>
        protected string[] initarray;

        public admin_update_ads()
        {
        }

        #region 代码
        /// <summary>
        /// 弹出一个警示框,并且指定警示后跳转的页面
        /// </summary>
        /// <param name="msg">警示框消息</param>
        /// <param name="gourl">跳转页面</param>
        private void alert(string msg, string gourl)
        {
            // Writes a script that shows msg and then redirects to gourl; both are placed between
            // single quotes as given. Response.End then ends the response, so no more page output
            // follows the alert.
            Response.Write("<script type=\"text/javascript\" language=\"javascript\">");
            Response.Write("alert('" + msg + "');location.href='" + gourl + "';");
            Response.Write("</script>");
            Response.End();
        }

        private string GetTime(string type, string time)
        {
            // Prefixes the schedule mode to its details. An empty or null mode means no selection
            // and falls back to "1|30": the daily mode with hour 30, which TimeTips shows as no
            // playback all day. For example, type "1" with time "8" gives "1|8".
            if (type == string.Empty || type == null)
            {
                return "1|30";
            }
            else
            {
                return type + "|" + time;
            }
        }

        private string GetFixTime(string str)
        {
            // Hour for the daily mode; a missing value becomes "30", the same no-playback hour
            // that GetTime uses.
            if (string.Empty == str || str == null)
            {
                str = "30";
            }
            return str;
        }

        private string GetFixDate(string date1, string date2)
        {
            // Builds the detail "start,end" for the fixed-range mode 0. Both dates must be
            // non-empty and start must be strictly before end; otherwise the result is "". When
            // the edit form is being saved (AddNewTemp present), the admin is also alerted and
            // sent back to the edit page for this board and scheme.
            if (date1 == string.Empty || date2 == string.Empty)
            {
                if (action == "edit")
                {
                    if (Request["AddNewTemp"] != null)
                    {
                        // int.Parse makes a non-numeric boardid or adsid throw here instead of
                        // redirecting.
                        alert("对不起，起始或结束日期不能为空！请重新填写", "admin_update_ads.aspx?action=edit&boardid=" + int.Parse(boardid) + "&adsid=" + int.Parse(ads_id));
                        return "";
                    }
                    return "";
                }
                return "";
            }
            else
            {
                // Computes date1 minus date2, so zero or a positive value means start is on or
                // after end. A start one day after the end gives TotalDays 1 and is rejected; a
                // start one day before gives -1 and "start,end" is returned. DateTime.Parse throws
                // on text that is not a date.
                TimeSpan DateDiff = DateTime.Parse(date1).Subtract(DateTime.Parse(date2));
                if (DateDiff.TotalDays > 0 || DateDiff.TotalDays == 0)
                {
                    if (action == "edit")
                    {
                        if (Request["AddNewTemp"] != null)
                        {
                            alert("对不起，起始日期不能大于或等于结束日期，请重新填写!", "admin_update_ads.aspx?action=edit&boardid=" + int.Parse(boardid) + "&adsid=" + int.Parse(ads_id));
                            return "";
                        }
                        return "";
                    }
                    return "";
                }
                else
                {
                    return date1 + "," + date2;
                }
            }
        }

        private string GetMixDate(string month, string day, string week, string hour)
        {
            // Joins the mixed-mode fields as month|day|week|hour. Each missing field gets the
            // value TimeTips reads as no playback for that part: 13 for month, 33 for day, 8 for
            // week and 30 for hour, so all-empty input gives "13|33|8|30". Comma lists such as
            // "1,6" pass through unchanged.
            string result = "";
            if (month == string.Empty || month == null)
            {
                month = "13";
            }
            if (day == string.Empty || day == null)
            {
                day = "33";
            }
            if (week == string.Empty || week == null)
            {
                week = "8";
            }
            if (hour == string.Empty || hour == null)
            {
                hour = "30";
            }
            result = month.ToString() + "|" + day.ToString() + "|" + week.ToString() + "|" + hour.ToString();
            return result;
        }
        #endregion

        /// <summary>
        /// 得到广告时间的提示设置
        /// </summary>
        /// <param name="timeset"></param>
        protected void TimeTips(string timeset)
        {
            // Writes a description of a stored schedule split on '|', where tips[0] is the mode.
            // For mode 2 the layout is mode|dayorweek|month|day|week|hour, as assembled in
            // Page_Load. For example, "2|0|13|10|8|10" reads as no month, the 10th of each month,
            // at 10 o'clock.
            string[] tips = null;
            char[] spchar = { '|' };
            if (timeset != string.Empty && timeset != null)
            {
                tips = timeset.Split(spchar);
            }
            else
            {
                // Empty or null input prints only the note on how mixed settings combine; tips
                // stays null, so the switch below is skipped.
                Response.Write("<font color=\"red\" weight=\"bold\">特别说明：</font>采用混合设置时,只有全部条件成立时才播放广告，比如如果设置为(全年不播放、每月的10号、每天的10点播放）时都不会播放广告。其它情况类推。<br/>");
            }
            // A value without any '|' writes nothing further.
            if (tips != null && tips.Length > 1)
            {
                Response.Write("当前选择的是:");
                switch (tips[0].ToString())
                {
                    case "0":
                        Response.Write("<font color=\"red\">固定的日期段播放广告</font>，具体设置是:");
                        char[] splchar = { ',' };
                        // The mode 0 detail is "start,end", and both halves are shown.
                        Response.Write("从<font color=\"blue\">" + tips[1].Split(splchar)[0].ToString() + "</font> 到 <font color=\"blue\">" + tips[1].Split(splchar)[1].ToString() + "</font>之间不间隔播放广告。<br/>");
                        break;
                    case "1":
                        Response.Write("<font color=\"red\">固定每天某个时间播放</font>，具体设置是:");
                        // Hour 30 is the no-playback value supplied by GetFixTime and GetTime.
                        if (tips[1].ToString() == "30")
                        {
                            Response.Write("全天不播放广告。<br/>");
                        }
                        else
                        {
                            Response.Write("每天的<font color=\"red\">" + tips[1].ToString() + "</font>点播放广告。<br/>");
                        }
                        break;
                    case "2":
                        Response.Write("<font color=\"red\">月、日、小时等混合设置</font>,具体设置是:");
                        char[] splteach = { ',' };
                        //计算年份段
                        if (tips[2].Split(splteach).Length <= 1 && tips[2] == "13")
                        {
                            Response.Write("全年不播放、");
                        }
                        else
                        {
                            Response.Write("每年的<font color=\"red\">" + tips[2].ToString() + "</font>月份、");
                        }
                        //月或周
                        if (tips[1].ToString() == "0")
                        {
                            if (tips[3].Split(splteach).Length <= 1 && tips[3] == "33")
                            {
                                Response.Write("全月不播放、");
                            }
                            else
                            {
                                Response.Write("每月的<font color=\"blue\">" + tips[3].ToString() + "</font>号、");
                            }
                        }
                        else if (tips[1].ToString() == "1")
                        {
                            // Week 8 means no weekday is selected; the message printed for it uses
                            // the same whole-month wording as day 33.
                            if (tips[4].Split(splteach).Length <= 1 && tips[4] == "8")
                            {
                                Response.Write("全月不播放、");
                            }
                            else
                            {
                                Response.Write("每周的周<font color=\"red\">" + tips[4].ToString() + "</font>、");
                            }
                        }
                        //小时
                        if (tips[5].Split(splteach).Length <= 1 && tips[5] == "30")
                        {
                            Response.Write("全天不播放。<br/>");
                        }
                        else
                        {
                            Response.Write("每天的<font color=\"blue\">" + tips[5].ToString() + "</font>点播放广告。<br/>");
                        }
                        Response.Write("<font color=\"red\" weight=\"bold\">特别说明：</font>设置根据月-日(周)-时来判断，只有全部条件成立时才播放广告，比如如果设置为(全年不播放、每月的10号、每天的10点播放）时都不会播放广告。其它情况类推。<br/>");
                        break;
                    // Modes other than 0, 1 and 2, such as the "5|" stored for an unknown
                    // selector, are reported as not yet set.
                    default:
                        Response.Write("还没有广告时间设置,请进行设置！<br/>");
                        break;
                }
            }

        }




        private void Page_Load(object sender, System.EventArgs e)
        {
            // Missing query or form values become "", so the string checks below never meet null.
            action = Request["action"] == null ? "" : Request["action"].ToString();
            ads_id = Request["adsid"] == null ? "" : Request["adsid"];
            boardid = Request["boardid"] == null ? "" : Request["boardid"];

            // Compared case-insensitively. Removes every board_ads row for this board and the
            // board's cached XML file; int.Parse throws on a non-numeric boardid.
            if (action.ToLower() == "deletereset")
            {
                //删除当前论坛方案使用
                string sql = "delete from " + Galraria.Utils.Fetch.TablePrefix + "board_ads where boardid=" + int.Parse(boardid);
                conn.Execute(sql);
                string filenamepath = Galraria.Utils.Fetch.MapPath("files/localfiles/forum_ads_" + boardid.ToString() + ".xml");
                // The file is deleted only if it exists; a failed delete reports a permission
                // message for the files folder.
                if(System.IO.File.Exists(filenamepath))
                {
                    try{
                        System.IO.File.Delete(filenamepath);
                    }catch(Exception){
                        Throw("取消广告方案修改失败,请检查files文件夹是否有相应权限。",null,"返回版面设置页,admin_board_alter.aspx?boardid="+int.Parse(boardid),null,false);
                    }
                    finally{
                        Throw("广告方案修改成功。",null,"返回版面设置页,admin_board_alter.aspx?boardid="+int.Parse(boardid),null,false);
                    }

                }
                // Reached when there is no cache file to delete.
                Throw("广告方案修改成功。",null,"返回版面设置页,admin_board_alter.aspx?boardid="+int.Parse(boardid),null,false);
            }



            string temp1 = "";
            string temp2 = "";
            #region posted variables
            // Each of the six slots below follows the same pattern. It reads the content fields,
            // then the schedule selector (0 fixed dates, 1 daily hour, 2 mixed). The matching
            // helper builds the details, and GetTime puts the selector in front.
            ads_type = Request["ads_type"] == null ? "" : Request["ads_type"];
            description = Request["description"] == null ? "" : Request["description"];

            ads_top = Request["ads_top"] == null ? "" : Request["ads_top"];
            temp1 = Request["topselect"] == null ? "" : Request["topselect"].ToString();
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["topfix1"] == null ? "" : Request["topfix1"].ToString(), Request["topfix2"] == null ? "" : Request["topfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["stattop"] == null ? "" : Request["stattop"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["topmonth"] == null ? "" : Request["topmonth"], Request["topday"] == null ? "" : Request["topday"].ToString(), Request["topweek"] == null ? "" : Request["topweek"].ToString(), Request["topperhour"] == null ? "" : Request["topperhour"].ToString());
                // The day-or-week flag goes before the mixed fields and defaults to 0 (day of
                // month). For example, posting no fields gives "0|13|33|8|30", which GetTime below
                // turns into "2|0|13|33|8|30".
                temp2 = Request["topdayorweek"] != null ? Request["topdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                // An unknown selector such as "5" is stored by GetTime as "5|"; an empty selector
                // becomes "1|30".
                temp2 = "";
            }
            stattop = GetTime(temp1, temp2);

            ads_bottom = Request["ads_bottom"] == null ? "" : Request["ads_bottom"];
            temp1 = Request["bottomselect"] == null ? "" : Request["bottomselect"].ToString();
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["bottomfix1"] == null ? "" : Request["bottomfix1"].ToString(), Request["bottomfix2"] == null ? "" : Request["bottomfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["statbottom"] == null ? "" : Request["statbottom"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["bottommonth"] == null ? "" : Request["bottommonth"], Request["bottomday"] == null ? "" : Request["bottomday"].ToString(), Request["bottomweek"] == null ? "" : Request["bottomweek"].ToString(), Request["bottomperhour"] == null ? "" : Request["bottomperhour"].ToString());
                temp2 = Request["bottomdayorweek"] != null ? Request["bottomdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                temp2 = "";
            }
            statbottom = GetTime(temp1, temp2);

            ads_float_on = Request["ads_float_on"] == null ? "" : Request["ads_float_on"];
            ads_float_picurl = Request["ads_float_picurl"] == null ? "" : Request["ads_float_picurl"];
            ads_float_linkurl = Request["ads_float_linkurl"] == null ? "" : Request["ads_float_linkurl"];
            ads_float_picwidth = Request["ads_float_picwidth"] == null ? "" : Request["ads_float_picwidth"];
            ads_float_picheight = Request["ads_float_picheight"] == null ? "" : Request["ads_float_picheight"];
            temp1 = Request["floatselect"] == null ? "" : Request["floatselect"];
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["floatfix1"] == null ? "" : Request["floatfix1"].ToString(), Request["floatfix2"] == null ? "" : Request["floatfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["statfloat"] == null ? "" : Request["statfloat"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["floatmonth"] == null ? "" : Request["floatmonth"], Request["floatday"] == null ? "" : Request["floatday"].ToString(), Request["floatweek"] == null ? "" : Request["floatweek"].ToString(), Request["floatperhour"] == null ? "" : Request["floatperhour"].ToString());
                temp2 = Request["floatdayorweek"] != null ? Request["floatdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                temp2 = "";
            }
            statfloat = GetTime(temp1, temp2);
            ads_picad_on = Request["ads_picad_on"] == null ? "" : Request["ads_picad_on"];
            ads_picad_picurl = Request["ads_picad_picurl"] == null ? "" : Request["ads_picad_picurl"];
            ads_picad_linkurl = Request["ads_picad_linkurl"] == null ? "" : Request["ads_picad_linkurl"];
            ads_picad_picwidth = Request["ads_picad_picwidth"] == null ? "" : Request["ads_picad_picwidth"];
            ads_picad_picheight = Request["ads_picad_picheight"] == null ? "" : Request["ads_picad_picheight"];
            // The picture slot reads the fix* fields and stores its schedule in statfix.
            temp1 = Request["fixselect"] == null ? "" : Request["fixselect"];
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["fixfix1"] == null ? "" : Request["fixfix1"].ToString(), Request["fixfix2"] == null ? "" : Request["fixfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["statfix"] == null ? "" : Request["statfix"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["fixmonth"] == null ? "" : Request["fixmonth"], Request["fixday"] == null ? "" : Request["fixday"].ToString(), Request["fixweek"] == null ? "" : Request["fixweek"].ToString(), Request["fixperhour"] == null ? "" : Request["fixperhour"].ToString());
                temp2 = Request["fixdayorweek"] != null ? Request["fixdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                temp2 = "";
            }
            statfix = GetTime(temp1, temp2);

            ads_post_on = Request["ads_post_on"] == null ? "" : Request["ads_post_on"];
            ads_post = Request["ads_post"] == null ? "" : Request["ads_post"];
            temp1 = Request["postselect"] == null ? "" : Request["postselect"];
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["postfix1"] == null ? "" : Request["postfix1"].ToString(), Request["postfix2"] == null ? "" : Request["postfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["statpost"] == null ? "" : Request["statpost"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["postmonth"] == null ? "" : Request["postmonth"], Request["postday"] == null ? "" : Request["postday"].ToString(), Request["postweek"] == null ? "" : Request["postweek"].ToString(), Request["postperhour"] == null ? "" : Request["postperhour"].ToString());
                temp2 = Request["postdayorweek"] != null ? Request["postdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                temp2 = "";
            }
            statpost = GetTime(temp1, temp2);

            ads_text_on = Request["ads_text_on"] == null ? "" : Request["ads_text_on"];
            ads_text_board = Request["ads_text_board"] == null ? "" : Request["ads_text_board"];
            ads_text_seting = Request["ads_text_seting"] == null ? "" : Request["ads_text_seting"];
            ads_text = Request["ads_text"] == null ? "" : Request["ads_text"];
            // The text slot reads its daily hour from stattext but stores the schedule in
            // statpagetext.
            temp1 = Request["textselect"] == null ? "" : Request["textselect"];
            if (temp1 == "0")
            {
                temp2 = GetFixDate(Request["textfix1"] == null ? "" : Request["textfix1"].ToString(), Request["textfix2"] == null ? "" : Request["textfix2"].ToString());
            }
            else if (temp1 == "1")
            {
                temp2 = GetFixTime(Request["stattext"] == null ? "" : Request["stattext"].ToString());
            }
            else if (temp1 == "2")
            {
                temp2 = GetMixDate(Request["textmonth"] == null ? "" : Request["textmonth"], Request["textday"] == null ? "" : Request["textday"].ToString(), Request["textweek"] == null ? "" : Request["textweek"].ToString(), Request["textperhour"] == null ? "" : Request["textperhour"].ToString());
                temp2 = Request["textdayorweek"] != null ? Request["textdayorweek"].ToString() + "|" + temp2 : "0|" + temp2;
            }
            else
            {
                temp2 = "";
            }
            statpagetext = GetTime(temp1, temp2);
            #endregion

            //过滤参数
            ads_type = SqlEncode(this.split_replace(ads_type));
            // Every value, schedules included, first has "<>" escaped by split_replace, so the
            // text cannot be read as the field delimiter used in ads_con; it then passes through
            // SqlEncode.
            description = SqlEncode(this.split_replace(description));

            ads_top = SqlEncode(this.split_replace(ads_top));
            stattop = SqlEncode(this.split_replace(stattop));
            ads_bottom = SqlEncode(this.split_replace(ads_bottom));
            statbottom = SqlEncode(this.split_replace(statbottom));

            ads_float_on = SqlEncode(this.split_replace(ads_float_on));
            ads_float_picurl = SqlEncode(this.split_replace(ads_float_picurl));
            ads_float_linkurl = SqlEncode(this.split_replace(ads_float_linkurl));
            ads_float_picwidth = SqlEncode(this.split_replace(ads_float_picwidth));
            ads_float_picheight = SqlEncode(this.split_replace(ads_float_picheight));
            statfloat = SqlEncode(this.split_replace(statfloat));

            ads_picad_on = SqlEncode(this.split_replace(ads_picad_on));
            ads_picad_picurl = SqlEncode(this.split_replace(ads_picad_picurl));
            ads_picad_linkurl = SqlEncode(this.split_replace(ads_picad_linkurl));
            ads_picad_picwidth = SqlEncode(this.split_replace(ads_picad_picwidth));
            ads_picad_picheight = SqlEncode(this.split_replace(ads_picad_picheight));
            statfix = SqlEncode(this.split_replace(statfix));

            ads_post_on = SqlEncode(this.split_replace(ads_post_on));
            ads_post = SqlEncode(this.split_replace(ads_post));
            statpost = SqlEncode(this.split_replace(statpost));

            ads_text_on = SqlEncode(this.split_replace(ads_text_on));
            ads_text_board = SqlEncode(this.split_replace(ads_text_board));
            ads_text_seting = SqlEncode(this.split_replace(ads_text_seting));
            ads_text = SqlEncode(this.split_replace(ads_text));

            statpagetext = SqlEncode(this.split_replace(statpagetext));

            if (ads_float_picurl.IndexOf("http://") == -1)
            {
                ads_float_picurl = "http://" + ads_float_picurl;
            }
            if (ads_picad_linkurl.IndexOf("http://") == -1)
            {
                ads_picad_linkurl = "http://" + ads_picad_linkurl;
            }


            #region 组合一下数据
            // This field order defines the initarray indexes after InitData splits a stored
            // setting. Index 0 is top, 1 stattop, 2 bottom, 3 statbottom, 4-9 float, 5-15 picad
            // with statfix at 15, 16-18 post, 19-23 text with statpagetext at 23, and 24 is the
            // empty tail. Any "<>" still present is removed so each value stays within one field.
            ads_con = ads_top.Replace("<>", "") + "<>";
            ads_con = ads_con + stattop.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_bottom.Replace("<>", "") + "<>";
            ads_con = ads_con + statbottom.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_float_on.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_float_picurl.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_float_linkurl.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_float_picwidth.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_float_picheight.Replace("<>", "") + "<>";
            ads_con = ads_con + statfloat.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_picad_on.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_picad_picurl.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_picad_linkurl.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_picad_picwidth.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_picad_picheight.Replace("<>", "") + "<>";
            ads_con = ads_con + statfix.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_post_on.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_post.Replace("<>", "") + "<>";
            ads_con = ads_con + statpost.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_text_on.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_text_board.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_text_seting.Replace("<>", "") + "<>";
            ads_con = ads_con + ads_text.Replace("<>", "") + "<>";
            ads_con = ads_con + statpagetext.Replace("<>", "") + "<>";
            // HTML comment markers are stripped from the whole joined string, wherever they occur
            // in a field.
            ads_con = ads_con.Replace("<!--", "");
            ads_con = ads_con.Replace("//-->", "");
            #endregion

            // 25 entries match the 24 fields plus the empty tail of a split setting, so the form
            // can index every slot before any data is loaded.
            initarray = new String[25];

            // Only edit acts here: with AddNewTemp posted the form is saved, otherwise the stored
            // scheme is loaded for display. Any other action renders with empty initarray.
            if (action == "edit")
            {
                if (Request["AddNewTemp"] != null)
                {
                    EditTemp();
                }
                else
                {
                    InitData();
                }
            }

            initarray = (initarray == null) ? new string[18] : initarray;

            Finish();
        }

        //自行包含
        private string split_replace(string _string)
        {
            // Escapes the "<>" delimiter reversibly. An existing "&lt;&gt;" is escaped first so it
            // cannot be confused with an escaped delimiter; for example, "a<>b&lt;&gt;" becomes
            // "a&lt;&gt;b&amp;lt;&amp;gt;".
            _string = _string.Replace("&lt;&gt;", "&amp;lt;&amp;gt;");
            _string = _string.Replace("<>", "&lt;&gt;");
            return _string;
        }

        private string unsplit_replace(string _string)
        {
            // Undoes split_replace in the opposite order, turning the example above back into
            // "a<>b&lt;&gt;".
            _string = _string.Replace("&lt;&gt;", "<>");
            _string = _string.Replace("&amp;lt;&amp;gt;", "&lt;&gt;");

            return _string;
        }
        private void InitData()
        {
            string sql = "";

            // A board-specific row for this board and scheme takes precedence. Without one, the
            // scheme's template in fsetting with id equal to adsid is loaded; the chosen table
            // must supply the type, description and setting columns.
            DataTable boardAds = conn.GetDataTable("select * from " + Galraria.Utils.Fetch.TablePrefix + "board_ads where boardid=" + int.Parse(boardid) + " and adsid=" + int.Parse(ads_id));
            if (boardAds.Rows.Count < 1) sql = "select * from " + Galraria.Utils.Fetch.TablePrefix + "fsetting where id=" + int.Parse(ads_id);
            if (boardAds.Rows.Count >= 1) sql = "select * from " + Galraria.Utils.Fetch.TablePrefix + "board_ads where boardid=" + int.Parse(boardid) + " and adsid=" + int.Parse(ads_id);

            DataTable dt = conn.GetDataTable(sql);

            // No matching row in either table reports a parameter error.
            if (dt.Rows.Count <= 0) Throw("错误的参数。原因可能是：<br/>一：传递了错误的广告参数<br/>二：您选择该版面使用论坛默认广告，请到广告管理中修改相应的广告方案即可。", null, "返回上一页," + Galraria.Utils.Fetch.CurrentUrl, null, false);
            ads_type = dt.Rows[0]["type"].ToString();
            description = dt.Rows[0]["description"].ToString();
            string temp = dt.Rows[0]["setting"].ToString();
            // Splitting the delimiter-terminated setting on "<>" gives one more entry than fields:
            // 24 fields yield 25 entries, the last one empty. The pattern has no special regex
            // characters, so it matches the text as given.
            initarray = System.Text.RegularExpressions.Regex.Split(temp, "<>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }


        private void EditTemp()
        {
            // Requires a scheme id. The board's row is looked up by boardid alone, so this path
            // inserts only when the board has no row; otherwise it overwrites the row, and also
            // replaces adsid when the posted scheme differs from the stored one. In every branch,
            // board.ads_id is set to the posted scheme.
            if (ads_id == "") Throw("错误的参数。", null, "返回上一页," + Galraria.Utils.Fetch.CurrentUrl, null, false);
            string sql;
            DataTable rs = conn.GetDataTable("select boardid,adsid from " + Fetch.TablePrefix + "board_ads where boardid=" + int.Parse(boardid));
            if (rs.Rows.Count < 1)
            {
                conn.Execute("insert into " + Galraria.Utils.Fetch.TablePrefix + "board_ads(boardid,adsid,type,description,setting) values(" + int.Parse(boardid) + "," + int.Parse(ads_id) + ",'" + ads_type + "','" + description + "','" + ads_con + "')");
                conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "board set ads_id=" + int.Parse(ads_id) + " where boardid=" + int.Parse(boardid));
            }
            if (rs.Rows.Count >= 1)
            {
                // Only the first returned row is compared, as text, so "05" and "5" count as
                // different and take the branch that also rewrites adsid.
                if (rs.Rows[0]["adsid"].ToString() != ads_id)
                {
                    sql = "update " + Galraria.Utils.Fetch.TablePrefix + "board_ads set type='" + ads_type + "',description='" + description + "',setting='" + ads_con + "',adsid=" + int.Parse(ads_id) + " where boardid=" + int.Parse(boardid);
                    conn.Execute(sql);
                    conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "board set ads_id=" + int.Parse(ads_id) + " where boardid=" + int.Parse(boardid));
                }
                if (rs.Rows[0]["adsid"].ToString() == ads_id)
                {
                    sql = "update " + Galraria.Utils.Fetch.TablePrefix + "board_ads set type='" + ads_type + "',description='" + description + "',setting='" + ads_con + "' where boardid=" + int.Parse(boardid);
                    conn.Execute(sql);
                    conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "board set ads_id=" + int.Parse(ads_id) + " where boardid=" + int.Parse(boardid));
                }
            }
            // Regenerates the board's ad cache file after the database write; uint.Parse rejects a
            // negative or non-numeric boardid.
            ForumCaching.ReBulidAdsSettingCacheFileByBoardId(conn, uint.Parse(boardid));


            Throw("广告方案修改成功。", null, "返回版面设置页,admin_board_alter.aspx?boardid=" + int.Parse(boardid), null, false);
        }


        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            // RequireRegistered runs before the Load handler is attached and before the base
            // initialization.
            RequireRegistered();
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
        #endregion
    }
}
