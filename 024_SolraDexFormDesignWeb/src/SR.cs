/*
 * Holds the string constants shared by the actions: forward names for FindForward, context keys,
 * request parameter names and single punctuation characters.
 */
namespace SolraDex.FormDesign.Web
{
	/// <summary>
	/// f_Error and k_Error have the same value, so a message put under either key is read back as
	/// "error". Forwarding to f_Error also reaches the same mapping as the literal "error" used
	/// elsewhere.
	/// </summary>
	public class SR
	{
		public const string p_type = "type";
		public const string p_formName = "formName";

		/// <summary>
		/// Forward 成功
		/// </summary>
		public const string f_Success = "success";
		/// <summary>
		/// forward 错误
		/// </summary>
		public const string f_Error = "error";
		/// <summary>
		/// forward 刚进入
		/// </summary>
		public const string f_First = "first";
		/// <summary>
		/// keys 对象集合
		/// </summary>
		public const string k_Objects = "objects";
		/// <summary>
		/// key 对象
		/// </summary>
		public const string k_Object = "object";
		/// <summary>
		/// key 数据访问服务
		/// </summary>
		public const string k_Dao = "dao";
		public const string k_DataSource = "dataSource";
		/// <summary>
		/// key 错误信息
		/// </summary>
		public const string k_Error = "error";

		public const string k_Request = "request";

		public const string o_Vh = "vh";
		public const string o_Ctx = "ctx";
		public const string o_Parser = "parser";
		public const string o_Directory = "directory";



		public const string p_ActionUpdate = "actionUpdate";
		public const string p_ActionAdd = "actionAdd";
		public const string p_Action = "action";


		#region other

		/// <summary>
		/// BaseAction turns the comma and semicolon into char arrays for the template context.
		/// </summary>
		public const string s_Punctuation_Comma = ",";
		public const string s_Punctuation_Semicolon = ";";
		public const string s_Punctuation_Quotation = "\'";
		public const string s_Punctuation_Period = ".";
		#endregion other

	}
}
