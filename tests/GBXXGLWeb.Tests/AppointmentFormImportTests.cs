using System;
using System.Net;
using Xunit;

// Cadre web module (061): the appointment-form import (任免表): a person is added to the node once. Rows a
// test adds get fresh keys and are removed again.
namespace GBXXGLWeb.Tests
{
    public class AppointmentFormImportTests
    {
        static string Enc(string s) { return Uri.EscapeDataString(s); }

        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

        [Fact]
        public void Import_AnAppointmentFormPersonIsAddedToTheNodeOnce()
        {
            CookieContainer jar = Site.LogOn();
            Site.Send("/gbxxgl/GgxxglGuideAction.do", null, jar);   // enters the cadre system, whose log folder the import writes to
            string name = Name("导入");
            string form = "Index=1&rycount=1&A0101=" + Enc(name) + "&fileInfo=" + Enc("^" + name + "^,^女^,^1981.02^~^x^")
                + "&AlertMessage=&NotImport=&logFileName=&ryrzzt=1&rygbsf=2&rygbcs=";
            try
            {
                Assert.Contains(name, Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar));
                string a00 = Db.Exec("select A00 from A01 where A0101 = @p0 and A0107 = '1981.02' and A0104 = '2'", name).ToString();
                Assert.Equal(Db.Root, Db.Exec("select NodeID from A01_Node_R where A00 = @p0", a00).ToString());
                Assert.Equal("2", Db.Exec("select Dmcod from A01_JB03_R where A00 = @p0", a00));
                Site.Send("/gbxxgl/ImportRMPersonAction.do", form, jar);   // the same person again is not added
                Assert.Equal(1, Convert.ToInt32(Db.Exec("select count(*) from A01 where A0101 = @p0", name)));
            }
            finally
            {
                object a00 = Db.Exec("select A00 from A01 where A0101 = @p0", name);
                if (a00 != null) foreach (string t in new[] { "A01", "A01_Node_R", "A01_JB03_R", "A01_Function", "BAP_OP_LOG" }) Db.Exec("delete from " + t + " where " + (t == "BAP_OP_LOG" ? "OP_PK_VALUE" : "A00") + " = @p0", a00.ToString());
            }
        }
    }
}
