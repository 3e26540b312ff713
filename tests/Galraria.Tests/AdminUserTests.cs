/*
 * Tests drive the console's member, group, medal, points, invitation, message, address-range,
 * circle and log pages. Submit reads a page's form as a browser would fill it, overrides some
 * fields and posts it back, so a test changes only what it names and leaves the rest of the stored
 * settings as they were. SignIn makes a fresh client signed in through the user API link, used
 * after console changes to see their effect on that member. Tests that switch a forum setting in
 * settings.config restore the original file in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 后台: 会员查询与编辑、用户组与权限、管理权限、勋章、扩展积分、邀请注册、批量删除短信、IP 限制、圈子、论坛日志
	/// </summary>
	[Collection("forum")]
	public class AdminUserTests
	{
		/// <summary>
		/// Shared server handed in through the constructor.
		/// </summary>
		readonly ForumServer forum;

		public AdminUserTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// the page's form as a browser sends it: inputs with their values, the chosen options, text areas; then the given pairs
		static string Submit(HttpClient client, string path, params string[] fields)
		{
			string html = ForumServer.Get(client, path);
			var form = new Dictionary<string, string>();
			// Every named input is kept except submit buttons and unchecked boxes or radios, so a
			// radio group keeps its checked value. A later input with the same name overwrites an
			// earlier one, and an input without a value gets "".
			foreach (Match m in Regex.Matches(html, "<input[^>]*>"))
			{
				var name = Regex.Match(m.Value, "name=[\"']([^\"']*)");
				bool box = Regex.IsMatch(m.Value, "type=[\"'](checkbox|radio)");
				if (name.Success && !m.Value.Contains("type=\"submit\"") && (!box || m.Value.Contains("checked")))
					form[WebUtility.HtmlDecode(name.Groups[1].Value)] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value *= *[\"']([^\"']*)").Groups[1].Value);
			}
			foreach (Match m in Regex.Matches(html, "<select name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				// A select sends its selected option, or its first option when none is marked
				// selected.
				var option = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				form[m.Groups[1].Value] = option.Success ? option.Groups[1].Value : Regex.Match(m.Groups[2].Value, "value=\"([^\"]*)\"").Groups[1].Value;
			}
			foreach (Match m in Regex.Matches(html, "<textarea name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
				form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value).TrimStart('\r', '\n');
			// fields are name/value pairs applied last, so they override what the page showed.
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return ForumServer.Post(client, path, form);
		}

		// a member signing in through the user API's link, as NewAdmin does
		HttpClient SignIn(string name)
		{
			var client = forum.NewClient();
			// The key is the lowercase hex MD5 of the name followed by a fixed suffix.
			string key = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(name + "galraria-pdo-key"))).ToLowerInvariant();
			// The password is the one the test members register with.
			ForumServer.Get(client, "API/PDO/pdo.aspx?syskey=" + key + "&username=" + name + "&password=secret12");
			return client;
		}

		static string Search(HttpClient admin, string query)
		{
			return ForumServer.Get(admin, "admin/admin_user_search.aspx?action=search&" + query);
		}

		[Fact]
		public void MemberIsFoundMovedLockedUnlockedAndDeleted()
		{
			using var kim = forum.NewMember("au_kim");
			using var admin = forum.NewConsoleAdmin();
			string menu = ForumServer.Get(admin, "admin/admin_menu.aspx");
			foreach (var page in new[] { "admin_user_search", "admin_usergroup", "admin_medal_setting", "admin_medal_add", "admin_extend_experience", "admin_setting_Invite", "admin_message", "admin_refuseip", "admin_group", "admin_log" })
				Assert.Contains("href=\"" + page + ".aspx\"", menu);

			Assert.Contains("请输入查询条件", ForumServer.Get(admin, "admin/admin_user_search.aspx"));
			// A partial name finds the member, with the default group 新手上路.
			string found = Search(admin, "name=au_k");
			Assert.Contains(">au_kim</a>", found);
			Assert.Contains("新手上路", found);
			Assert.Contains("href=\"admin_user_alter.aspx?name=au_kim\"", found);

			string alter = "admin/admin_user_alter.aspx?name=au_kim";
			// Group 5 and a three-day lock in one edit.
			Assert.Contains("恭喜，资料已编辑成功。", Submit(admin, alter, "power", "5", "lockdays", "3"));
			// islock=1 lists only locked members; au_kim is there, in group 高级会员.
			string locked = Search(admin, "name=au_kim&islock=1");
			Assert.Contains("高级会员", locked);
			Assert.Contains(">锁定</span>", locked);
			// The member's existing session is refused while locked.
			Assert.Contains("该帐号已经被锁定，暂时不能使用", ForumServer.Get(kim, "index.aspx"));

			// Zero lock days unlocks: the locked search no longer lists the member and a fresh
			// sign-in works.
			Assert.Contains("恭喜，资料已编辑成功。", Submit(admin, alter, "lockdays", "0"));
			Assert.DoesNotContain(">au_kim</a>", Search(admin, "name=au_kim&islock=1"));
			using (var again = SignIn("au_kim"))
				Assert.Contains("au_kim", ForumServer.Get(again, "index.aspx"));

			// the page's mistakes
			Assert.Contains("不存在该注册名", ForumServer.Get(admin, "admin/admin_user_alter.aspx?name=au_nobody"));
			Assert.Contains("没有获取到注册名参数", ForumServer.Get(admin, "admin/admin_user_alter.aspx"));
			// Non-numeric lock days are refused with an alert.
			Assert.Contains("alert('锁定天数必须是数字')", Submit(admin, alter, "lockdays", "x"));

			// deleted from the search's list
			forum.NewMember("au_gone").Dispose();
			// The delete operation with no primary key ticked affects nothing.
			Assert.Contains("没有选中任何记录", Submit(admin, "admin/admin_user_search.aspx?action=search&name=au_gone", "operate", "delete"));
			// With the member's name ticked as primarykey, one row is deleted.
			Assert.Contains("操作完毕, 1行记录受影响。", Submit(admin, "admin/admin_user_search.aspx?action=search&name=au_gone", "operate", "delete", "primarykey", "au_gone"));
			Assert.DoesNotContain(">au_gone</a>", Search(admin, "name=au_gone"));
		}

		[Fact]
		public void SwitchedOffGroupRightRefusesThatGroup()
		{
			forum.NewMember("au_ray").Dispose();
			using var admin = forum.NewConsoleAdmin();
			string groups = ForumServer.Get(admin, "admin/admin_usergroup.aspx");
			Assert.Contains("href=\"admin_usergroup_alter.aspx?id=6\"", groups);
			Assert.Contains("待审核会员", groups);
			// The member is moved into group 6.
			Assert.Contains("恭喜，资料已编辑成功。", Submit(admin, "admin/admin_user_alter.aspx?name=au_ray", "power", "6"));
			using (var ray = SignIn("au_ray"))
				Assert.DoesNotContain("没有查看在线列表的权限", ForumServer.Get(ray, "online.aspx"));

			// right 6: may see who is online
			string page = "admin/admin_usergroup_alter.aspx?id=6";
			Assert.Contains("name=\"strategy6\" value=\"1\"", ForumServer.Get(admin, page));
			// Only strategy6 changes; the page's other settings are resent as shown.
			Assert.Contains("用户组已经更新。", Submit(admin, page, "strategy6", "0"));
			Assert.Contains("name=\"strategy6\" value=\"0\"", ForumServer.Get(admin, page));
			// Each check signs in a new client.
			using (var ray = SignIn("au_ray"))
				Assert.Contains("对不起,您当前没有查看在线列表的权限。", ForumServer.Get(ray, "online.aspx"));
			// Switched back on, and checked, before the test ends.
			Assert.Contains("用户组已经更新。", Submit(admin, page, "strategy6", "1"));
			using (var ray = SignIn("au_ray"))
				Assert.DoesNotContain("没有查看在线列表的权限", ForumServer.Get(ray, "online.aspx"));

			// An unknown group id is refused.
			Assert.Contains("不存在该用户组", ForumServer.Get(admin, "admin/admin_usergroup_alter.aspx?id=999"));
			// An empty group name is refused with an alert.
			Assert.Contains("alert('请填写用户组名称')", Submit(admin, page, "title", ""));

			// the managers' rights of a group
			string mng = "admin/admin_manager_strategy.aspx?roleid=3";
			Assert.Contains("name=\"AllowDeleteTopic\" value=\"1\" checked", ForumServer.Get(admin, mng));
			Assert.Contains("保存修改成功。", Submit(admin, mng, "AllowDeleteTopic", "0"));
			string saved = ForumServer.Get(admin, mng);
			Assert.Contains("name=\"AllowDeleteTopic\" value=\"0\" checked", saved);
			Assert.Contains("name=\"AllowViewIp\" value=\"1\" checked", saved);
		}

		[Fact]
		public void MedalIsMadeAndGiven()
		{
			forum.NewMember("au_lin").Dispose();
			using var admin = forum.NewConsoleAdmin();
			// The new-medal fields of the settings page add a medal with its icon.
			Assert.Contains("论坛勋章已经更新。", Submit(admin, "admin/admin_medal_setting.aspx", "newName", "热心会员", "newRemark", "热心助人", "newIcon", "helper.gif"));
			Assert.Contains("value ='热心会员'", ForumServer.Get(admin, "admin/admin_medal_setting.aspx"));
			string give = ForumServer.Get(admin, "admin/admin_medal_add.aspx?name=au_lin");
			// The award page offers the medal by icon and name and fills in the member's name.
			Assert.Contains("onclicktr(&#39;helper.gif&#39;,&#39;热心会员&#39;)", give);
			Assert.Contains("value=\"au_lin\"", give);

			Assert.Contains("成功授于勋章。", Submit(admin, "admin/admin_medal_add.aspx?name=au_lin", "medal", "helper.gif", "remark", "热心助人"));
			// A guest sees the medal icon with its remark on the member's profile.
			Assert.Contains("/medal/helper.gif' alt='热心助人'", ForumServer.Get(forum.NewClient(), "user_info.aspx?name=au_lin"));
			// An unknown user name is refused, and an empty one is refused with an alert.
			Assert.Contains("不存在该用户。", Submit(admin, "admin/admin_medal_add.aspx", "username", "au_nobody", "medal", "helper.gif"));
			Assert.Contains("alert('请输入授予的用户名')", Submit(admin, "admin/admin_medal_add.aspx", "medal", "helper.gif"));
		}

		[Fact]
		public void ExtendedExperienceSettingsAreSaved()
		{
			using var admin = forum.NewConsoleAdmin();
			Assert.Contains("href=\"admin_extend_experience_alter.aspx?field=ExExp2\"", ForumServer.Get(admin, "admin/admin_extend_experience.aspx"));
			string page = "admin/admin_extend_experience_alter.aspx?field=ExExp2";
			Assert.Contains("<span id=\"field\">ExExp2</span>", ForumServer.Get(admin, page));
			// Saving returns the list, whose row shows the new name, unit, start value and enabled
			// flag.
			string list = Submit(admin, page, "name", "人气", "unit", "度", "initialization", "0", "enabled", "on");
			Assert.Matches("<td>ExExp2</td><td>人气</td><td>度</td><td>0</td>\\s*<td>True</td><td>False</td>", list);
			string alter = ForumServer.Get(admin, page);
			Assert.Contains("value=\"人气\"", alter);
			// The enabled box comes back checked, whichever attribute order the page uses.
			Assert.Matches("id=\"enabled\"[^>]*checked|checked[^>]*id=\"enabled\"", alter);
			// A field that is not configured is reported as missing.
			Assert.Contains("没有读取到扩展积分配置信息。", ForumServer.Get(admin, "admin/admin_extend_experience_alter.aspx?field=ExExp9"));
		}

		[Fact]
		public void InvitationSettingsAndRegistrationWithoutCode()
		{
			using var admin = forum.NewConsoleAdmin();
			string settings = "admin/admin_setting_Invite.aspx";
			// Group 6 is offered when adding an invitation setting.
			Assert.Contains("<option value=\"6\">待审核会员－待审核会员</option>", ForumServer.Get(admin, settings + "?Act=AddSetting"));
			var values = new Dictionary<string, string> { { "usergroup", "6" }, { "codenum", "3" }, { "InDate", "7" }, { "submoney", "1" }, { "subEP", "1" },
				{ "InvitorAddMoney", "5" }, { "InvitorAddEP", "5" }, { "InvitedAddMoney", "2" }, { "InvitedAddEP", "2" } };
			Assert.Contains("新增成功", ForumServer.Post(admin, settings + "?Act=Add&id=", values));
			// A second setting for the same group is refused.
			Assert.Contains("新增失败!已设置该用组为邀请注册", ForumServer.Post(admin, settings + "?Act=Add&id=", values));
			// The id comes from the first edit link after the group's row.
			string id = Regex.Match(ForumServer.Get(admin, settings), "待审核会员－待审核会员(?:.|\\n)*?Act=EditInfo&id=(\\d+)").Groups[1].Value;
			string edit = ForumServer.Get(admin, settings + "?Act=EditInfo&id=" + id);
			Assert.Contains("action=\"admin_setting_Invite.aspx?Act=Edit&amp;id=" + id + "\"", edit);
			Assert.Contains("<option value=\"6\" selected=\"selected\">", edit);
			values["codenum"] = "8";
			Assert.Contains("修改成功", ForumServer.Post(admin, settings + "?Act=Edit&id=" + id, values));
			// The list shows the new code count of 8 in the group's row.
			Assert.Matches("待审核会员－待审核会员</span></td><td><span[^>]*>8</span>", ForumServer.Get(admin, settings));
			// DelInfo without a delete id is refused as a parameter error.
			Assert.Contains("参数错误", ForumServer.Post(admin, settings + "?Act=DelInfo", new Dictionary<string, string>()));
			// With the id the setting is gone from the answer's list.
			Assert.DoesNotContain("待审核会员－待审核会员</span>", ForumServer.Post(admin, settings + "?Act=DelInfo", new Dictionary<string, string> { { "delete", id } }));

			// the switch (EnableUsedInvite in settings.config, which the forum reloads when it changes): registration then
			// needs a code sent by invite mail; each try registers another name
			string config = Path.Combine(forum.WebRoot, "files", "config", "settings.config");
			string original = File.ReadAllText(config);
			int tries = 0;
			// Each call registers a new name au_regN, where N grows with every try, so retries
			// never clash on a name or address.
			string Register(string code = "")
			{
				var form = new Dictionary<string, string> { { "IsAllow", "1" }, { "name", "au_reg" + ++tries }, { "password", "secret12" },
					{ "email", "au_reg" + tries + "@example.com" }, { "sex", "1" }, { "InviteCode", code } };
				return ForumServer.Post(forum.NewClient(), "user_reg.aspx", form);
			}
			string RegisterWhen(string answer)
			{
				string html = Register();
				// Retries once a second for up to 30 seconds until the answer appears, since the
				// reloaded setting takes effect after a delay; returns the last page either way.
				for (var until = DateTime.UtcNow.AddSeconds(30); !html.Contains(answer) && DateTime.UtcNow < until; html = Register())
					System.Threading.Thread.Sleep(1000);
				return html;
			}
			try
			{
				File.WriteAllText(config, original.Replace("key=\"EnableUsedInvite\" value=\"False\"", "key=\"EnableUsedInvite\" value=\"True\""));
				// With invitations switched on, registering without a code is refused.
				Assert.Contains("该邀请码不存在或已被使用!", RegisterWhen("该邀请码不存在或已被使用!"));
				// An unknown code is refused.
				Assert.Contains("该邀请码不存在或已被使用!", Register("nosuchcode"));
			}
			finally
			{
				// The original file is put back in finally, then registration is retried until it
				// works without a code again.
				File.WriteAllText(config, original);
				Assert.Contains("注册成功", RegisterWhen("注册成功"));
			}
		}

		[Fact]
		public void MessagesAreDeletedByCondition()
		{
			using var a = forum.NewMember("au_ann");
			using var b = forum.NewMember("au_ben");
			foreach (var title in new[] { "已读的短信", "未读的短信" })
				ForumServer.Post(a, "message_send.aspx", new Dictionary<string, string> { { "self", "au_ann" }, { "recipient", "au_ben" }, { "title", title }, { "content", title + "内容" } });
			string read = Regex.Match(ForumServer.Get(b, "message_inbox.aspx"), "messageid=(\\d+)[^\"]*\">已读的短信<").Groups[1].Value;
			// Opening one message marks it read; the other stays unread.
			ForumServer.Get(b, "message_read.aspx?messageid=" + read);

			using var admin = forum.NewConsoleAdmin();
			// The console shows the total count of messages.
			Assert.Matches("短信共 <span id=\"total\">\\d+</span> 条", ForumServer.Get(admin, "admin/admin_message.aspx"));
			// With days 30 and items 3 nothing is deleted.
			Assert.Contains("操作完成，0条短信被删除。", Submit(admin, "admin/admin_message.aspx", "days", "30", "items", "3"));
			// With days -1 and items 2 at least one message is deleted; the inbox then shows only
			// the unread one.
			Assert.Matches("操作完成，[1-9]\\d*条短信被删除。", Submit(admin, "admin/admin_message.aspx", "days", "-1", "items", "2"));
			string inbox = ForumServer.Get(b, "message_inbox.aspx");
			Assert.DoesNotContain(">已读的短信<", inbox);
			Assert.Contains(">未读的短信<", inbox);
		}

		[Fact]
		public void RefusedRangeTurnsItsAddressAway()
		{
			using var admin = forum.NewConsoleAdmin();
			string page = "admin/admin_refuseip.aspx?ip=10.9.8.7";
			// For the given address the page fills in a range ending at 10.9.8.255.
			Assert.Contains("value=\"10.9.8.255\"", ForumServer.Get(admin, page));
			// The range is added from the filled form, with DenyRange set to 0.
			Assert.Contains("已成功添加新IP段", Submit(admin, page, "DenyRange", "0"));
			// The same range again is refused because a stored range already holds it.
			Assert.Contains("alert('你要添加的IP范围被[登陆限制]的IP中某条记录所包含，不需要再添加')", Submit(admin, page, "DenyRange", "0"));
			// A start address with three parts is refused.
			Assert.Contains("alert('请正确填写起始IP')", Submit(admin, page, "startip", "10.9.8"));
			// A start address above the range's end is refused.
			Assert.Contains("alert('起始IP比结束IP还大，请检查后再重新提交')", Submit(admin, page, "startip", "10.9.9.0"));

			HttpClient From(string ip)
			{
				var client = forum.NewClient();
				// The forum reads the client's address from X-Forwarded-For, so each client can
				// appear to come from any address.
				client.DefaultRequestHeaders.Add("X-Forwarded-For", ip);
				return client;
			}
			// An address inside the range is refused registration; one outside it is not.
			Assert.Contains("对不起，你所在的IP段已被拒绝注册或登录本论坛。", ForumServer.Get(From("10.9.8.7"), "user_reg.aspx?apply=true"));
			Assert.DoesNotContain("已被拒绝", ForumServer.Get(From("10.9.9.7"), "user_reg.aspx?apply=true"));

			// The range's id is read from its delete link after the displayed range.
			string range = Regex.Match(ForumServer.Get(admin, "admin/admin_refuseip.aspx"), "10\\.9\\.8\\.0&nbsp; — &nbsp;10\\.9\\.8\\.255</span> <a[^>]*href=\"admin_refuseip\\.aspx\\?rangeid=(\\d+)\"").Groups[1].Value;
			// A GET with rangeid deletes the range, and its address may register again.
			Assert.DoesNotContain("10.9.8.0&nbsp;", ForumServer.Get(admin, "admin/admin_refuseip.aspx?rangeid=" + range));
			Assert.DoesNotContain("已被拒绝", ForumServer.Get(From("10.9.8.7"), "user_reg.aspx?apply=true"));
		}

		[Fact]
		public void LogListsModerationStepsAndDeletesEntries()
		{
			using var member = forum.NewMember("au_log");
			ForumServer.PostTopic(member, "日志里的主题", "将被管理员删除");
			using var admin = forum.NewConsoleAdmin();
			// The topic's id comes from the seeded board 2's list.
			int topic = int.Parse(Regex.Match(ForumServer.Get(admin, "board.aspx?boardid=2"), "topicid=(\\d+)\">日志里的主题<").Groups[1].Value);
			string delete = ForumServer.Get(admin, "topic_delete.aspx?topicid=" + topic);
			// The delete page's form action is decoded and posted with the page's hidden fields.
			string action = WebUtility.HtmlDecode(Regex.Match(delete, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
			// One topic with no replies is deleted.
			Assert.Contains("操作完毕，1个主题及相关0个回帖被删除。", ForumServer.Post(admin, action, ForumServer.Hidden(delete)));

			// KeyType=2 searches the log for the keyword.
			string page = "admin/admin_log.aspx?KeyType=2&keyword=" + Uri.EscapeDataString("日志里的主题");
			string log = ForumServer.Get(admin, page);
			Assert.Contains("删除《日志里的主题》等1个主题", log);
			// The entry links the acting administrator's profile in the console.
			Assert.Contains("href=\"admin_user_alter.aspx?name=admin\"", log);
			// LogType=5 lists console sign-ins, which include this test's own.
			Assert.Contains("成功进入后台管理系统", ForumServer.Get(admin, "admin/admin_log.aspx?LogType=5"));

			// The entry's id is its remove checkbox value.
			string entry = Regex.Match(log, "name='remove' value='(\\d+)'").Groups[1].Value;
			Assert.Contains("没有选中任何记录", Submit(admin, page));
			// A remove value that is not a list of numbers is refused.
			Assert.Contains("对不起，地址栏参数错误，请不要私自篡改!", Submit(admin, page, "remove", entry + ",x"));
			// A valid id deletes that one entry.
			Assert.Contains("操作完成, 1条记录被删除。", Submit(admin, page, "remove", entry));
			Assert.DoesNotContain("删除《日志里的主题》", ForumServer.Get(admin, page));
		}

		[Fact]
		public void CirclesAreAddedEditedAndDeleted()
		{
			forum.NewMember("au_quan").Dispose();
			using var admin = forum.NewConsoleAdmin();
			// A circle form owned by au_quan, posted with the AddNew button.
			var circle = new Dictionary<string, string> { { "GroupName", "读书圈" }, { "GroupInfo", "一起读书" }, { "AppUserName", "au_quan" },
				{ "GroupStats", "1" }, { "LimitUser", "10" }, { "Locked", "0" }, { "ViewFlag", "0" }, { "AddNew", "保存" } };
			Assert.Contains("恭喜，圈子添加成功。", ForumServer.Post(admin, "admin/admin_group.aspx", circle));
			// The same owner cannot add a second circle.
			Assert.Contains("一个用户只能添加一个圈子", ForumServer.Post(admin, "admin/admin_group.aspx", circle));
			circle["AppUserName"] = "au_nobody";
			// An unknown owner is refused.
			Assert.Contains("用户(au_nobody)不存在。", ForumServer.Post(admin, "admin/admin_group.aspx", circle));

			// The circle's id is read from its edit link in the keyword search.
			string id = Regex.Match(ForumServer.Get(admin, "admin/admin_group.aspx?keyword=" + Uri.EscapeDataString("读书圈")), "HtmlMark=edit&groupid=(\\d+)").Groups[1].Value;
			// The edit page shows the stored description.
			Assert.Contains(">一起读书</textarea>", ForumServer.Get(admin, "admin/admin_group.aspx?HtmlMark=edit&groupid=" + id));
			circle["AppUserName"] = "au_quan";
			circle["GroupName"] = "读书会";
			// Saving an edit sends the Save button instead of AddNew, to the save URL with the id.
			circle.Remove("AddNew");
			circle["Save"] = "保存";
			Assert.Contains("恭喜，圈子修改成功。", ForumServer.Post(admin, "admin/admin_group.aspx?HtmlMark=save&groupid=" + id, circle));
			Assert.Contains(">读书会</span>", ForumServer.Get(admin, "admin/admin_group.aspx"));
			// A GET with HtmlMark=delete removes the circle.
			Assert.Contains("删除成功", ForumServer.Get(admin, "admin/admin_group.aspx?HtmlMark=delete&groupid=" + id));
			Assert.DoesNotContain(">读书会</span>", ForumServer.Get(admin, "admin/admin_group.aspx"));
		}
	}
}
