/*
 * Builds a report DataSet from an XML document supplied as a stream or a file name through
 * Properties. Under the root element, a colname element gives the column names, a coltype element
 * gives integer type codes, and every other child element is one data row whose children hold the
 * cell texts in column order. getColValue turns each cell's text into a typed value using its
 * column's code.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;

namespace com.fenterel.report.dataset {
	
	///<summary> 从XML文件中连接到数据集的工厂
	///</summary>
	public class XMLDataSetFactory:DataSetFactory {
		/// <summary>
		/// Must be set before getDataSet, which reads the "stream" and "fileName" keys.
		/// </summary>
		virtual public Hashtable Properties {
			set {
				prop = value;
			}
			
		}
		private Hashtable prop;
		
		public virtual DataSet getDataSet(com.fenterel.report.usermodel.Env env) {
      // A caller-supplied stream takes priority over fileName and is left open afterwards.
      Stream inStr = (Stream) prop["stream"];
			if (inStr == null) {
        string xmlFile = (String) prop["fileName"];
				try {
					inStr = new FileStream(xmlFile, FileMode.Open, FileAccess.Read);
				}
				catch (Exception) {
          // A name that cannot be opened as given is retried under env.MainDir with a "/"
          // inserted; MainDir "C:/rep" and "a.xml" give "C:/rep/a.xml".
          string dir = env.MainDir;
          if (!xmlFile.StartsWith("/")) xmlFile = "/" + xmlFile;
          String path = dir + xmlFile;
					try {
						inStr = new FileStream(path, FileMode.Open, FileAccess.Read);
					}
					catch (Exception) {
					}
				}
			}
			XmlDataDocument doc = new XmlDataDocument();
			// With no resolver set, the document loads without fetching external resources it
			// refers to.
			doc.XmlResolver = null;
			try {
				doc.Load(inStr);
			}
			finally {
				// Only a stream opened here is closed.
				if (prop["stream"] == null && inStr != null) inStr.Close();
			}
			DataSet ds = new DataSet();
			//列类型
			int[] ct = null;
			for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++) {
				string nodeName = doc.DocumentElement.ChildNodes[i].Name;
				// Names are compared case-insensitively. colname must come before coltype and the
				// rows, because ct is created only here and both of those read it.
				if (nodeName.ToLower() == "colname") {
					XmlDataDocument itemDoc = new XmlDataDocument();
					itemDoc.LoadXml(doc.DocumentElement.ChildNodes[i].OuterXml);
					ct = new int[itemDoc.DocumentElement.ChildNodes.Count];
					for (int j = 0; j < itemDoc.DocumentElement.ChildNodes.Count; j++) {
						ds.addColumn(itemDoc.DocumentElement.ChildNodes[j].ChildNodes[0].Value);
					}
				}
				else if (nodeName.ToLower() == "coltype") {
					XmlDataDocument itemDoc = new XmlDataDocument();
					itemDoc.LoadXml(doc.DocumentElement.ChildNodes[i].OuterXml);
					for (int j = 0; j < itemDoc.DocumentElement.ChildNodes.Count; j++) {
						// The jth code belongs to the jth column; a non-numeric code makes
						// int.Parse throw.
						ct[j] = int.Parse(itemDoc.DocumentElement.ChildNodes[j].ChildNodes[0].Value);
					}
				}
				else {
					Row r = ds.addRow();
					XmlDataDocument itemDoc = new XmlDataDocument();
					itemDoc.LoadXml(doc.DocumentElement.ChildNodes[i].OuterXml);
					for (int j = 0; j < itemDoc.DocumentElement.ChildNodes.Count; j++) {
						// An empty cell element gives null. The value goes to column j + 1, so
						// data columns are numbered from 1.
						Object val = getColValue(itemDoc.DocumentElement.ChildNodes[j].HasChildNodes ? itemDoc.DocumentElement.ChildNodes[j].ChildNodes[0].Value : null, ct[j]);
						r.setData(j + 1, val);
					}
				}
			}
			return ds;
		}
		
		/// <summary>
		/// Null or blank text gives null. Codes 2 and 16 give short, 3 gives int, 20 long, 4 float,
		/// 5, 14 and 131 double, and 7, 134 and 135 DateTime; any other code keeps the string.
		/// Parsing uses the current culture and throws on malformed text.
		/// </summary>
		public static Object getColValue(String value_Renamed, int type) {
			if (value_Renamed == null || value_Renamed.Trim().Length == 0) return null;
			switch (type) {

        case 2:
        case 16:
          return short.Parse(value_Renamed);
          
        case 3:
          return int.Parse(value_Renamed);
          
        case 7:
          return DateTime.Parse(value_Renamed);          

        case 20:
          return long.Parse(value_Renamed);
          
        case 5:
        case 14:
        case 131:
          return double.Parse(value_Renamed);
        
        case 4:
          return float.Parse(value_Renamed);
          
        case 134:
          return DateTime.Parse(value_Renamed);
        
        case 135:
          return DateTime.Parse(value_Renamed);
          
        default:
          return value_Renamed;
			}
		}
	}
}
