<%@ Application Language="C#" %>
<script runat="server">
	// 论坛的定时任务 (Stats.Timer_Start): 到期的置顶主题取消置顶、重建首页数据的缓存文件、写入流量统计
	static System.Threading.Timer statsTimer;

	void Application_Start(object sender, EventArgs e)
	{
		Galraria.bbs.Entity.Stats stats = new Galraria.bbs.Entity.Stats(Galraria.Utils.Fetch.GetCurrentForumSystemConfigInfo());
		statsTimer = new System.Threading.Timer(delegate { stats.Timer_Start(); }, null, 30000, 30000);
	}

	// 无图版的主题地址 archiver/xml/topic_N.aspx (rss.aspx 的链接) 由 topic.aspx?topicid=N 显示
	void Application_BeginRequest(object sender, EventArgs e)
	{
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(Request.Path, "^(.*/archiver/xml/)topic_(\\d+)\\.aspx$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		if (m.Success)
			Context.RewritePath(m.Groups[1].Value + "topic.aspx", string.Empty, "topicid=" + m.Groups[2].Value);
	}

	// 页面构造时调用的提示 (UtilityHandler.Prompt) 在 Mono 上不会中止请求, 页面随后出的错不再显示, 仍转到提示页
	void Application_Error(object sender, EventArgs e)
	{
		string url = Context.Items["PromptUrl"] as string;
		if (url != null)
		{
			Server.ClearError();
			Response.Redirect(url, false);
		}
	}
</script>
