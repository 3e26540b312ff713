/*
 * Builds an XML archive listing of one board's topics. Page_Load checks that the board exists and
 * that the reader may browse it, then builds the topic list and binds it to the repeater, whose
 * ItemCreated handler Roll fills each row. Topped topics lead the first page only; later pages are
 * located by LastPostTime rather than by row offsets.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.Controls;
using Galraria.bbs.Controls;
using Galraria.Web;

namespace Galraria.bbs.UI.Archiver.XML {
  public class board : Galraria.bbs.Kernel.ArchiverXmlMain {
    protected Span boardid;
    protected Span boardname;
    protected Repeater list;
    protected ArchiverPager pager;

    /// <summary>
    /// Sets boardid and boardname for the later steps; robots skip the browserequire check, and the
    /// reader is closed before each Throw call.
    /// </summary>
    void GetLocationInfo() {
      boardid.Text = this.Get("boardid", CheckGetEnum.Int);
      string SQL = @"select BoardType, browserequire from " + Fetch.TablePrefix + @"board where boardid = " + int.Parse(boardid.Text);
      IDataReader DataReader = conn.GetReader(SQL);
      if (!DataReader.Read()) {
        DataReader.Close();
        Throw("版面不存在，请不要手动修改地址栏。");
      }
      if (user.Power < (int)DataReader["browserequire"] && !IsRobots) {
        DataReader.Close();
        Throw("你没有权限进入该版面。");
      }
      this.boardname.Text = this.TextEncode(DataReader["BoardType"]);
      DataReader.Close();
    }

    void RenderTopicList() {
      DataTable TopTopicTable = UtilityHandler.GetToppedTopics(this.conn);
      // Keeps topics topped across all boards plus those topped in this board, global ones first,
      // then by istop descending.
      DataRow[] GlobalTopTopicRows = TopTopicTable.Select(" istopall<>0 or boardid=" + this.boardid.Text, "istopall desc, istop desc");
      int GlobalTopTopicNum = GlobalTopTopicRows.Length;
      // Ordinary topics only: topped rows come from TopTopicTable instead, and limitexp hides
      // topics above the user's experience, floored at 0.
      string SQLPartPostCondition = " where boardid = " + int.Parse(this.boardid.Text) + " and isdelete=0 and istop=0 and istopall=0 and limitexp<=" + Math.Max(0, this.user.Experience);
      string SQLPartOrderAndFields = " order by LastPostTime desc";

      pager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic " + SQLPartPostCondition);
      // Globally topped topics from other boards are added to the total so the page count covers
      // them.
      pager.Total += TopTopicTable.Select("istopall<>0 and boardid<>" + this.boardid.Text).Length;
      pager.Calculate();
      // On page 1 the query leaves room for the topped rows, e.g. Per 20 with 3 topped rows
      // fetches the newest 17 ordinary topics.
      string SQL = "select top " + (pager.Per - (pager.CurrentPage == 1 ? GlobalTopTopicNum : 0)) + " topicid, boardid, istop, istopall, title, PostUserName, hits, Child, LastPostTime from " + Fetch.TablePrefix + "topic " + SQLPartPostCondition;
      if (pager.CurrentPage > 1) {
        // With PreviousRecords at 40 and 3 topped rows, the newest 37 ordinary topics were shown
        // on earlier pages, so only topics older than the oldest of those are fetched.
        SQL += " and LastPostTime < (select min(LastPostTime) from (select top " + (pager.PreviousRecords - GlobalTopTopicNum) + " LastPostTime from " + Fetch.TablePrefix + "topic " + SQLPartPostCondition + " order by LastPostTime desc) as Previous) ";
      }
      SQL += SQLPartOrderAndFields;
      if (pager.CurrentPage > 1) {
        list.DataSource = conn.GetDataTable(SQL);
        list.DataBind();
        return;
      }
      DataRowCollection Customerdr = conn.GetDataTable(SQL).Rows;
      // Caps the merged list at Per; topped rows fill the first slots and ordinary rows follow,
      // their index shifted by GlobalTopTopicNum.
      int DataSourceRowCount = System.Math.Min(pager.Per, Customerdr.Count + GlobalTopTopicNum);
      DataRow[] DataSource = new DataRow[DataSourceRowCount];
      for (int i = 0; i < DataSourceRowCount; i++) {
        if (i < GlobalTopTopicNum) {
          DataSource[i] = GlobalTopTopicRows[i];
        } else {
          DataSource[i] = Customerdr[i - GlobalTopTopicNum];
        }
      }
      list.DataSource = DataSource;
      list.DataBind();
    }

    void Roll(object sender, RepeaterItemEventArgs e) {
      DataRow dr;
      // Page 1 binds a DataRow array while later pages bind a DataTable whose items are
      // DataRowView, so the row is reached differently; null leaves the item unfilled.
      if (pager.CurrentPage == 1) {
        dr = GetDataRowFromRepeaterItemEventArgs(e);
        if (dr == null) {
          return;
        }
      } else {
        DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
        if (drv == null) {
          return;
        }
        dr = drv.Row;
      }
      Span topicid = (Span)e.Item.FindControl("topicid");
      Span title = (Span)e.Item.FindControl("title");
      Span author = (Span)e.Item.FindControl("author");
      Span updatetime = (Span)e.Item.FindControl("updatetime");
      Span clicks = (Span)e.Item.FindControl("clicks");
      Span replies = (Span)e.Item.FindControl("replies");
      Span istop = (Span)e.Item.FindControl("istop");
      bool isTop = Convert.ToBoolean(dr["istop"]);
      bool isTopAll = Convert.ToBoolean(dr["istopall"]);
      // 2 marks a globally topped topic, 1 a board-topped one and 0 an ordinary one; clicks shows
      // "--" for either topped kind.
      istop.Text = isTopAll ? "2" : isTop ? "1" : "0";
      topicid.Text = dr["topicid"].ToString();
      title.Text = TextEncode(dr["title"]);
      author.Text = (string)dr["PostUserName"];
      replies.Text = dr["Child"].ToString();
      updatetime.Text = ((DateTime)dr["LastPostTime"]).ToString("g");
      clicks.Text = isTop || isTopAll ? "--" : dr["hits"].ToString();
      topicid.Attributes.Clear();
      title.Attributes.Clear();
      author.Attributes.Clear();
      updatetime.Attributes.Clear();
      clicks.Attributes.Clear();
      replies.Attributes.Clear();
      istop.Attributes.Clear();
    }

    private void Page_Load(object sender, System.EventArgs e) {
      GetLocationInfo();
      RenderTopicList();
      if (IsRobots) {
        UtilityHandler.CatchRobotsAdvent("[XML] " + boardname.Text + "主题列表", conn);
      }
      Finish();
    }

    #region Web 窗体设计器生成的代码
    protected override void OnInit(EventArgs e) {
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent() {
      this.Load += new EventHandler(this.Page_Load);
      this.list.ItemCreated += new RepeaterItemEventHandler(this.Roll);
      this.boardid.Attributes.Clear();
      this.boardname.Attributes.Clear();
      this.list.Visible = true;
      this.pager.Visible = true;
    }
    #endregion
  }
}
