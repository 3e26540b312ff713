-- Galraria BBS: install script (SQL Server). Creates the tables (prefix Dv_) and the rows a first start needs.
-- Administrator: admin / admin888 (UserPassword and the Dv_admin password are the MD5 hex of the password).

-- Dv_usergroups: user groups and their rights (groupstrategy, UserHandler, ForumCaching, User, Role, UserGroupInfo)
CREATE TABLE Dv_usergroups (
	id int IDENTITY(1,1) PRIMARY KEY,
	title nvarchar(50) NOT NULL DEFAULT '',
	rolename nvarchar(50) NOT NULL DEFAULT '',
	titlepic nvarchar(255) NOT NULL DEFAULT '',
	grouppic nvarchar(255) NOT NULL DEFAULT '',
	enabled bit NOT NULL DEFAULT 1,
	required bit NOT NULL DEFAULT 0,
	type int NOT NULL DEFAULT 3,
	limexp int NOT NULL DEFAULT 0,
	rank int NOT NULL DEFAULT 0,
	color nvarchar(20) NOT NULL DEFAULT '',
	badge nvarchar(255) NOT NULL DEFAULT '',
	pop_strategy ntext NOT NULL DEFAULT '',
	exp_strategy ntext NOT NULL DEFAULT '',
	mng_strategy ntext NOT NULL DEFAULT ''
)
GO

-- Dv_user: members (UserHandler login, User, Main, OnlineHandler, Stats, IndexModuleHelper, registration, posting, messages)
CREATE TABLE Dv_user (
	UserID int IDENTITY(1,1) PRIMARY KEY,
	UserName nvarchar(50) NOT NULL DEFAULT '',
	UserPassword nvarchar(50) NOT NULL DEFAULT '',
	truepassword nvarchar(50) NOT NULL DEFAULT '',
	randpass nvarchar(50) NOT NULL DEFAULT '',
	UserEmail nvarchar(255) NOT NULL DEFAULT '',
	UserQuesion nvarchar(100) NOT NULL DEFAULT '',
	UserAnswer nvarchar(50) NOT NULL DEFAULT '',
	truename nvarchar(50) NOT NULL DEFAULT '',
	UserSex bit NOT NULL DEFAULT 0,
	UserInfo ntext NOT NULL DEFAULT '',
	UserSign ntext NOT NULL DEFAULT '',
	UserFace nvarchar(255) NOT NULL DEFAULT '',
	UserWidth int NOT NULL DEFAULT 32,
	UserHeight int NOT NULL DEFAULT 32,
	UserGroupID int NOT NULL DEFAULT 9,
	UserEP int NOT NULL DEFAULT 0,
	UserMoney int NOT NULL DEFAULT 0,
	UserPower int NOT NULL DEFAULT 0,
	UserPost int NOT NULL DEFAULT 0,
	UserTopic int NOT NULL DEFAULT 0,
	UserDel int NOT NULL DEFAULT 0,
	userisclassical int NOT NULL DEFAULT 0,
	UserLogins int NOT NULL DEFAULT 0,
	JoinDate datetime NOT NULL DEFAULT getdate(),
	LastLogin datetime NOT NULL DEFAULT getdate(),
	lastposttime datetime NOT NULL DEFAULT '2000-01-01',
	LockUser int NOT NULL DEFAULT 0,
	unlocktime datetime NULL,
	isactivated bit NOT NULL DEFAULT 1,
	isdelete bit NOT NULL DEFAULT 0,
	isonline bit NOT NULL DEFAULT 0,
	UserHidden bit NOT NULL DEFAULT 0,
	rank nvarchar(50) NOT NULL DEFAULT '',
	firstip nvarchar(50) NOT NULL DEFAULT '',
	UserLastIP nvarchar(50) NOT NULL DEFAULT '',
	referrer nvarchar(50) NOT NULL DEFAULT '',
	code nvarchar(50) NOT NULL DEFAULT '',
	albumtotal int NOT NULL DEFAULT 0,
	favalbumtotal int NOT NULL DEFAULT 0,
	favphotototal int NOT NULL DEFAULT 0,
	trafutong nvarchar(255) NOT NULL DEFAULT '',
	buycredit int NOT NULL DEFAULT 0,
	sellcredit int NOT NULL DEFAULT 0,
	todayuploads int NOT NULL DEFAULT 0,
	todayuploadcount int NOT NULL DEFAULT 0,
	TotalCodeNum int NOT NULL DEFAULT 0,
	usedCodeNum int NOT NULL DEFAULT 0
)
GO

