/*
 * Loads a board's audit scheme from an XML file and decides whether a new topic, a reply or an
 * edit must be held for review. InitXlmData must run first: with no loaded document Setting
 * returns empty and CheckUserGroup does nothing. When a post needs auditing, CheckUserGroup marks
 * the rows as unaudited and fills in the message for the caller.
 */
using System;
using System.IO;
using System.Xml;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 版面的发帖审核设置 (fsetting 中 s_class=3 的方案, 文件 files/localfiles/checksetting_{Id}.xml)
	/// </summary>
	public class CheckBoard
	{
		/// <summary>审核方案编号, -1 为新方案</summary>
		public int Id = -1;

		private XmlDocument mSettings;

		/// <summary>
		/// 读取审核方案; 没有方案文件时不审核
		/// </summary>
		public void InitXlmData(int mode)
		{
			// Cleared first, so a scheme loaded earlier is dropped when Id is not positive or the
			// file is missing.
			mSettings = null;
			string file = Fetch.MapPath("files/localfiles/checksetting_" + Id + ".xml");
			if (Id <= 0 || !File.Exists(file))
				return;
			mSettings = new XmlDocument();
			mSettings.Load(file);
		}

		/// <summary>
		/// 方案的一项设置 (如 visenable、scope/newtopic), 没有读到方案时为空
		/// </summary>
		public string Setting(string name)
		{
			// name is a path under the root element, so "scope/newtopic" reads the newtopic
			// element inside scope inside settings.
			XmlNode node = mSettings == null ? null : mSettings.SelectSingleNode("settings/" + name);
			return node == null ? string.Empty : node.InnerText.Trim();
		}

		/// <summary>
		/// 按审核方案决定新帖 (kind 1) 或编辑 (kind 2) 是否要审核; 要审核时帖子标为待审核, mBackMsg 说明原因
		/// </summary>
		public void CheckUserGroup(Connection conn, groupstrategy UserBaseStrategy, int roleId, User user, uint topicid, uint announceid, int kind, string content, ref string mBackMsg, uint audit_settings_id)
		{
			// Power 1 users are never audited, and neither is anyone when visenable is not "1".
			if (mSettings == null || Setting("visenable") != "1" || user.Power == 1)
				return;
			if (Array.IndexOf(Setting("exempt_user_list").Split('|', ','), user.Name) >= 0)
				return;
			// kind 2 is "reedit". Otherwise the post is "newtopic" only when both ids are non-zero
			// and the topic has child=0, meaning no replies yet; every other case is "newreply".
			string scope = kind == 2 ? "reedit" : topicid != 0 && announceid != 0 && (int)conn.GetScalar("select count(1) from " + Fetch.TablePrefix + "topic where topicid=" + topicid + " and child=0") > 0 ? "newtopic" : "newreply";
			if (Setting("scope/" + scope) != "1")
				return;
			// With checkaney set to "1", every post in scope is audited; otherwise only a
			// sensitive word or a recent registration triggers it.
			bool audit = Setting("checkaney") == "1";
			foreach (string word in Setting("sensitive_character_list").Split('|', ','))
			{
				// Plain case-sensitive substring match; blank list entries are skipped.
				if (word.Trim().Length > 0 && content != null && content.IndexOf(word.Trim()) >= 0)
					audit = true;
			}
			int days;
			// With register_lessthan 7, a user who joined 3 days ago is audited; 0 or a
			// non-numeric value turns this check off.
			if (int.TryParse(Setting("register_lessthan"), out days) && days > 0 && DateTime.Now.Subtract(user.JoinTime).TotalDays < days)
				audit = true;
			if (!audit)
				return;
			if (scope == "newtopic")
				conn.Execute("update " + Fetch.TablePrefix + "topic set isaudit=1 where topicid=" + topicid);
			// The post row is flagged in the current post table for all three scopes.
			conn.Execute("update " + Property.CurrentPostTable + " set isaudit=1 where AnnounceID=" + announceid);
			mBackMsg = "您发表的帖子需要经过审核才能显示。";
		}
	}
}
