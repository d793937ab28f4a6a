/*
 * Plain holder for a file's name, path, description and an editable flag, exposed through get/set
 * properties with no checks. The strings start null and isEditable starts false until set.
 */
namespace SolraDex.SystemManage.Data.MyFileInfo
{
	/// <summary>
	/// Summary description for MyFileInfo.
	/// </summary>
	public class MyFileInfo
	{
		#region 属性
		private string m_filename;
		private string m_filepath;
		private bool m_isEditable;
		private string m_filedesc;

		public string filename
		{
			get
			{
				return m_filename;
			}
			set
			{
				m_filename = value;
			}
		}
		public string filepath
		{
			get
			{
				return m_filepath;
			}
			set
			{
				m_filepath = value;
			}
		}
		public bool isEditable
		{
			get
			{
				return m_isEditable;
			}
			set
			{
				m_isEditable = value;
			}
		}
		public string filedesc
		{
			get
			{
				return m_filedesc;
			}
			set
			{
				m_filedesc = value;
			}
		}
		#endregion
	}
}
