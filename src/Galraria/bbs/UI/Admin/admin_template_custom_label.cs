/*
 * Administration page for custom template labels kept in the custom_tpl_label table. The
 * constructor reads the label id from the query string or form and the name, description and
 * content from the form. OnInit then takes do_action from the query string, or from the form if
 * empty, and lists labels, creates one, saves or loads one for editing, or deletes a batch.
 * Results are exposed through read-only properties, whose array properties return empty arrays
 * instead of null. Update and delete both exclude rows whose label_type is 1.
 */
using System;
using System.Data;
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
	/// admin_template_custom_label 的摘要说明。
	/// </summary>
	public class admin_template_custom_label : AdminMain
	{
		private int _LabelId = 0;
		private int _LabelType = 0;
		private string _LabelName;
		private string _LabelDescription;
		private string _LabelContent;
		private System.Data.DataRow[] _CustomLabelList;
		private System.Data.DataRow[] _TemplateList;

		/// <summary>
		/// 构造函数。
		/// </summary>
		public admin_template_custom_label() : base()
		{
			// The query-string id wins over the posted one; if neither is numeric the id stays 0,
			// which EditLabel rejects and OnInit treats as "nothing to load".
			if(Utils.Text.IsNumeric(Get("label_id")))
			{
				_LabelId = int.Parse(Get("label_id"));
			}
			else if(Utils.Text.IsNumeric(Post("label_id")))
			{
				_LabelId = int.Parse(Post("label_id"));
			}
			else
			{
				_LabelId = 0;
			}

			_LabelType = 0;
			// Values are trimmed, so a whitespace-only name or content counts as empty in
			// CreateLabel's checks.
			_LabelName = Post("label_name").Trim();
			_LabelDescription = Post("label_description").Trim();
			_LabelContent = Post("label_content").Trim();
		}

		/// <summary>
		/// 标签列表。
		/// </summary>
		private void LabelList()
		{
			// Newest labels first, by creation_date.
			System.Data.DataTable dataTable = conn.GetDataTable("SELECT * FROM " + Fetch.TablePrefix + "custom_tpl_label ORDER BY creation_date DESC");
			_CustomLabelList = dataTable.Select();
		}

		/// <summary>
		/// 创建新标签。
		/// </summary>
		private void CreateLabel()
		{
			if(_LabelName.Length == 0)
			{
				Throw("标签的名称不能为空", "新建标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			if(_LabelContent.Length == 0)
			{
				Throw("标签的内容不能为空", "新建标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			// Name uniqueness is checked by exact match before inserting.
			int count = int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "custom_tpl_label WHERE label_name='" + Utils.Text.SqlEncode(_LabelName) + "'").ToString());
			if(count > 0)
			{
				Throw("您要新建的标签已存在！", "新建标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			// creation_date is written as DateTime.Now in the "G" (general date and long time)
			// format of the current culture.
			conn.Execute("INSERT INTO " + Fetch.TablePrefix + "custom_tpl_label(label_name, description, content, creation_date) VALUES('" + Utils.Text.SqlEncode(_LabelName) + "', '" + Utils.Text.SqlEncode(_LabelDescription) + "', '" + Utils.Text.SqlEncode(_LabelContent) + "', '" + DateTime.Now.ToString("G") + "')");
			Throw("新建标签成功！", "新建标签", "返回标签管理首页,admin_template_custom_label.aspx", null, false);
		}

		/// <summary>
		/// 编辑标签。
		/// </summary>
		private void EditLabel()
		{
			if(_LabelId <= 0)
			{
				Throw("参数错误，LabelId的值不合法！", "编辑标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			// The properties used here return the trimmed posted values from the constructor; the
			// label_type<>1 condition leaves type-1 labels unchanged.
			conn.Execute("UPDATE " + Fetch.TablePrefix + "custom_tpl_label SET label_name='" + Utils.Text.SqlEncode(LabelName) +"', description='" + Utils.Text.SqlEncode(LabelDescription) + "', content='" + Utils.Text.SqlEncode(LabelContent) + "' WHERE label_id=" + _LabelId + " AND label_type<>1");
			Throw("编辑标签成功！", "编辑标签", "返回标签管理首页,admin_template_custom_label.aspx", null, false);
		}

		/// <summary>
		/// 初始化编辑标签信息。
		/// </summary>
		private void InitLabelInfo()
		{
			// On success the posted values are replaced by the stored ones; if no row matches, the
			// posted values and a type of 0 remain.
			System.Data.DataTable dataTable = conn.GetDataTable("SELECT * FROM " + Fetch.TablePrefix + "custom_tpl_label WHERE label_id=" + _LabelId);
			if(dataTable != null && dataTable.Rows.Count > 0)
			{
				_LabelType = int.Parse(dataTable.Rows[0]["label_type"].ToString());
				_LabelName = dataTable.Rows[0]["label_name"].ToString();
				_LabelDescription = dataTable.Rows[0]["description"].ToString();
				_LabelContent = dataTable.Rows[0]["content"].ToString();

				// Collects the template file rows that reference this label, for the TemplateList
				// property.
				dataTable = conn.GetDataTable("SELECT * FROM " + Fetch.TablePrefix + "custom_tpl_label_files WHERE label_id=" +  _LabelId);
				if(dataTable != null && dataTable.Rows.Count > 0)
				{
					_TemplateList = dataTable.Select();
				}
			}
		}

		/// <summary>
		/// 删除选定的标签。
		/// </summary>
		private void DeleteSelectedLabel()
		{
			// Several checked boxes arrive as one comma-joined value, which must pass IsNumberList
			// before it is placed in the IN(...) lists below.
			string strLabelIds = Post("label_id[]");
			if(!Utils.Text.IsNumberList(strLabelIds))
			{
				Throw("参数错误，label_id[]的值不合法！", "删除标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			// A reference to any one selected label blocks the whole batch; e.g. deleting ids 3
			// and 5 while 5 is referenced deletes neither.
			int count = int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "custom_tpl_label_files WHERE label_id IN(" + strLabelIds + ")").ToString());
			if(count > 0)
			{
				Throw("您要删除的标签已被模板文件引用，请先在模板文件中删除引用，然后再删除标签！", "删除标签", "返回标签管理首页,admin_template_custom_label.aspx", null, true);
			}

			// The reported count is the value Execute returns; type-1 labels are excluded by the
			// WHERE clause even when selected.
			count = int.Parse(conn.Execute("DELETE FROM " + Fetch.TablePrefix + "custom_tpl_label WHERE label_id IN(" + strLabelIds + ")" + " AND label_type<>1").ToString());
			Throw("共有" + count.ToString() + "个标签被删除！", "删除标签", "返回标签管理首页,admin_template_custom_label.aspx", null, false);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			string strAction = Fetch.Get("do_action");
			if(strAction.Length == 0)
			{
				strAction = Post("do_action");
			}
						
			// An empty action falls back to the label list.
			if(strAction.Length == 0 || "label_list" == strAction)
			{
				LabelList();
			}
			else if("new_label" == strAction && "1" == Post("submit_flag"))
			{
				CreateLabel();
			}
			else if("edit_label" == strAction)
			{
				// A submit_flag of "1" means the edit form was posted and is saved; otherwise a
				// positive id loads the label into the form.
				if("1" == Post("submit_flag"))
				{
					EditLabel();
				}
				else if(_LabelId > 0)
				{
					InitLabelInfo();
				}
			}
			else if("delete_selected_tpl" == strAction)
			{
				// The action name "delete_selected_tpl" triggers label deletion on this page.
				DeleteSelectedLabel();
			}

			Finish();
		}
		
		/// <summary>
		/// Lazily swaps null for an empty array, so callers can always iterate.
		/// </summary>
		protected System.Data.DataRow[] CustomLabelList
		{
			get
			{
				if(_CustomLabelList == null)
				{
					_CustomLabelList = new System.Data.DataRow[0];
				}
				return _CustomLabelList;
			}
		}

		protected System.Data.DataRow[] TemplateList
		{
			get
			{
				if(_TemplateList == null)
				{
					_TemplateList = new System.Data.DataRow[0];
				}
				return _TemplateList;
			}
		}

		protected int LabelId
		{
			get
			{
				return _LabelId;
			}
		}

		protected int LabelType
		{
			get
			{
				return _LabelType;
			}
		}

		protected string LabelName
		{
			get
			{
				return _LabelName;
			}
		}

		protected string LabelDescription
		{
			get
			{
				return _LabelDescription;
			}
		}

		protected string LabelContent
		{
			get
			{
				return _LabelContent;
			}
		}
	}
}
