/*
 * Data holder for one uploaded file record: its bytes, name, path and type, plus the person,
 * department, record and tblcod/fldcod codes it is filed under. BAP_ZALDETOR_FILE_UPLOADDAO fills
 * and stores it.
 */
using System;
using NHibernate;
namespace SolraDex.GBXXGL.Data
{
	///<summary>
	///BAP_ZALDETOR_FILE_UPLOAD 实体类
	///对象关系映射类,自动生成请勿修改
	///</summary>
	public class BAP_ZALDETOR_FILE_UPLOAD
	{
		public BAP_ZALDETOR_FILE_UPLOAD()
		{
		}
		
		/// <summary>
		/// Each new instance gets a fresh Guid, so an object built for saving already carries a
		/// FileId.
		/// </summary>
		private Guid fileId=Guid.NewGuid();
		public Guid FileId{ 
			set{ fileId=value;}
			get{ return fileId;}
		}
		
		private Guid personid;
		public Guid Personid{ 
			set{ personid=value;}
			get{ return personid;}
		}
		
		private Guid deptid;
		public Guid Deptid{ 
			set{ deptid=value;}
			get{ return deptid;}
		}
		
		/// <summary>
		/// String fields start as "" rather than null.
		/// </summary>
		private string filename="";
		public string Filename{ 
			set{ filename=value;}
			get{ return filename;}
		}
		
		private string filepath="";
		public string Filepath{ 
			set{ filepath=value;}
			get{ return filepath;}
		}
		
		private string filetype="";
		public string Filetype{ 
			set{ filetype=value;}
			get{ return filetype;}
		}
		
		private string tblcod="";
		public string Tblcod{ 
			set{ tblcod=value;}
			get{ return tblcod;}
		}
		
		/// <summary>
		/// Starts as null; the DAO's SQL loaders set an empty array when no content is stored.
		/// </summary>
		private byte[] fileContent;
		public byte[] FileContent{ 
			set{ fileContent=value;}
			get{ return fileContent;}
		}
		
		private string fldcod="";
		public string Fldcod{ 
			set{ fldcod=value;}
			get{ return fldcod;}
		}
		
		private Guid recordId;
		public Guid RecordId{ 
			set{ recordId=value;}
			get{ return recordId;}
		}

	}
}