-- Dv_admin: administrator accounts of the admin area (admin_login)
CREATE TABLE Dv_admin (
	id int IDENTITY(1,1) PRIMARY KEY,
	adduser nvarchar(50) NOT NULL DEFAULT '',
	username nvarchar(50) NOT NULL DEFAULT '',
	password nvarchar(50) NOT NULL DEFAULT '',
	acceptip nvarchar(255) NOT NULL DEFAULT '',
	logins int NOT NULL DEFAULT 0,
	lastlogin datetime NOT NULL DEFAULT getdate(),
	lastloginip nvarchar(50) NOT NULL DEFAULT '',
	addtime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_board: categories and boards (ForumCaching, BoardList, BoardStatus, CommonBoardInfo, board, Stats, IndexModuleHelper)
CREATE TABLE Dv_board (
	boardid int NOT NULL PRIMARY KEY,
	boardtype nvarchar(100) NOT NULL DEFAULT '',
	aliasname nvarchar(100) NOT NULL DEFAULT '',
	parentid int NOT NULL DEFAULT 0,
	parentstr nvarchar(255) NOT NULL DEFAULT '0',
	depth int NOT NULL DEFAULT 0,
	rootid int NOT NULL DEFAULT 0,
	orders int NOT NULL DEFAULT 0,
	child int NOT NULL DEFAULT 0,
	parentsortid int NOT NULL DEFAULT 0,
	readme nvarchar(255) NOT NULL DEFAULT '',
	boardmaster nvarchar(255) NOT NULL DEFAULT '',
	indeximg nvarchar(255) NOT NULL DEFAULT '',
	rules ntext NOT NULL DEFAULT '',
	boardtopstr ntext NOT NULL DEFAULT '',
	topicnum int NOT NULL DEFAULT 0,
	postnum int NOT NULL DEFAULT 0,
	todaynum int NOT NULL DEFAULT 0,
	topicnum_common int NOT NULL DEFAULT 0,
	topicnum_vote int NOT NULL DEFAULT 0,
	topicnum_activity_convene int NOT NULL DEFAULT 0,
	topicnum_merchandise int NOT NULL DEFAULT 0,
	topicnum_reward int NOT NULL DEFAULT 0,
	topicnum_video int NOT NULL DEFAULT 0,
	topicnum_pk int NOT NULL DEFAULT 0,
	lasttopicid int NOT NULL DEFAULT 0,
	lasttopictitle nvarchar(255) NOT NULL DEFAULT '',
	lasttopicuser nvarchar(50) NOT NULL DEFAULT '',
	lasttopictime datetime NOT NULL DEFAULT getdate(),
	browserequire int NOT NULL DEFAULT 0,
	topicrequire int NOT NULL DEFAULT 0,
	replyrequire int NOT NULL DEFAULT 0,
	ishidden bit NOT NULL DEFAULT 0,
	setting_id int NOT NULL DEFAULT 0,
	ads_id int NOT NULL DEFAULT 0,
	audit_settings_id int NOT NULL DEFAULT 0
)
GO

-- Dv_board_role: rights of a user group on one board (ForumCaching, User.GetBoardStrategy, admin_boardrole_list)
CREATE TABLE Dv_board_role (
	id int IDENTITY(1,1) PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	roleid int NOT NULL DEFAULT 0,
	pop_strategy ntext NOT NULL DEFAULT '',
	exp_strategy ntext NOT NULL DEFAULT '',
	strategy ntext NULL
)
GO

-- Dv_fsetting: board settings (s_class=1), header/footer ads (s_class=2), audit settings (s_class=3) (ForumCaching)
CREATE TABLE Dv_fsetting (
	id int IDENTITY(1,1) PRIMARY KEY,
	type nvarchar(100) NOT NULL DEFAULT '',
	setting ntext NOT NULL DEFAULT '',
	description nvarchar(255) NOT NULL DEFAULT '',
	s_class int NOT NULL DEFAULT 0
)
GO

-- Dv_board_ads: header/footer ads of one board, adsid first for its cache file (ForumCaching)
CREATE TABLE Dv_board_ads (
	adsid int NOT NULL DEFAULT 0,
	boardid int NOT NULL PRIMARY KEY,
	type nvarchar(100) NOT NULL DEFAULT '',
	setting ntext NOT NULL DEFAULT '',
	description nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- Dv_bbsnews: announcements, boardid 0 for the home page (ForumCaching)
CREATE TABLE Dv_bbsnews (
	id int IDENTITY(1,1) PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	title nvarchar(255) NOT NULL DEFAULT '',
	content ntext NOT NULL DEFAULT '',
	username nvarchar(50) NOT NULL DEFAULT '',
	addtime datetime NOT NULL DEFAULT getdate(),
	bgs nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- Dv_topic: topics (Topic, board, TopicIndexManager, IndexModuleHelper, Stats, posting)
CREATE TABLE Dv_topic (
	topicid int IDENTITY(1,1) PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	title nvarchar(255) NOT NULL DEFAULT '',
	lefttitle nvarchar(100) NOT NULL DEFAULT '',
	TitleKey nvarchar(255) NOT NULL DEFAULT '',
	content ntext NOT NULL DEFAULT '',
	PostUserName nvarchar(50) NOT NULL DEFAULT '',
	PostUserID int NOT NULL DEFAULT 0,
	DateAndTime datetime NOT NULL DEFAULT getdate(),
	lastposttime datetime NOT NULL DEFAULT getdate(),
	lastreplyuser nvarchar(50) NOT NULL DEFAULT '',
	child int NOT NULL DEFAULT 0,
	hits int NOT NULL DEFAULT 0,
	istop int NOT NULL DEFAULT 0,
	istopall int NOT NULL DEFAULT 0,
	isclassical int NOT NULL DEFAULT 0,
	LockTopic bit NOT NULL DEFAULT 0,
	isdelete bit NOT NULL DEFAULT 0,
	isaudit int NOT NULL DEFAULT 0,
	mask bit NOT NULL DEFAULT 0,
	class_label int NOT NULL DEFAULT 0,
	classid int NOT NULL DEFAULT 0,
	titlecolor int NOT NULL DEFAULT 0,
	limitexp int NOT NULL DEFAULT 0,
	money int NOT NULL DEFAULT 0,
	repostmoney int NOT NULL DEFAULT 0,
	Expression int NOT NULL DEFAULT 0,
	PollID int NOT NULL DEFAULT 0,
	attachtype nvarchar(255) NOT NULL DEFAULT '',
	posttable nvarchar(50) NOT NULL DEFAULT 'Dv_bbs1',
	ext_info ntext NOT NULL DEFAULT '',
	signedcount int NOT NULL DEFAULT 0,
	signedpic nvarchar(255) NOT NULL DEFAULT '',
	lastsingeduserid int NOT NULL DEFAULT 0,
	postsignedid int NOT NULL DEFAULT 0
)
GO

-- Dv_topic_index: index of the ordinary topics of a board (TopicIndexManager, topic lists)
CREATE TABLE Dv_topic_index (
	topicid int NOT NULL PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	lastposttime datetime NOT NULL DEFAULT getdate(),
	class_label int NOT NULL DEFAULT 0
)
GO

-- Dv_topic_index_topped: index of the topped topics (TopicIndexManager, BoardStatus)
CREATE TABLE Dv_topic_index_topped (
	topicid int NOT NULL PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	lastposttime datetime NOT NULL DEFAULT getdate(),
	istopall int NOT NULL DEFAULT 0,
	enddatetime nvarchar(50) NOT NULL DEFAULT '0'
)
GO

-- Dv_topic_index_elite: index of the elite topics (TopicIndexManager)
CREATE TABLE Dv_topic_index_elite (
	topicid int NOT NULL PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	lastposttime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_topic_index_special: index of the topics of a board class (TopicIndexManager)
CREATE TABLE Dv_topic_index_special (
	topicid int NOT NULL PRIMARY KEY,
	boardid int NOT NULL DEFAULT 0,
	classid int NOT NULL DEFAULT 0,
	lastposttime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_bbs1: posts, the table Property.CurrentPostTable and topic.posttable name (Stats, posting, topic pages)
CREATE TABLE Dv_bbs1 (
	AnnounceID int IDENTITY(1,1) PRIMARY KEY,
	ParentID int NOT NULL DEFAULT 0,
	BoardID int NOT NULL DEFAULT 0,
	RootID int NOT NULL DEFAULT 0,
	UserName nvarchar(50) NOT NULL DEFAULT '',
	PostUserID int NOT NULL DEFAULT 0,
	Body ntext NOT NULL DEFAULT '',
	DateAndTime datetime NOT NULL DEFAULT getdate(),
	ip nvarchar(50) NOT NULL DEFAULT '',
	LockTopic int NOT NULL DEFAULT 0,
	isaudit int NOT NULL DEFAULT 0,
	usingtag int NOT NULL DEFAULT 0,
	isformat bit NOT NULL DEFAULT 0,
	isanonymous int NOT NULL DEFAULT 0,
	mask bit NOT NULL DEFAULT 0,
	repostmoney int NOT NULL DEFAULT 0
)
GO

-- Dv_tablelist: list of the post tables (Stats, search, admin)
CREATE TABLE Dv_tablelist (
	id int IDENTITY(1,1) PRIMARY KEY,
	TableName nvarchar(50) NOT NULL DEFAULT '',
	TableType int NOT NULL DEFAULT 0
)
GO

-- Dv_class: topic classes of a board (board, posting)
CREATE TABLE Dv_class (
	id int IDENTITY(1,1) PRIMARY KEY,
	classname nvarchar(50) NOT NULL DEFAULT '',
	description nvarchar(255) NOT NULL DEFAULT '',
	boardid int NOT NULL DEFAULT 0
)
GO

-- Dv_online: visitors online, id is the session id (OnlineHandler, Online)
CREATE TABLE Dv_online (
	id nvarchar(50) NOT NULL PRIMARY KEY,
	username nvarchar(50) NOT NULL DEFAULT '',
	power int NOT NULL DEFAULT 0,
	ip nvarchar(50) NOT NULL DEFAULT '',
	boardid int NOT NULL DEFAULT 0,
	[stats] nvarchar(255) NOT NULL DEFAULT '',
	startime datetime NOT NULL DEFAULT getdate(),
	creation_date datetime NOT NULL DEFAULT getdate(),
	browser nvarchar(255) NOT NULL DEFAULT '',
	isfade bit NOT NULL DEFAULT 0,
	userpic nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- Dv_message: short messages (Message, User.SeekNewMessages, message pages)
CREATE TABLE Dv_message (
	id int IDENTITY(1,1) PRIMARY KEY,
	sender nvarchar(50) NOT NULL DEFAULT '',
	incept nvarchar(50) NOT NULL DEFAULT '',
	title nvarchar(100) NOT NULL DEFAULT '',
	content ntext NOT NULL DEFAULT '',
	sendtime datetime NOT NULL DEFAULT getdate(),
	flag bit NOT NULL DEFAULT 0,
	issend int NOT NULL DEFAULT 1,
	delR int NOT NULL DEFAULT 0,
	delS int NOT NULL DEFAULT 0
)
GO

-- Dv_log: operation log (UtilityHandler.InsertLog, admin_log, tester)
CREATE TABLE Dv_log (
	l_id int IDENTITY(1,1) PRIMARY KEY,
	l_username nvarchar(50) NOT NULL DEFAULT '',
	l_content ntext NOT NULL DEFAULT '',
	l_type int NOT NULL DEFAULT 0,
	l_boardid int NOT NULL DEFAULT 0,
	l_ip nvarchar(50) NOT NULL DEFAULT '',
	l_page nvarchar(255) NOT NULL DEFAULT '',
	l_url nvarchar(255) NOT NULL DEFAULT '',
	l_addtime datetime NOT NULL DEFAULT getdate(),
	name nvarchar(50) NOT NULL DEFAULT '',
	[action] nvarchar(255) NOT NULL DEFAULT '',
	ip nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Dv_stats: page view counters by type and subtype (Stats)
CREATE TABLE Dv_stats (
	id int IDENTITY(1,1) PRIMARY KEY,
	type int NOT NULL DEFAULT 0,
	subtype int NOT NULL DEFAULT 0,
	counts int NOT NULL DEFAULT 0
)
GO

-- Dv_AddPostRecord: posts per day and board (Stats)
CREATE TABLE Dv_AddPostRecord (
	id int IDENTITY(1,1) PRIMARY KEY,
	PostDate datetime NOT NULL DEFAULT getdate(),
	PostYear nvarchar(4) NOT NULL DEFAULT '',
	PostMonth nvarchar(2) NOT NULL DEFAULT '',
	PostDay nvarchar(2) NOT NULL DEFAULT '',
	boardid int NOT NULL DEFAULT 0,
	PostsNum int NOT NULL DEFAULT 0
)
GO

-- Dv_exexp: extended points of a member (UserHandler.CalculateExtExperience, registration)
CREATE TABLE Dv_exexp (
	id int IDENTITY(1,1) PRIMARY KEY,
	username nvarchar(50) NOT NULL DEFAULT '',
	ExExp1 int NOT NULL DEFAULT 0,
	ExExp2 int NOT NULL DEFAULT 0,
	ExExp3 int NOT NULL DEFAULT 0,
	ExExp4 int NOT NULL DEFAULT 0,
	ExExp5 int NOT NULL DEFAULT 0,
	ExExp6 int NOT NULL DEFAULT 0,
	ExExp7 int NOT NULL DEFAULT 0,
	ExExp8 int NOT NULL DEFAULT 0,
	ExExp9 int NOT NULL DEFAULT 0,
	ExExp10 int NOT NULL DEFAULT 0
)
GO

-- Dv_BookMark: favourites (additem.aspx)
CREATE TABLE Dv_BookMark (
	id int IDENTITY(1,1) PRIMARY KEY,
	username nvarchar(50) NOT NULL DEFAULT '',
	item nvarchar(20) NOT NULL DEFAULT '',
	itemid int NOT NULL DEFAULT 0,
	addtime datetime NOT NULL DEFAULT getdate()
)
GO
-- Dv_friend: friend lists (UserHandler.AddFriend, friend pages)
CREATE TABLE Dv_friend (
	F_id int IDENTITY(1,1) PRIMARY KEY,
	F_username nvarchar(50) NOT NULL DEFAULT '',
	F_friend nvarchar(50) NOT NULL DEFAULT '',
	F_uid int NOT NULL DEFAULT 0,
	F_fid int NOT NULL DEFAULT 0,
	F_addtime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_medal: medals shown beside a member (UserHandler.GetMedals)
CREATE TABLE Dv_medal (
	id int IDENTITY(1,1) PRIMARY KEY,
	username nvarchar(50) NOT NULL DEFAULT '',
	medal nvarchar(255) NOT NULL DEFAULT '',
	remark nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- Dv_inviteCode: registration invitation codes (UserHandler, InviteCode)
CREATE TABLE Dv_inviteCode (
	id int IDENTITY(1,1) PRIMARY KEY,
	userid int NOT NULL DEFAULT 0,
	code nvarchar(50) NOT NULL DEFAULT '',
	state int NOT NULL DEFAULT 0,
	EndDate datetime NOT NULL DEFAULT getdate(),
	Regusername nvarchar(50) NOT NULL DEFAULT '',
	reguserid int NOT NULL DEFAULT 0
)
GO

-- Dv_refuseip: banned IP ranges, IPs as numbers (UserHandler.IsDeniedIp)
CREATE TABLE Dv_refuseip (
	id int IDENTITY(1,1) PRIMARY KEY,
	startip bigint NOT NULL DEFAULT 0,
	endip bigint NOT NULL DEFAULT 0,
	denyrange int NOT NULL DEFAULT 0
)
GO

-- Dv_Commend: recommended topics (IndexModuleHelper)
CREATE TABLE Dv_Commend (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	boardid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	isaudit bit NOT NULL DEFAULT 0,
	DateAndTime datetime NOT NULL DEFAULT getdate(),
	AliasTitle nvarchar(100) NOT NULL DEFAULT ''
)
GO

-- Dv_postsigned: appraisal types of topics (topic_signed, admin_postsigned); pic is under uploadfiles/
CREATE TABLE Dv_postsigned (
	id int IDENTITY(1,1) PRIMARY KEY,
	title nvarchar(50) NOT NULL DEFAULT '',
	pic nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- Dv_NodeDTL: news items gathered from other sites (gather_view, admin_gather_view)
CREATE TABLE Dv_NodeDTL (
	NewsID int IDENTITY(1,1) PRIMARY KEY,
	NewsTitle nvarchar(255) NOT NULL DEFAULT '',
	NewsFrom nvarchar(255) NOT NULL DEFAULT '',
	NewsDate datetime NOT NULL DEFAULT getdate(),
	NewsBody ntext NOT NULL DEFAULT '',
	NewsWriter nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Dv_group_Name: circles (IndexModuleHelper, group; CallGroup, the README example)
CREATE TABLE Dv_group_Name (
	id int IDENTITY(1,1) PRIMARY KEY,
	GroupName nvarchar(50) NOT NULL DEFAULT '',
	AppUserName nvarchar(50) NOT NULL DEFAULT '',
	AppUserID int NOT NULL DEFAULT 0,
	AppDate datetime NOT NULL DEFAULT getdate(),
	CircleLogo nvarchar(255) NOT NULL DEFAULT '',
	LimitUser int NOT NULL DEFAULT 0,
	GroupInfo ntext NOT NULL DEFAULT '',
	PostNum int NOT NULL DEFAULT 0,
	UserNum int NOT NULL DEFAULT 0,
	Stats int NOT NULL DEFAULT 1,
	TopicNum int NOT NULL DEFAULT 0,
	TodayNum int NOT NULL DEFAULT 0,
	YesterdayNum int NOT NULL DEFAULT 0,
	PassDate datetime NOT NULL DEFAULT getdate(),
	hits int NOT NULL DEFAULT 0,
	Locked int NOT NULL DEFAULT 0,
	ViewFlag int NOT NULL DEFAULT 1,
	group_typeid int NOT NULL DEFAULT 0
)
GO

-- Dv_group_user: members of a circle (group)
CREATE TABLE Dv_group_user (
	id int IDENTITY(1,1) PRIMARY KEY,
	GroupID int NOT NULL DEFAULT 0,
	UserID int NOT NULL DEFAULT 0,
	UserName nvarchar(50) NOT NULL DEFAULT '',
	Intro nvarchar(255) NOT NULL DEFAULT '',
	IsLock int NOT NULL DEFAULT 0,
	dateandtime datetime NOT NULL DEFAULT getdate()
)
GO
CREATE TABLE Dv_usermsg (
	id int IDENTITY(1,1) PRIMARY KEY,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	oweruserid int NOT NULL DEFAULT 0,
	title nvarchar(100) NOT NULL DEFAULT '',
	content ntext NOT NULL DEFAULT '',
	addtime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_group_topic: topics of a circle (group)
CREATE TABLE Dv_group_topic (
	topicid int IDENTITY(1,1) PRIMARY KEY,
	GroupID int NOT NULL DEFAULT 0,
	BoardID int NOT NULL DEFAULT 0,
	Title nvarchar(255) NOT NULL DEFAULT '',
	PostUserName nvarchar(50) NOT NULL DEFAULT '',
	PostUserID int NOT NULL DEFAULT 0,
	DateAndTime datetime NOT NULL DEFAULT getdate(),
	LastPostUserName nvarchar(50) NOT NULL DEFAULT '',
	LastPostTime datetime NOT NULL DEFAULT getdate(),
	ReplyNum int NOT NULL DEFAULT 0,
	Hits int NOT NULL DEFAULT 0,
	IsBest int NOT NULL DEFAULT 0,
	IsLock int NOT NULL DEFAULT 0,
	isgoodpost int NOT NULL DEFAULT 0
)
GO

-- circles' boards, posts and types (my_group_index, my_group_topic, my_group_post, my_group_manage, quan, quan_1, quan_admin_type;
-- admin_group refuses to delete a circle that has boards)
CREATE TABLE Dv_group_board (
	id int IDENTITY(1,1) PRIMARY KEY,
	RootID int NOT NULL DEFAULT 0,
	BoardName nvarchar(50) NOT NULL DEFAULT '',
	BoardInfo nvarchar(255) NOT NULL DEFAULT '',
	IndexIMG nvarchar(255) NOT NULL DEFAULT '',
	BoardStats int NOT NULL DEFAULT 1,
	TopicNum int NOT NULL DEFAULT 0,
	PostNum int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Dv_group_bbs (
	AnnounceID int IDENTITY(1,1) PRIMARY KEY,
	TopicID int NOT NULL DEFAULT 0,
	GroupID int NOT NULL DEFAULT 0,
	BoardID int NOT NULL DEFAULT 0,
	Title nvarchar(255) NOT NULL DEFAULT '',
	Body ntext NOT NULL DEFAULT '',
	UserName nvarchar(50) NOT NULL DEFAULT '',
	PostUserID int NOT NULL DEFAULT 0,
	DateAndTime datetime NOT NULL DEFAULT getdate(),
	ishide bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE Dv_group_type (
	id int IDENTITY(1,1) PRIMARY KEY,
	title nvarchar(50) NOT NULL DEFAULT '',
	createdate datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_procounter: shop counters of merchandise topics (Stats, Article.product, trade)
CREATE TABLE Dv_procounter (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	counterid nvarchar(50) NOT NULL DEFAULT '',
	username nvarchar(50) NOT NULL DEFAULT '',
	userid int NOT NULL DEFAULT 0,
	productdesc ntext NOT NULL DEFAULT '',
	counterdesc ntext NOT NULL DEFAULT ''
)
GO

-- Dv_product: merchandise (IndexModuleHelper, Stats, my)
CREATE TABLE Dv_product (
	id int IDENTITY(1,1) PRIMARY KEY,
	counterid int NOT NULL DEFAULT 0,
	proname nvarchar(255) NOT NULL DEFAULT '',
	proimg nvarchar(255) NOT NULL DEFAULT '',
	prodesc ntext NOT NULL DEFAULT '',
	procount int NOT NULL DEFAULT 0,
	prooldprice int NOT NULL DEFAULT 0,
	pronowprice int NOT NULL DEFAULT 0,
	prodate datetime NOT NULL DEFAULT getdate(),
	productid nvarchar(50) NOT NULL DEFAULT '',
	protype nvarchar(50) NOT NULL DEFAULT '',
	proaddress nvarchar(255) NOT NULL DEFAULT '',
	protrasport int NOT NULL DEFAULT 0,
	propostage_mail int NOT NULL DEFAULT 0,
	propostage_express int NOT NULL DEFAULT 0,
	propostage_ems int NOT NULL DEFAULT 0,
	proenddate datetime NULL,
	trapaytype int NOT NULL DEFAULT 0,
	traingcount int NOT NULL DEFAULT 0,
	trasucesscount int NOT NULL DEFAULT 0
)
GO

-- Dv_protrade: merchandise trades (Stats, trade); trafusername is the seller, tratusername the buyer,
-- trastat the trade's state (0 ordered, then the payment gateway's status), PayResultStr its text
CREATE TABLE Dv_protrade (
	id int IDENTITY(1,1) PRIMARY KEY,
	productid int NOT NULL DEFAULT 0,
	proname nvarchar(255) NOT NULL DEFAULT '',
	trafusername nvarchar(50) NOT NULL DEFAULT '',
	tramoney int NOT NULL DEFAULT 0,
	tracount int NOT NULL DEFAULT 0,
	trastat int NOT NULL DEFAULT 0,
	protradeid nvarchar(50) NOT NULL DEFAULT '',
	trafuserid int NOT NULL DEFAULT 0,
	tratusername nvarchar(50) NOT NULL DEFAULT '',
	tratuserid int NOT NULL DEFAULT 0,
	tratuser nvarchar(50) NOT NULL DEFAULT '',
	trataddress nvarchar(255) NOT NULL DEFAULT '',
	tratzip nvarchar(50) NOT NULL DEFAULT '',
	trattel nvarchar(50) NOT NULL DEFAULT '',
	tratmobi nvarchar(50) NOT NULL DEFAULT '',
	trafmsg ntext NOT NULL DEFAULT '',
	trauseport int NOT NULL DEFAULT 0,
	tragivemoney int NOT NULL DEFAULT 0,
	trasclosedesc ntext NOT NULL DEFAULT '',
	traiscredit int NOT NULL DEFAULT 0,
	cft_tid nvarchar(50) NOT NULL DEFAULT '',
	pay_cftid nvarchar(50) NOT NULL DEFAULT '',
	PayResultStr nvarchar(255) NOT NULL DEFAULT ''
)
GO

-- trade, newcredit, creditlist and the activity topics (pt=2) of board_addtopic
-- Dv_procredit: the ratings of the trade partners (credtype 1: the seller rates the buyer, 0: the buyer the seller;
-- credstat 1 good, 2 neutral, 3 bad)
CREATE TABLE Dv_procredit (
	id int IDENTITY(1,1) PRIMARY KEY,
	protradeid nvarchar(50) NOT NULL DEFAULT '',
	credtype int NOT NULL DEFAULT 0,
	credfusername nvarchar(50) NOT NULL DEFAULT '',
	credtusername nvarchar(50) NOT NULL DEFAULT '',
	credfdesc ntext NOT NULL DEFAULT '',
	credproName nvarchar(255) NOT NULL DEFAULT '',
	credsucessmoney int NOT NULL DEFAULT 0,
	credstat int NOT NULL DEFAULT 0,
	creddate datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_prostore: a member's ratings counted by kind and age (c0-c23, Article.product.CreateCredeCache)
CREATE TABLE Dv_prostore (
	id int IDENTITY(1,1) PRIMARY KEY,
	username nvarchar(50) NOT NULL DEFAULT '',
	c0 int NOT NULL DEFAULT 0, c1 int NOT NULL DEFAULT 0, c2 int NOT NULL DEFAULT 0, c3 int NOT NULL DEFAULT 0,
	c4 int NOT NULL DEFAULT 0, c5 int NOT NULL DEFAULT 0, c6 int NOT NULL DEFAULT 0, c7 int NOT NULL DEFAULT 0,
	c8 int NOT NULL DEFAULT 0, c9 int NOT NULL DEFAULT 0, c10 int NOT NULL DEFAULT 0, c11 int NOT NULL DEFAULT 0,
	c12 int NOT NULL DEFAULT 0, c13 int NOT NULL DEFAULT 0, c14 int NOT NULL DEFAULT 0, c15 int NOT NULL DEFAULT 0,
	c16 int NOT NULL DEFAULT 0, c17 int NOT NULL DEFAULT 0, c18 int NOT NULL DEFAULT 0, c19 int NOT NULL DEFAULT 0,
	c20 int NOT NULL DEFAULT 0, c21 int NOT NULL DEFAULT 0, c22 int NOT NULL DEFAULT 0, c23 int NOT NULL DEFAULT 0
)
GO

-- Dv_activity_convene: the activity of an activity topic (Article.convene)
CREATE TABLE Dv_activity_convene (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	class nvarchar(50) NOT NULL DEFAULT '',
	start_time_from nvarchar(50) NOT NULL DEFAULT '',
	start_time_to nvarchar(50) NOT NULL DEFAULT '',
	expiration nvarchar(50) NOT NULL DEFAULT '',
	sex int NOT NULL DEFAULT 0,
	place nvarchar(255) NOT NULL DEFAULT '',
	address nvarchar(255) NOT NULL DEFAULT '',
	dimensions int NOT NULL DEFAULT 0,
	payment int NOT NULL DEFAULT 0
)
GO

-- Dv_album: photo albums (ALBUM, ALBUM_TYPE, Album_DataLayer, IndexModuleHelper)
CREATE TABLE Dv_album (
	id int IDENTITY(1,1) PRIMARY KEY,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	albumtitle nvarchar(100) NOT NULL DEFAULT '',
	albumtype nvarchar(50) NOT NULL DEFAULT '',
	albumsubtype nvarchar(50) NOT NULL DEFAULT '',
	albumtext ntext NOT NULL DEFAULT '',
	topimgid int NOT NULL DEFAULT 0,
	ishowdo int NOT NULL DEFAULT 1,
	accesspwd nvarchar(50) NOT NULL DEFAULT '',
	albumclass int NOT NULL DEFAULT 0,
	favcount int NOT NULL DEFAULT 0,
	photonum int NOT NULL DEFAULT 0,
	albumsize int NOT NULL DEFAULT 0,
	albummaxsize int NOT NULL DEFAULT 0,
	createdate datetime NOT NULL DEFAULT getdate(),
	UNIQUE (userid, albumtitle)
)
GO

-- Dv_albumimg: photos of the albums (ALBUM_PHOTO, ALBUM, IndexModuleHelper)
CREATE TABLE Dv_albumimg (
	id int IDENTITY(1,1) PRIMARY KEY,
	albumid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	imgtitle nvarchar(100) NOT NULL DEFAULT '',
	imgtext ntext NOT NULL DEFAULT '',
	clickcount int NOT NULL DEFAULT 0,
	bbscount int NOT NULL DEFAULT 0,
	favcount int NOT NULL DEFAULT 0,
	imgfile nvarchar(255) NOT NULL DEFAULT '',
	zoomfile nvarchar(255) NOT NULL DEFAULT '',
	filesize int NOT NULL DEFAULT 0,
	uploaddate datetime NOT NULL DEFAULT getdate(),
	UNIQUE (albumid, imgtitle)
)
GO

-- Dv_AlbumType: album types (ALBUM_TYPE, Album_DataLayer)
CREATE TABLE Dv_AlbumType (
	id int IDENTITY(1,1) PRIMARY KEY,
	albumtype nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Dv_albumfav: albums and photos kept as favourites (ALBUM_FAV, ALBUM_PHOTO)
CREATE TABLE Dv_albumfav (
	id int IDENTITY(1,1) PRIMARY KEY,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	favtype int NOT NULL DEFAULT 0,
	favid int NOT NULL DEFAULT 0,
	recdate datetime NOT NULL DEFAULT getdate(),
	UNIQUE (userid, favtype, favid)
)
GO

-- Dv_albumbbs: comments on photos (PHOTO_BBS, ALBUM)
CREATE TABLE Dv_albumbbs (
	id int IDENTITY(1,1) PRIMARY KEY,
	imgid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	bbstext ntext NOT NULL DEFAULT '',
	newphoto nvarchar(255) NOT NULL DEFAULT '',
	newphototitle nvarchar(100) NOT NULL DEFAULT '',
	createdate datetime NOT NULL DEFAULT getdate()
)
GO

-- seed rows
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (1, N'管理员', N'管理员', '', '', 1, 1, 0, 0, 10, '#FF0000', '', '1;1;1;3;1;1;1;1;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '1;1;1;1;1;1;1;1;1;1;1;1;1;1')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (2, N'超级版主', N'超级版主', '', '', 1, 1, 0, 0, 8, '#0000FF', '', '1;1;1;3;1;1;1;1;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '1;1;1;1;1;1;1;1;1;1;1;1;1;1')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (3, N'版主', N'版主', '', '', 1, 1, 0, 0, 6, '#008000', '', '1;1;1;3;1;1;1;1;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '1;1;1;1;1;1;1;1;1;1;1;1;1;1')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (4, N'注册会员', N'注册会员', '', '', 1, 1, 3, 0, 1, '', '', '1;1;1;3;1;1;1;0;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;1;1;1;0;0;0;0;0;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '0;0;0;0;0;0;0;0;0;0;0;0;0;0')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (5, N'高级会员', N'高级会员', '', '', 1, 0, 3, 1000, 3, '', '', '1;1;1;3;1;1;1;0;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;1;1;1;0;0;0;0;0;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '0;0;0;0;0;0;0;0;0;0;0;0;0;0')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (6, N'待审核会员', N'待审核会员', '', '', 1, 0, 1, 0, 0, '', '', '1;1;0;1;1;1;1;0;0;0;7;15;255;0;0;0;0;0;0;0;0;0;0;0;0;0;0;16240;16240;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;1', '0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '0;0;0;0;0;0;0;0;0;0;0;0;0;0')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (7, N'游客', N'游客', '', '', 1, 1, 1, 0, 0, '', '', '1;1;0;1;1;1;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;16240;16240;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;1', '0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '0;0;0;0;0;0;0;0;0;0;0;0;0;0')
GO
INSERT INTO Dv_usergroups (id, title, rolename, titlepic, grouppic, enabled, required, type, limexp, rank, color, badge, pop_strategy, exp_strategy, mng_strategy) VALUES (9, N'新手上路', N'新手上路', '', '', 1, 0, 3, 0, 1, '', '', '1;1;1;3;1;1;1;0;1;1;7;15;255;1;1024;20;1;1;1;1;1;1;1;1;1;1;1;16240;16240;1;1024;10;1;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;1;1;1;0;0;0;0;0;1', '1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;2;2;0;0;0;0;0;0;0;0;0;0;1;1;0;0;0;0;0;0;0;0;0;0;5;5;0;0;0;0;0;0;0;0;0;0;3;3;0;0;0;0;0;0;0;0;0;0;-2;-2;0;0;0;0;0;0;0;0;0;0;-1;-1;0;0;0;0;0;0;0;0;0;0;1;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0;0', '0;0;0;0;0;0;0;0;0;0;0;0;0;0')
GO

INSERT INTO Dv_user (UserID, UserName, UserPassword, UserEmail, UserGroupID, UserPower, UserTopic, isactivated, isdelete, JoinDate, LastLogin) VALUES (1, 'admin', '7fef6171469e80d32c0559f88b377245', 'admin@forum.example', 1, 1, 1, 1, 0, getdate(), getdate())
GO
INSERT INTO Dv_admin (id, adduser, username, password, addtime) VALUES (1, 'admin', 'admin', '7fef6171469e80d32c0559f88b377245', getdate())
GO

INSERT INTO Dv_fsetting (id, type, setting, description, s_class) VALUES (1, N'默认方案', '<><><><><><><><><><><><><><><><><><><>0<>0<><>', N'默认的版头版尾', 2)
GO
INSERT INTO Dv_fsetting (id, type, setting, description, s_class) VALUES (2, N'默认设置', '<><>0<>0<>0<>0<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>1<>0<>0<>0<>0<>0<>0<><>100<>2<>16240<>2<>3<>100<>20<>10<>0<>0<>0<>0<>0<>0<>0<>0<>0<>0<>0<>0<>0<>1<>0<>0<>0<>0', N'默认的版面设置', 1)
GO
INSERT INTO Dv_fsetting (id, type, setting, description, s_class) VALUES (3, N'默认审核方案', N'<?xml version="1.0" encoding="gb2312" ?><settings><visenable>0</visenable><settings_name>默认审核方案</settings_name><scope><newtopic>1</newtopic><newtopic>1</newtopic><newreply>1</newreply><reedit>0</reedit></scope><check_content_misc><pic_audit>0</pic_audit><link_audit>0</link_audit><flash_audit>0</flash_audit><media_audit>0</media_audit><realplayer_audit>0</realplayer_audit></check_content_misc><sensitive_character_list><![CDATA[]]></sensitive_character_list><exempt_user_list><![CDATA[]]></exempt_user_list><filtertime><![CDATA[0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0]]></filtertime><checkaney>0</checkaney><delete_morethan>0</delete_morethan><register_lessthan>0</register_lessthan></settings>', N'默认审核方案', 3)
GO

INSERT INTO Dv_board (boardid, boardtype, parentid, parentstr, depth, rootid, orders, child, readme, topicnum, postnum, todaynum, lasttopicid, lasttopictitle, lasttopicuser, lasttopictime, ishidden, setting_id, ads_id) VALUES (1, N'默认分类', 0, '0', 0, 1, 0, 2, '', 0, 0, 0, 0, '', '', getdate(), 0, 2, 1)
GO
INSERT INTO Dv_board (boardid, boardtype, parentid, parentstr, depth, rootid, orders, child, readme, topicnum, postnum, todaynum, topicnum_common, lasttopicid, lasttopictitle, lasttopicuser, lasttopictime, ishidden, setting_id, ads_id, audit_settings_id) VALUES (2, N'综合讨论区', 1, '1', 1, 1, 1, 0, N'欢迎在这里发帖', 1, 0, 0, 1, 1, N'欢迎使用 Galraria BBS', 'admin', getdate(), 0, 2, 1, 3)
GO
INSERT INTO Dv_board (boardid, boardtype, parentid, parentstr, depth, rootid, orders, child, readme, topicnum, postnum, todaynum, lasttopicid, lasttopictitle, lasttopicuser, lasttopictime, ishidden, browserequire, setting_id, ads_id) VALUES (3, N'管理区', 1, '1', 1, 1, 2, 0, N'管理人员的版面', 0, 0, 0, 0, '', '', getdate(), 1, 1, 2, 1)
GO

INSERT INTO Dv_topic (topicid, boardid, title, content, PostUserName, PostUserID, DateAndTime, lastposttime, lastreplyuser, child, hits, istop, istopall, isclassical, LockTopic, isdelete, isaudit, class_label, posttable) VALUES (1, 2, N'欢迎使用 Galraria BBS', N'欢迎使用 Galraria BBS！这是论坛的第一个主题。管理员可以登录后台管理版面、用户组和论坛设置。', 'admin', 1, getdate(), getdate(), 'admin', 0, 0, 0, 0, 0, 0, 0, 0, 0, 'Dv_bbs1')
GO
GO
INSERT INTO Dv_bbs1 (AnnounceID, ParentID, BoardID, RootID, UserName, PostUserID, Body, DateAndTime, ip, LockTopic, isaudit, usingtag, isformat) VALUES (1, 0, 2, 1, 'admin', 1, N'欢迎使用 Galraria BBS！这是论坛的第一个主题。管理员可以登录后台管理版面、用户组和论坛设置。', getdate(), '127.0.0.1', 0, 0, 1, 0)
GO
INSERT INTO Dv_topic_index (topicid, boardid, lastposttime, class_label) VALUES (1, 2, getdate(), 0)
GO
INSERT INTO Dv_tablelist (id, TableName, TableType) VALUES (1, 'Dv_bbs1', 1)
GO

INSERT INTO Dv_postsigned (id, title, pic) VALUES (1, N'精华', 'postsigned/jinghua.gif')
GO
INSERT INTO Dv_postsigned (id, title, pic) VALUES (2, N'原创', 'postsigned/yuanchuang.gif')
GO
INSERT INTO Dv_postsigned (id, title, pic) VALUES (3, N'转载', 'postsigned/zhuanzai.gif')
GO
INSERT INTO Dv_postsigned (id, title, pic) VALUES (4, N'灌水', 'postsigned/guanshui.gif')
GO
INSERT INTO Dv_NodeDTL (NewsID, NewsTitle, NewsFrom, NewsDate, NewsBody, NewsWriter) VALUES (1, N'论坛开通了新闻采集', N'Galraria BBS', getdate(), N'<p>采集来的新闻在这里阅读。</p>', 'admin')
GO

INSERT INTO Dv_stats (type, subtype, counts) VALUES
	(1, 0, 0),
	(1, 1, 0),
	(1, 2, 0),
	(1, 3, 0),
	(1, 4, 0),
	(1, 5, 0),
	(1, 6, 0),
	(2, 0, 0),
	(2, 1, 0),
	(2, 2, 0),
	(2, 3, 0),
	(2, 4, 0),
	(2, 5, 0),
	(2, 6, 0),
	(2, 7, 0),
	(3, 1, 0),
	(3, 2, 0),
	(3, 3, 0),
	(3, 4, 0),
	(3, 5, 0),
	(3, 6, 0),
	(3, 7, 0),
	(4, 0, 0),
	(4, 1, 0),
	(4, 2, 0),
	(4, 3, 0),
	(4, 4, 0),
	(4, 5, 0),
	(4, 6, 0),
	(4, 7, 0),
	(4, 8, 0),
	(4, 9, 0),
	(4, 10, 0),
	(4, 11, 0),
	(4, 12, 0),
	(4, 13, 0),
	(4, 14, 0),
	(4, 15, 0),
	(4, 16, 0),
	(4, 17, 0),
	(4, 18, 0),
	(4, 19, 0),
	(4, 20, 0),
	(4, 21, 0),
	(4, 22, 0),
	(4, 23, 0),
	(6, 1, 0),
	(6, 2, 0),
	(6, 3, 0)
GO

-- album pages (album_edit, album_list, album_index): the album types a new album is filed under
INSERT INTO Dv_AlbumType (id, albumtype) VALUES (1, N'风景'), (2, N'人物'), (3, N'生活'), (4, N'其他')
GO

-- Dv_vote: polls of the vote topics (Article.SaveAsNewVote, VoteInfo, vote_content, action)
CREATE TABLE Dv_vote (
	voteid int IDENTITY(1,1) PRIMARY KEY,
	vote ntext NOT NULL DEFAULT '',
	votenum ntext NOT NULL DEFAULT '',
	votetype int NOT NULL DEFAULT 0,
	users ntext NOT NULL DEFAULT '',
	addtime datetime NOT NULL DEFAULT getdate(),
	days int NOT NULL DEFAULT 0,
	limitexp int NOT NULL DEFAULT 0,
	ucp int NOT NULL DEFAULT 0,
	upower int NOT NULL DEFAULT 0,
	uarticle int NOT NULL DEFAULT 0,
	uwealth int NOT NULL DEFAULT 0,
	lockvote int NOT NULL DEFAULT 0
)
GO

-- Dv_voteuser: the answers of a questionnaire poll (votetype 2), one row a member (action, vote_content)
CREATE TABLE Dv_voteuser (
	id int IDENTITY(1,1) PRIMARY KEY,
	voteid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	voteoption ntext NOT NULL DEFAULT '',
	votescore int NOT NULL DEFAULT 0,
	votedate datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_appraise: the PK of a PK topic: sides, bet limits, end, totals and the winner (Article.pkpost, dealpkpost)
CREATE TABLE Dv_appraise (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	zhltitle nvarchar(255) NOT NULL DEFAULT '',
	fantitle nvarchar(255) NOT NULL DEFAULT '',
	zhetitle nvarchar(255) NOT NULL DEFAULT '',
	minmoney int NOT NULL DEFAULT 0,
	maxmoney int NOT NULL DEFAULT 0,
	endtime nvarchar(50) NOT NULL DEFAULT '0',
	freezemoney int NOT NULL DEFAULT 0,
	winusers int NOT NULL DEFAULT 0,
	loseusers int NOT NULL DEFAULT 0,
	thirdusers int NOT NULL DEFAULT 0,
	squaremoneys int NOT NULL DEFAULT 0,
	againstmoneys int NOT NULL DEFAULT 0,
	allmoney int NOT NULL DEFAULT 0,
	winrash nvarchar(50) NOT NULL DEFAULT '0',
	loserash nvarchar(50) NOT NULL DEFAULT '0',
	thirdrash nvarchar(50) NOT NULL DEFAULT '0',
	closed int NOT NULL DEFAULT 0,
	winstat int NOT NULL DEFAULT 0
)
GO

-- Dv_pkbet: the bets on a PK topic, one row a member and side (Article.pkpost, dealpkpost)
CREATE TABLE Dv_pkbet (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	userid int NOT NULL DEFAULT 0,
	username nvarchar(50) NOT NULL DEFAULT '',
	type int NOT NULL DEFAULT 0,
	des nvarchar(50) NOT NULL DEFAULT '',
	[money] int NOT NULL DEFAULT 0,
	inmoney int NOT NULL DEFAULT 0,
	topmoney int NOT NULL DEFAULT 0
)
GO

-- Dv_appraiseindex: the side each post of a PK topic takes (Article.pkpost)
CREATE TABLE Dv_appraiseindex (
	id int IDENTITY(1,1) PRIMARY KEY,
	topicid int NOT NULL DEFAULT 0,
	announceid int NOT NULL DEFAULT 0,
	postuserid int NOT NULL DEFAULT 0,
	postusername nvarchar(50) NOT NULL DEFAULT '',
	poststat int NOT NULL DEFAULT 0,
	posttable nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Dv_upfile: uploaded files, tied to their post when it is saved (Attach, Call, admin_attach_list, posting)
CREATE TABLE Dv_upfile (
	F_ID int IDENTITY(1,1) PRIMARY KEY,
	F_BoardID int NOT NULL DEFAULT 0,
	topicid int NOT NULL DEFAULT 0,
	F_AnnounceID int NOT NULL DEFAULT 0,
	F_Username nvarchar(50) NOT NULL DEFAULT '',
	F_Filename nvarchar(255) NOT NULL DEFAULT '',
	F_Viewname nvarchar(255) NOT NULL DEFAULT '',
	F_FileType int NOT NULL DEFAULT 0,
	F_FileSize int NOT NULL DEFAULT 0,
	F_DownNum int NOT NULL DEFAULT 0,
	F_Addtime datetime NOT NULL DEFAULT getdate()
)
GO

-- admin console: categories (admin_category_add, admin_category_alter, admin_category_sort); a category's id is
-- the rootid of its boards (deleting it parks them with rootid -1)
CREATE TABLE Dv_category (
	id int IDENTITY(1,1) PRIMARY KEY,
	categoryname nvarchar(100) NOT NULL DEFAULT '',
	sortid int NOT NULL DEFAULT 0
)
GO
INSERT INTO Dv_category (categoryname, sortid) VALUES (N'默认分类', 1)
GO

-- admin console: members, groups, invitations (admin_setting_Invite, user_reg, InviteCode.AddCode) and circles (admin_group)
-- Dv_inviteRegsetting: the invitation settings of a user group: codes a member may have, days a code lasts (InDate),
-- what a code costs (submoney, subEP) and what the inviter and the invited get on registration
CREATE TABLE Dv_inviteRegsetting (
	id int IDENTITY(1,1) PRIMARY KEY,
	usergroupid int NOT NULL DEFAULT 0,
	codenum int NOT NULL DEFAULT 0,
	InDate int NOT NULL DEFAULT 0,
	submoney int NOT NULL DEFAULT 0,
	subEP int NOT NULL DEFAULT 0,
	InvitorAddMoney int NOT NULL DEFAULT 0,
	InvitorAddEP int NOT NULL DEFAULT 0,
	InvitedAddMoney int NOT NULL DEFAULT 0,
	InvitedAddEP int NOT NULL DEFAULT 0
)
GO

-- admin console (admin_robotsadvent, admin_function_search, admin_template_custom_label, admin_template)
-- Dv_robotsadvent: the search robots' visits, written by UtilityHandler.CatchRobotsAdvent
CREATE TABLE Dv_robotsadvent (
	id int IDENTITY(1,1) PRIMARY KEY,
	agentinfo nvarchar(255) NOT NULL DEFAULT '',
	pagetitle nvarchar(255) NOT NULL DEFAULT '',
	realurl nvarchar(255) NOT NULL DEFAULT '',
	rawurl nvarchar(255) NOT NULL DEFAULT '',
	happentime datetime NOT NULL DEFAULT getdate()
)
GO

-- Dv_admin_menu: the console's pages by name, for the menu's search box (admin_function_search)
CREATE TABLE Dv_admin_menu (
	id int IDENTITY(1,1) PRIMARY KEY,
	name nvarchar(50) NOT NULL DEFAULT '',
	link nvarchar(255) NOT NULL DEFAULT '',
	parent nvarchar(50) NOT NULL DEFAULT ''
)
GO

-- Dv_custom_tpl_label: custom labels {$label_name} of the templates (label_type 1: built in, not edited or deleted);
-- Dv_custom_tpl_label_files: the template files that use them (TemplateInfo.SaveTemplateFile)
CREATE TABLE Dv_custom_tpl_label (
	label_id int IDENTITY(1,1) PRIMARY KEY,
	label_type int NOT NULL DEFAULT 0,
	label_name nvarchar(50) NOT NULL DEFAULT '',
	description nvarchar(255) NOT NULL DEFAULT '',
	content ntext NOT NULL DEFAULT '',
	creation_date datetime NOT NULL DEFAULT getdate()
)
GO

CREATE TABLE Dv_custom_tpl_label_files (
	id int IDENTITY(1,1) PRIMARY KEY,
	label_id int NOT NULL DEFAULT 0,
	tpl_name nvarchar(50) NOT NULL DEFAULT '',
	file_name nvarchar(100) NOT NULL DEFAULT ''
)
GO

INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'版面管理', 'admin_board.aspx', N'版面管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'添加版面', 'admin_board_add.aspx', N'版面管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'审核方案', 'admin_board_check.aspx', N'版面管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'添加分类', 'admin_category_add.aspx', N'分类管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'批量删除', 'admin_batch_delete.aspx', N'帖子管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'附件管理', 'admin_attach_list.aspx', N'帖子管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'回收站回帖', 'admin_reply.aspx', N'帖子管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'会员推荐', 'admin_commend.aspx', N'帖子管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'鉴定类型', 'admin_postsigned.aspx', N'帖子管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'友情链接', 'admin_friendlink.aspx', N'论坛设置')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'随机广告', 'admin_randadvertise.aspx', N'论坛设置')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'模板管理', 'admin_template.aspx', N'论坛设置')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'自定义标签', 'admin_template_custom_label.aspx', N'论坛设置')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'上传图片', 'admin_upimg.aspx', N'论坛设置')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'缓存管理', 'admin_cache_remove.aspx', N'数据管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'数据修复', 'admin_data_fix.aspx', N'数据管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'数据统计', 'admin_data_counter.aspx', N'数据管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'搜索引擎来访', 'admin_robotsadvent.aspx', N'数据管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'用户资料查询', 'admin_user_search.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'用户组与权限', 'admin_usergroup.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'勋章设置', 'admin_medal_setting.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'授予勋章', 'admin_medal_add.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'扩展积分', 'admin_extend_experience.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'邀请注册设置', 'admin_setting_Invite.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'批量删除短信', 'admin_message.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'IP 限制', 'admin_refuseip.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'圈子管理', 'admin_group.aspx', N'用户管理')
GO
INSERT INTO Dv_admin_menu (name, link, parent) VALUES (N'论坛日志', 'admin_log.aspx', N'用户管理')
GO

-- stored procedures

-- Dv_transaction_newtopic: a new topic and its first post (Article.SaveAsNewTopic); returns the new topic id.
-- The values come SQL-escaped from the caller (Text.SqlEncode) and are kept as given. The first post goes into Dv_bbs1,
-- the one post table (@posttable, Property.CurrentPostTable). @attachidlist is the list of the uploaded files' ids
-- with a closing "+1" or "-1" ("12,13,+1"), which matches no file.
CREATE PROCEDURE Dv_transaction_newtopic
	@titlecolor int,
	@istop int,
	@istopall int,
	@isclassical int,
	@LockTopic int,
	@boardid int,
	@voteid int,
	@title nvarchar(255),
	@content ntext,
	@author nvarchar(50),
	@authorid int,
	@userip nvarchar(50),
	@usingtag int,
	@isformat bit,
	@iconid int,
	@readrequireexp int,
	@money int,
	@attachidlist nvarchar(4000),
	@classid int,
	@posttable nvarchar(50),
	@attachtype nvarchar(255),
	@TitleKey nvarchar(255),
	@LasttopicTitle nvarchar(255),
	@isanonymous int
AS
BEGIN
	SET NOCOUNT ON;
	SET XACT_ABORT ON;
	DECLARE @topicid int, @announceid int;
	BEGIN TRANSACTION;

	INSERT INTO Dv_topic (titlecolor, istop, istopall, isclassical, LockTopic, attachtype, boardid, title, content, PostUserName, PostUserID, PollID, limitexp, [money], Expression, classid, posttable, TitleKey, DateAndTime, lastposttime)
	VALUES (@titlecolor, @istop, @istopall, @isclassical, @LockTopic, @attachtype, @boardid, @title, @content, CASE WHEN @isanonymous = 0 THEN @author ELSE N'匿名' END, @authorid, @voteid, @readrequireexp, @money, @iconid, @classid, @posttable, @TitleKey, getdate(), getdate());
	SET @topicid = SCOPE_IDENTITY();

	-- a topic with a poll: votes so far, start, days
	UPDATE Dv_topic SET class_label = 1, ext_info = '0,' + convert(varchar(19), getdate(), 120) + ',' + isnull(cast((SELECT days FROM Dv_vote WHERE voteid = @voteid) AS varchar(10)), '0')
	WHERE topicid = @topicid AND @voteid <> 0;

	UPDATE Dv_board SET todaynum = CASE WHEN datediff(d, lasttopictime, getdate()) = 0 THEN todaynum + 1 ELSE 1 END,
		lasttopicid = @topicid, lasttopictitle = @LasttopicTitle, lasttopicuser = @author, lasttopictime = getdate(), topicnum = topicnum + 1
	WHERE boardid = @boardid;

	UPDATE Dv_user SET lastposttime = getdate(), UserTopic = UserTopic + 1 WHERE UserID = @authorid;

	INSERT INTO Dv_bbs1 (isanonymous, BoardID, RootID, Body, UserName, PostUserID, ip, usingtag, isformat, DateAndTime)
	VALUES (@isanonymous, @boardid, @topicid, @content, @author, @authorid, @userip, @usingtag, @isformat, getdate());
	SET @announceid = SCOPE_IDENTITY();

	UPDATE Dv_upfile SET F_BoardID = @boardid, topicid = @topicid, F_AnnounceID = @announceid
	WHERE ',' + @attachidlist + ',' LIKE '%,' + cast(F_ID AS varchar(10)) + ',%';

	COMMIT TRANSACTION;
	SELECT @topicid;
END
GO

-- Dv_transaction_newvote: a poll, then its topic and first post as Dv_transaction_newtopic makes them
-- (Article.SaveAsNewVote); returns the new topic id.
CREATE PROCEDURE Dv_transaction_newvote
	@titlecolor int,
	@istop int,
	@istopall int,
	@isclassical int,
	@LockTopic int,
	@boardid int,
	@title nvarchar(255),
	@content ntext,
	@author nvarchar(50),
	@authorid int,
	@userip nvarchar(50),
	@usingtag int,
	@isformat bit,
	@iconid int,
	@readrequireexp int,
	@voteitems ntext,
	@votedays int,
	@voterequireexp int,
	@money int,
	@attachidlist nvarchar(4000),
	@classid int,
	@posttable nvarchar(50),
	@attachtype nvarchar(255),
	@ucp int,
	@uarticle int,
	@uwealth int,
	@upower int,
	@votetype int,
	@lockvote int,
	@votenum nvarchar(4000),
	@TitleKey nvarchar(255),
	@isanonymous int
AS
BEGIN
	SET NOCOUNT ON;
	SET XACT_ABORT ON;
	DECLARE @voteid int, @topicid int, @announceid int;
	BEGIN TRANSACTION;

	INSERT INTO Dv_vote (vote, votenum, days, limitexp, ucp, upower, uarticle, uwealth, lockvote, votetype)
	VALUES (@voteitems, @votenum, @votedays, @voterequireexp, @ucp, @upower, @uarticle, @uwealth, @lockvote, @votetype);
	SET @voteid = SCOPE_IDENTITY();

	INSERT INTO Dv_topic (titlecolor, istop, istopall, isclassical, LockTopic, attachtype, boardid, title, content, PostUserName, PostUserID, PollID, limitexp, [money], Expression, classid, posttable, TitleKey, DateAndTime, lastposttime, class_label, ext_info)
	VALUES (@titlecolor, @istop, @istopall, @isclassical, @LockTopic, @attachtype, @boardid, @title, @content, CASE WHEN @isanonymous = 0 THEN @author ELSE N'匿名' END, @authorid, @voteid, @readrequireexp, @money, @iconid, @classid, @posttable, @TitleKey, getdate(), getdate(),
		1, '0,' + convert(varchar(19), getdate(), 120) + ',' + cast(@votedays AS varchar(10)));
	SET @topicid = SCOPE_IDENTITY();

	UPDATE Dv_board SET todaynum = CASE WHEN datediff(d, lasttopictime, getdate()) = 0 THEN todaynum + 1 ELSE 1 END,
		lasttopicid = @topicid, lasttopictitle = left(@title, 26), lasttopicuser = @author, lasttopictime = getdate(), topicnum = topicnum + 1
	WHERE boardid = @boardid;

	UPDATE Dv_user SET lastposttime = getdate(), UserTopic = UserTopic + 1 WHERE UserID = @authorid;

	INSERT INTO Dv_bbs1 (isanonymous, BoardID, RootID, Body, UserName, PostUserID, ip, usingtag, isformat, DateAndTime)
	VALUES (@isanonymous, @boardid, @topicid, @content, @author, @authorid, @userip, @usingtag, @isformat, getdate());
	SET @announceid = SCOPE_IDENTITY();

	UPDATE Dv_upfile SET F_BoardID = @boardid, topicid = @topicid, F_AnnounceID = @announceid
	WHERE ',' + @attachidlist + ',' LIKE '%,' + cast(F_ID AS varchar(10)) + ',%';

	COMMIT TRANSACTION;
	SELECT @topicid;
END
GO

-- Tables of the member's pages and the forum's lists (my, help, appuser_collection)
-- Dv_help: the help sections (H_ParentID 0) and their entries (help.aspx)
CREATE TABLE Dv_help (
	H_ID int IDENTITY(1,1) PRIMARY KEY,
	H_ParentID int NOT NULL DEFAULT 0,
	H_Type int NOT NULL DEFAULT 0,
	H_Title nvarchar(255) NOT NULL DEFAULT '',
	H_Content ntext NOT NULL DEFAULT ''
)
GO

-- Dv_collection: the forum sites that use the program (appuser_collection.aspx)
CREATE TABLE Dv_collection (
	id int IDENTITY(1,1) PRIMARY KEY,
	bbsurl nvarchar(255) NOT NULL DEFAULT '',
	bbsname nvarchar(100) NOT NULL DEFAULT '',
	version nvarchar(50) NOT NULL DEFAULT '',
	addtime datetime NOT NULL DEFAULT getdate(),
	signintime datetime NOT NULL DEFAULT getdate(),
	users int NOT NULL DEFAULT 0,
	topics int NOT NULL DEFAULT 0,
	replies int NOT NULL DEFAULT 0
)
GO

INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (1, 0, 0, N'注册与登录', '')
GO
INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (2, 0, 0, N'发帖与回复', '')
GO
INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (3, 1, 0, N'如何注册成为会员？', N'点击页面上方的“注册”，填写用户名、密码和电子邮件即可。')
GO
INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (4, 1, 0, N'忘记密码怎么办？', N'在“找回密码”页面填写注册时的用户名和电子邮件，按提示重设密码。')
GO
INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (5, 2, 0, N'如何发表新主题？', N'进入版面后点击“发表新主题”，填写标题和内容后提交。')
GO
INSERT INTO Dv_help (H_ID, H_ParentID, H_Type, H_Title, H_Content) VALUES (6, 2, 0, N'什么是悬赏主题？', N'悬赏主题是带金钱奖励的提问，作者可以把最满意的回复设为最佳答案。')
GO
INSERT INTO Dv_collection (bbsurl, bbsname, version, addtime, signintime, users, topics, replies) VALUES ('http://bbs.example.com/', N'示例论坛', '8.2.0', '2008-01-05', '2009-06-01', 120, 300, 900)
GO
INSERT INTO Dv_collection (bbsurl, bbsname, version, addtime, signintime, users, topics, replies) VALUES ('http://forum.example.org/', N'读书论坛', '8.1.0', '2007-03-10', '2007-04-01', 10, 20, 30)
GO
INSERT INTO Dv_collection (bbsurl, bbsname, version, addtime, signintime, users, topics, replies) VALUES ('http://club.example.net/', N'旅行俱乐部', '8.2.0', '2008-11-20', '2009-08-15', 2000, 5000, 30000)
GO
