/*
 * Parses and writes a plain-text data-source configuration made of "key=value;" entries.
 * "DATASOURCE=name;" opens a block whose "name.sql=…;", "name.position=…;" and similar entries
 * fill a DataSourceItem. "STYLE=name;" opens a block whose "name.fieldStyle=…;" fills a
 * FieldStyleItem. "ConfigType=…;" and "SheetCount=…;" set global values. Loading replaces the item
 * lists, Save writes back only each source's name and SQL, and every value is extracted by
 * GetRegularSingleValue.
 */
using System;
using System.Text;
using SolraDex.BAP.Util;
using System.Collections;

namespace SolraDex.Report.Web.Controller.WordReport
{
    public class BindData
    {
        private string filename;
        private const string begin = "DATASOURCE=";
        private const string end=";";
        private const string asql = ".sql=";
        private const string specialSplitString = "##&&##";
        private const string styleBegin = "STYLE=";
        private const string styleEnd = ";";
        private const string styleSql = ".fieldStyle=";
        private ArrayList items = new ArrayList();
        private Hashtable itemMap = new Hashtable();
        /// <summary>
        /// Maps each data-source name to its SQL; this is the only state Save writes.
        /// </summary>
        private Hashtable dataSource = new Hashtable();
        private ArrayList _dataSourceItems = new ArrayList();
        /// <summary>
        /// Maps each style name to its item's FieldStyle; filled by LoadFromString but not exposed
        /// by any property.
        /// </summary>
        private Hashtable fieldStyle = new Hashtable();
        private ArrayList _fieldStyleItems = new ArrayList();

        /// <summary>
        /// These defaults hold when the loaded text has no ConfigType or SheetCount entry. They are
        /// never reset, so a later load without those entries keeps the previous values.
        /// </summary>
        private string _configType = "0";//默认是0配置，为了以前的模板好用
        private string _SheetCount = "1";//默认是1张sheet
        public BindData()
        {
        }
        public Hashtable DataSource
        {
            get
            {
                return dataSource;
            }
        }
        /// <summary>
        /// Returns the live list, which every load clears and refills.
        /// </summary>
        public ArrayList DataSourceItems
        {
            get
            {
                return _dataSourceItems;
            }
        }

        public string SheetCount
        {
            get
            {
                return _SheetCount;
            }
        }
        public string Filename
        {
            set
            {
                filename = value;
            }
            get
            {
                return filename;
            }
        }
        public string ConfigType
        {
            get
            {
                return _configType;
            }
        }
        public ArrayList FieldStyleItems
        {
            get
            {
                return _fieldStyleItems;
            }
        }
        public void Save(string filename)
        {
            FileUtil.WriteFile( filename,GetDataSourceString(),true);          
        }
        /// <summary>
        /// Writes to the path held in Filename.
        /// </summary>
        public void Save()
        {
            FileUtil.WriteFile(filename, GetDataSourceString(), true);      
        }

