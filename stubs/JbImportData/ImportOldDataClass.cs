// Stand-in for JbImportData.ImportOldDataClass, the COM component 020's AcceptDataAction calls for a
// data package in the old (pre-XML) format: G_ImportData(catalog, node, system, cid, OLE DB DSN,
// package path, unit), all by reference. That format is described nowhere in the repo, so the
// stand-in reads no package: it refuses with an error that names the missing importer, which the
// caller shows as its message. Packages in the current format ("New") are imported by the caller.
using System;

namespace JbImportData
{
    public class ImportOldDataClass
    {
        public bool G_ImportData(ref string catalog, ref string nodeId, ref string systemId, ref string cid,
            ref string dsn, ref string path, ref string uid)
        {
            throw new NotSupportedException("旧格式数据包的导入组件(JbImportData)不可用，请用新格式(XML)数据包接收: " + System.IO.Path.GetFileName(path));
        }
    }
}
