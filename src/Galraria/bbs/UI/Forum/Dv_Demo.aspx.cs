/*
 * Loads the news-code settings XML into XmlDoc, then collects the root's NewsCode child elements
 * and their count before calling Finish. If the file is missing or fails to load, LoadData puts an
 * empty NewscodeInfo root in its place. Because LoadData always leaves a document element,
 * Page_Load can call SelectNodes without a null check; the fallback simply yields zero nodes.
 */
using System;
using System.IO;
using System.Xml;
using Galraria.bbs.UI;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.Data;
namespace Galraria.bbs.UI.Forum
{
	public class Dv_Demo : Galraria.bbs.Kernel.Main
	{
		protected XmlDocument XmlDoc;
		protected XmlNodeList NewsCode;
		protected string strSettingFile="files/Dv_ForumNews/Dv_NewsSetting.xml";
		protected string ScriptCode;
		protected int Childs;

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, EventArgs e)
		{   
			LoadData();
			NewsCode=this.XmlDoc.DocumentElement.SelectNodes("NewsCode");
			Childs=NewsCode.Count;
			Finish();
  		}
		private void LoadData()
		{
			this.XmlDoc=new XmlDocument();
			// With no resolver, external entities or DTDs referenced by the file are not fetched
			// while loading.
			this.XmlDoc.XmlResolver=null;
			if (File.Exists(Fetch.MapPath(strSettingFile)))
			{
				try
				{
					this.XmlDoc.Load(Fetch.MapPath(strSettingFile));
				}
				catch
				{
					this.XmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\"?><NewscodeInfo/>");
					return;
				}
			}
			else
			{
				this.XmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\"?><NewscodeInfo/>");
			}
		}
	}
}