        /// <summary>
        /// Example: a source "emp" with SQL "select * from t" yields
        /// "DATASOURCE=emp;\r\nemp.sql=select * from t;\r\n". Entries follow Hashtable order.
        /// Position, direction, styles and the other properties are not written, so a load followed
        /// by a save keeps only names and SQL.
        /// </summary>
        public string GetDataSourceString()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            foreach (string key in dataSource.Keys)
            {
                sb.Append(string.Format("{0}{1}{2}\r\n",begin,key,end));
                sb.Append(string.Format("{1}{2}{0}{3}\r\n", dataSource[key], key,asql, end));
            }
            return sb.ToString();
        }
        public void Load(string filename)
        {
            string value = FileUtil.GetFile(filename);
            LoadFromString(value);
        }
        public void Load()
        {
            this.Load(this.filename);
        }
        public void LoadFromString(string DataSourceString)
        {
            string _configValue = "";//配置类型
            string _SheetCountValue = "";//配置模板sheet个数
            string pattern = "";//正则判断
            string str = DataSourceString;
            string tStr = "";
            string tstyleStr = "";
            // Both lists and the name-to-SQL map are cleared, so each call replaces what an
            // earlier load produced.
            dataSource.Clear();
            this._dataSourceItems.Clear();
            _fieldStyleItems.Clear();
            //获得配置类型
            pattern = "ConfigType=(?<result>(.|\n)*?);";
            _configValue = GetRegularSingleValue(str, pattern);
            //获得SheetCount

            pattern = "SheetCount=(?<result>(.|\n)*?);";
            _SheetCountValue = GetRegularSingleValue(str, pattern);
            if (_configValue != "")
            {
                _configType = _configValue;
            }
            if (_SheetCountValue != "")
            {
                _SheetCount = _SheetCountValue;
            }
            //增加分隔符的标记.
            tStr = str.Replace(begin, "##&&##" + "DATASOURCE=");
            string[] array = tStr.Split(new string[1] { specialSplitString }, StringSplitOptions.None);
            for (int index = 0; index < array.Length; index++)
            {
                DataSourceItem item = new DataSourceItem();

                pattern = "DATASOURCE=(?<result>(.|\n)*?);";
                item.Name = GetRegularSingleValue(array[index], pattern);
                if (item.Name == "")
                    continue;
                // The item name goes into the pattern unescaped, so regex characters in a name
                // change the match, and the dot in ".sql" matches any character. A property is
                // found only if it sits after its own DATASOURCE= line and before the next one.
                pattern = item.Name + ".sql=(?<result>(.|\n)*?);";
                item.SQL = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".position=(?<result>(.|\n)*?);";
                item.Position = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".direction=(?<result>(.|\n)*?);";
                item.Direction = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".hidden=(?<result>(.|\n)*?);";
                item.Hidden = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".vdepend=(?<result>(.|\n)*?);";
                item.VDepend = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".hdepend=(?<result>(.|\n)*?);";
                item.HDepend = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".megre=(?<result>(.|\n)*?);";
                item.Merge = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".displaycolumn=(?<result>(.|\n)*?);";
                item.DisplayColumn = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".istable=(?<result>(.|\n)*?);";
                item.IsTable = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".colwidth=(?<result>(.|\n)*?);";
                item.ColWidth = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".fontsize=(?<result>(.|\n)*?);";
                item.FontSize = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".linewidth=(?<result>(.|\n)*?);";
                item.LineWidth = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".ishavehead=(?<result>(.|\n)*?);";
                item.IsHaveHead = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".constring=(?<result>(.|\n)*?);";
                item.ConString = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".sheetorder=(?<result>(.|\n)*?);";
                item.SheetOrder = GetRegularSingleValue(array[index], pattern);
                // A name declared twice makes Hashtable.Add throw.
                dataSource.Add(item.Name, item.SQL);
                this.DataSourceItems.Add(item);
            }


            //增加分隔符的标记.
            tstyleStr = str.Replace(styleBegin, "##&&##" + "STYLE=");
            string[] styleArray = tstyleStr.Split(new string[1] { specialSplitString }, StringSplitOptions.None);
            for (int index = 0; index < styleArray.Length; index++)
            {
                FieldStyleItem item = new FieldStyleItem();

                pattern = "STYLE=(?<result>(.|\n)*?);";
                item.Name = GetRegularSingleValue(styleArray[index], pattern);
                if (item.Name == "")
                    continue;
                pattern = item.Name + ".fieldStyle=(?<result>(.|\n)*?);";

                // The raw fieldStyle value is handed to FieldStyleItem.ReadStringToDic to parse; a
                // repeated style name makes the Add below throw.
                item.ReadStringToDic(GetRegularSingleValue(styleArray[index], pattern));
                fieldStyle.Add(item.Name, item.FieldStyle);
                this.FieldStyleItems.Add(item);
            }
        }
        /// <summary>
        /// Reduced variant in which the int only selects the overload. It sets ConfigType only when
        /// the value is "1", ignores SheetCount, sheetorder and styles, and leaves the style list
        /// untouched.
        /// </summary>
        public string[] LoadFromString(string DataSourceString, int a)
        {
            string _configValue = "";//配置类型
            string pattern = "";//正则判断

            dataSource.Clear();
            this._dataSourceItems.Clear();
            //获得配置类型
            pattern = "ConfigType=(?<result>(.|\n)*?);";
            _configValue = GetRegularSingleValue(DataSourceString, pattern);
            if (_configValue == "1")
            {
                _configType = "1";
            }



            DataSourceString = DataSourceString.Replace(begin, "##&&##" + "DATASOURCE=");
            string[] array = DataSourceString.Split(new string[1] { "##&&##" }, StringSplitOptions.None);
            for (int index = 0; index < array.Length; index++)
            {
                DataSourceItem item = new DataSourceItem();

                pattern = "DATASOURCE=(?<result>(.|\n)*?);";
                item.Name = GetRegularSingleValue(array[index], pattern);
                if (item.Name == "")
                    continue;
                pattern = item.Name + ".sql=(?<result>(.|\n)*?);";
                item.SQL = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".position=(?<result>(.|\n)*?);";
                item.Position = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".direction=(?<result>(.|\n)*?);";
                item.Direction = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".hidden=(?<result>(.|\n)*?);";
                item.Hidden = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".vdepend=(?<result>(.|\n)*?);";
                item.VDepend = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".hdepend=(?<result>(.|\n)*?);";
                item.HDepend = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".megre=(?<result>(.|\n)*?);";
                item.Merge = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".displaycolumn=(?<result>(.|\n)*?);";
                item.DisplayColumn = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".istable=(?<result>(.|\n)*?);";
                item.IsTable = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".colwidth=(?<result>(.|\n)*?);";
                item.ColWidth = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".fontsize=(?<result>(.|\n)*?);";
                item.FontSize = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".linewidth=(?<result>(.|\n)*?);";
                item.LineWidth = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".ishavehead=(?<result>(.|\n)*?);";
                item.IsHaveHead = GetRegularSingleValue(array[index], pattern);

                pattern = item.Name + ".constring=(?<result>(.|\n)*?);";
                item.ConString = GetRegularSingleValue(array[index], pattern);
                dataSource.Add(item.Name, item.SQL);
                this.DataSourceItems.Add(item);
                // The returned array is the split chunks with each named chunk replaced by its
                // name; unnamed chunks stay as raw text. For example, "x DATASOURCE=a;a.sql=q;"
                // returns ["x ", "a"].
                array[index] = item.Name;
            }

            return array;
        }
        /// <summary>
        /// Uses only the first match in the input. A pattern that fails to compile, or a failed
        /// match (Match.Result throws on one), is caught and yields "".
        /// </summary>
        private string GetRegularSingleValue(string objinput, string rule)
        {
            string strValue = "";
            try
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(rule);
                System.Text.RegularExpressions.Match match = regex.Match(objinput);
                strValue = match.Result("${result}");

            }
            catch (Exception)
            {

            }
            return strValue;
        }
    }
}
