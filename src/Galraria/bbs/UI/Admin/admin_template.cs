/*
 * Template and skin administration page whose work all happens in OnInit, dispatched on
 * "do_action" and on whether "tpl_name" is present. Without a template name only batch template
 * deletion is handled. With one, it can save a template file, save a skin file, delete skins, or
 * rebuild a template's generated .aspx files from its .html sources. Each handler ends by passing
 * a message, a title and return links (label,url pairs joined by "|") to Throw, and Finish is
 * called after dispatch.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Admin
{
	using Kernel;
	using Utils;

	/// <summary>
	/// admin_template 的摘要说明。
	/// </summary>
	public class admin_template : AdminMain
	{
		/// <summary>
		/// admin_template 页很简单，就不分块处理了。
		/// </summary>
		public admin_template() : base()
		{
		}

		/// <summary>
		/// 删除用户指定的模板。
		/// </summary>
		private void DeleteSelectedTemplate()
		{
			// The do_action value is checked again here even though OnInit only calls this for
			// that action.
			if(Fetch.Get("do_action") == "delete_selected_tpl")
			{
				if(string.Empty == Post("tpl_list"))
				{
					Throw("请选择要删除的模板！", "操作失败。", "返回模板管理首页,admin_template.aspx?do_action=list_tpl", null, false);
				}
			
				// tpl_list is a comma-separated list of template names.
				string[] tpls = Post("tpl_list").Split(',');
				if(TemplateInfo.BatchRemoveTemplateInfo(tpls))
				{
					Throw("成功删除所选的模板！", "操作成功", "返回模板管理首页,admin_template.aspx?do_action=list_tpl", null, false);
				}
				else
				{
					// On failure, a selection at least as large as the total template count gets
					// the "cannot delete all" message; e.g. 3 selected out of 3 installed.
					if(tpls.Length >= TemplateInfo.GetTemplateInfoCount())
					{
						Throw("无法删除所有的模板！", "操作失败。", "返回模板管理首页,admin_template.aspx?do_action=list_tpl", null, false);
					}
					else
					{
						Throw("无法删除所选的模板，原因未知！", "操作失败。", "返回模板管理首页,admin_template.aspx?do_action=list_tpl&tpl_name=" + Fetch.Get("tpl_name"), null, false);
					}
				}
			}
		}

		/// <summary>
		/// 编辑某个模板文件的内容。
		/// </summary>
		private void EditTemplateFileContent()
		{
			TemplateInfo tplInfo = TemplateInfo.CreateInstance(Fetch.Get("tpl_name"));
			// The && short-circuits, so SaveTemplateFile is only called when the template instance
			// exists.
			if(null != tplInfo && tplInfo.SaveTemplateFile(conn, Fetch.Get("tpl_file_name"), Fetch.Post("tpl_content"), Request.ContentEncoding))
			{
				// Builds the generated file path from the edited file name, e.g. tpl_file_name
				// "index.html" maps to "<template dir>/aspx/index.aspx", and deletes it if
				// present.
				string strCsFileName = Server.MapPath(".." + TemplateInfo.TemplateSourceDirectory + tplInfo.Name + "/aspx/" + Path.GetFileNameWithoutExtension(Fetch.Get("tpl_file_name")) + ".aspx");
				if(File.Exists(strCsFileName))
				{
					File.Delete(strCsFileName);
				}

				Throw("模板文件修改成功。", null, "返回模板管理首页,admin_template.aspx", null, false);
			}
			// Reached when the template is not found or the save returns false.
			Throw("模板文件修改失败。", null, "返回模板管理首页,admin_template.aspx", null, false);
		}

		/// <summary>
		/// 编辑某个皮肤文件的内容。
		/// </summary>
		private void EditSkinFileContent()
		{
			TemplateInfo tplInfo = TemplateInfo.CreateInstance(Fetch.Get("tpl_name"));
			if(null != tplInfo)
			{
				// If either the template or the skin lookup returns null, the method ends without
				// any Throw call.
				TemplateSkinInfo skinInfo = tplInfo.GetTemplateSkinInfo(Fetch.Get("skin_name"));
				if(null != skinInfo)
				{
					skinInfo.SaveSkinFileContent(Fetch.Post("tpl_content"), Request.ContentEncoding);
					Throw("皮肤文件修改成功。", null, "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name") + "&skin_name=" + Fetch.Get("skin_name"), null, false);
				}
			}
		}

		/// <summary>
		/// 删除用户指定的皮肤。
		/// </summary>
		private void DeletedSelectedSkin()
		{
			if(string.Empty == Post("skin_list"))
			{
				Throw("请选择要删除的皮肤！", "操作失败。", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name"), null, false);
			}

			TemplateInfo info = TemplateInfo.CreateInstance(Fetch.Get("tpl_name"));
			if(null == info)
			{
				Throw("丢失模板参数！", "操作失败。", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name"), null, false);
			}

			string[] skins = Post("skin_list").Split(',');
			if(info.BatchRemoveSkinInfo(skins))
			{
				Throw("成功删除所选的皮肤！", "操作成功", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name"), null, false);
			}
			else
			{
				// Uses the same count rule as template deletion: selecting every skin yields the
				// "cannot delete all" message.
				if(skins.Length >= info.GetSkinInfoCount())
				{
					Throw("无法删除所有的皮肤！", "操作失败。", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name"), null, false);
				}
				else
				{
					Throw("无法删除所选的皮肤，原因未知！", "操作失败。", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name"), null, false);
				}
			}
		}

		/// <summary>
		/// 重新生成指定模板。
		/// </summary>
		private void RebuildAllTpl()
		{
			string tplName = Fetch.Get("tpl_name");
			// An empty tpl_name is reported as a missing template file.
			if(tplName.Length == 0)
				Throw("模板安装失败，原因是 —— 找不到模板文件！", "重新生成模板缓存", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name") + "|返回模板编辑列表,admin_template.aspx?do_action=list_tpl&tpl_name=" + Fetch.Get("tpl_name"), null, true);          

			TemplateInfo ti = TemplateInfo.CreateInstance(tplName);
		
			// Only column 0 of the returned two-dimensional array, the file name, is used; the row
			// count comes from GetLength(0).
			String[,] tplFiles = ti.GetFiles();
			int tpl_files_count = tplFiles.GetLength(0);
            
			string htmlTplDir = Fetch.MapPath(TemplateInfo.TemplateSourceDirectory + ti.Name + "/html/");
			string aspxTplDir = Fetch.MapPath(TemplateInfo.TemplateSourceDirectory + ti.Name + "/aspx/");

			for(int i = 0; i < tpl_files_count; ++ i)
			{
				// Skips null or empty entries and names beginning with '_'.
				if(tplFiles[i,0] != null && tplFiles[i,0] != string.Empty && '_' != tplFiles[i,0][0])
				{
					// A brace-wrapped source "{name.html}" is tried first, then plain "name.html";
					// e.g. "index.htm" is looked up as "{index.html}" and then "index.html".
					string htmlTplPath = htmlTplDir + "{" + Path.GetFileNameWithoutExtension(tplFiles[i,0]) + ".html}";
					if(!File.Exists(htmlTplPath))
						htmlTplPath = htmlTplDir + Path.GetFileNameWithoutExtension(tplFiles[i,0]) + ".html";
					if(!File.Exists(htmlTplPath))
						Throw("模板安装失败 —— 模板文件“" + tplFiles[i,0] + "”不存在或没有权限访问！", "重新生成模板缓存", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name") + "|返回模板编辑列表,admin_template.aspx?do_action=list_tpl&tpl_name=" + Fetch.Get("tpl_name"), null, true);

					// Each source is converted with the request's content encoding into an .aspx
					// of the same base name under the template's aspx directory.
					string aspxTplPath = aspxTplDir + Path.GetFileNameWithoutExtension(tplFiles[i,0]) + ".aspx";

					

					//从默认档编译模板到缓存目录。
					SimpleAspNetTemplateConvert.ToCSharp(htmlTplPath, aspxTplPath, Request.ContentEncoding);			
				}
			}

			Throw("所有操作已成功完成！", "重新生成模板缓存", "返回皮肤管理首页,admin_template.aspx?do_action=list_skin&tpl_name=" + Fetch.Get("tpl_name") + "|返回模板编辑列表,admin_template.aspx?do_action=list_tpl&tpl_name=" + Fetch.Get("tpl_name"), null, true);
		}

		protected override void OnInit(EventArgs e)
		{
			// base.OnInit runs first so the base page is initialised before any action handler
			// uses conn or request values.
			base.OnInit(e);
			
			//获取动作。
			string action = Fetch.Get("do_action");

			//第一大类操作1：系统模板设置
			if(string.Empty == Fetch.Get("tpl_name"))		
			{
				// The edit actions in the else branch also require a non-empty posted tpl_content,
				// so a request without content falls through to Finish.
				if("delete_selected_tpl" == action)
					DeleteSelectedTemplate();
			}
			else
			{	
				//第二大类：编辑模板
				if("edit_tpl" == action && string.Empty != Fetch.Post("tpl_content"))
					EditTemplateFileContent();
				else if("edit_skin" == action && string.Empty != Fetch.Post("tpl_content"))
					EditSkinFileContent();
				else if("delete_selected_skin" == action)
					DeletedSelectedSkin();
				else if("rebuild_all_tpl" == action)
					RebuildAllTpl();
			}

			Finish();
		}

	}
}
