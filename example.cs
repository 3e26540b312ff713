// 示例: 用论坛的类库读出论坛数据库中的版面、主题和会员 (见 README 的"类库示例")
using System;
using System.Drawing;
using System.IO;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI.Forum;

class Example
{
	static void Main()
	{
		// Every query below puts this prefix before its table names, so all of them read the same
		// forum's tables.
		string p = Fetch.TablePrefix;
		Connection conn = new Connection();

		foreach (CallBoard b in CallBoard.GetBoards(conn, "SELECT boardid, depth, boardtype, readme, child, postnum, topicnum, todaynum, rules FROM " + p + "board ORDER BY boardid"))
			Console.WriteLine("board: " + b.Boardid + " " + b.BoardType + " topics " + b.TopicNum);
		// Each topic is joined to its first post (the bbs1 row whose rootid is the topic and whose
		// parentid is 0) for the body, and to its board; only the ten newest topic ids are read.
		foreach (CallTopic t in CallTopic.Gettopics(conn, "SELECT TOP 10 t.topicid, t.boardid, t.title, a.body, t.postusername, t.dateandtime, t.lastreplyuser, t.lastposttime, b.boardtype, b.readme, t.expression, a.announceid AS replyid FROM " + p + "topic t INNER JOIN " + p + "bbs1 a ON a.rootid=t.topicid AND a.parentid=0 INNER JOIN " + p + "board b ON b.boardid=t.boardid ORDER BY t.topicid DESC"))
			Console.WriteLine("topic: " + t.Topicid + " " + t.Title + " by " + t.PostUserName + " in " + t.BoardName);
		foreach (CallUser u in CallUser.GetUsers(conn, "SELECT TOP 10 userid, username, usertopic, userpost, userep, usersex, joindate, userlogins, userdel, usermoney, userisclassical, userpower FROM " + p + "user ORDER BY userid DESC"))
			Console.WriteLine("user: " + u.UserID + " " + u.UserName + " topics " + u.UserTopic);
		// Only the lengths of these four result arrays are printed, not their rows.
		Console.WriteLine("notices " + CallNotice.GetNotices(conn, "SELECT n.id, n.boardid, n.title, n.username, n.addtime, b.boardtype FROM " + p + "bbsnews n LEFT JOIN " + p + "board b ON b.boardid=n.boardid").Length
			+ ", files " + CallFile.Getfiles(conn, "SELECT F_ID, F_AnnounceID, F_BoardID, F_DownNum, F_Username, F_Filename, F_FileType, F_AddTime, F_Viewname, F_FileSize FROM " + p + "upfile").Length
			+ ", pictures " + CallPic.GetPics(conn, "SELECT topicid, F_Filename FROM " + p + "upfile WHERE F_FileType=1").Length
			+ ", groups " + CallGroup.GetGroups(conn, "SELECT id, groupname, groupinfo, appuserid, appusername, usernum, stats, postnum, topicnum, todaynum, yesterdaynum, limituser, passdate FROM " + p + "group_Name").Length);

		// 读出的行保存在 LightWeightDataRowCollection 中, 连接随之可以关闭
		LightWeightDataRowCollection rows = LightWeightDataRowCollection.CreateInstance(conn.GetReader("SELECT TOP 2 topicid, title FROM " + p + "topic ORDER BY topicid"), 2);
		for (int i = 0; i < rows.Count; i++)
			Console.WriteLine("row " + i + ": " + rows[i, "topicid"] + " " + rows[i, 1]);
		// The connection is closed only after every query, including the reader above, has used
		// it.
		conn.Close();

		// The two dates are 60 days apart because 2008 is a leap year: 8 whole weeks and 4 days.
		Console.WriteLine("weeks from 2008-01-01 to 2008-03-01: " + DateTimeManger.DateDiff(DateInterval.Week, new DateTime(2008, 1, 1), new DateTime(2008, 3, 1)));

		// The names are fixed, so each run overwrites the files a previous run left behind.
		string image = Path.Combine(Path.GetTempPath(), "galraria-example.png"), thumb = Path.Combine(Path.GetTempPath(), "galraria-example.jpg");
		using (Bitmap bmp = new Bitmap(400, 300))
			bmp.Save(image);
		// The thumbnail is read back below to show the size that MakeThumbnail actually produced.
		UpLoadImg.MakeThumbnail(image, thumb, 100, 100, "W");
		// The using block disposes the image, which releases the lock that Image.FromFile holds on
		// the file before it is deleted.
		using (Image img = Image.FromFile(thumb))
			Console.WriteLine("thumbnail: " + img.Width + "x" + img.Height);
		File.Delete(image);
		File.Delete(thumb);
	}
}
