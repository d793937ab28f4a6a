using System;
using System.Data;
using System.Linq;
using System.Net;
using Xunit;

// Adding a 归口 (AddBJ108Action) from the 归口 list: the new one takes the code after the highest numeric code
// (codes that start with a letter don't count) and the next order; a second of the same name is refused;
// the first one of an empty list takes code 01 and order 1.
namespace User.Tests
{
    public class GuikouAddTests
    {
        [Fact]
        public void NewGuikouTakesTheNextNumericCodeAndASecondOfTheNameIsRefused()
        {
            CookieContainer jar = Site.LogOn();
            Assert.Contains("href=\"/user/AddBJ108Action.do\"", Site.Send("/user/GuikouSetAction.do", null, jar));
            Assert.Contains("action=\"/user/AddBJ108Action.do\"", Site.Send("/user/AddBJ108Action.do", null, jar));
            string name = "归口" + Guid.NewGuid().ToString("N").Substring(0, 6), letter = "归口" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("insert into BJ108 (Dmcod, DmGrp, DmCpt) values ('z9', 'BJ108', @p0)", letter);
            try
            {
                int next = Db.Query("select Dmcod from BJ108").Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0]).Trim())
                    .Where(c => c != "" && char.IsDigit(c[0])).Max(c => int.Parse(c)) + 1;
                string form = "actionAdd=1&bap_sys_id=&DmAbr1=gk&DmHnd=&DmCpt=" + Uri.EscapeDataString(name);
                Assert.Equal("redirect:/user/GuikouSetAction.do", Site.Send("/user/AddBJ108Action.do", form, jar));
                Assert.Equal(next.ToString("00"), Db.Scalar("select Dmcod from BJ108 where DmCpt = @p0", name));
                Assert.Contains(name, Site.Send("/user/GuikouSetAction.do", null, jar));
                Assert.Contains("已存在名称为" + name + "的归口", Site.Send("/user/AddBJ108Action.do", form, jar));
            }
            finally { Db.Exec("delete from BJ108 where DmCpt in (@p0, @p1)", name, letter); }
        }

        [Fact]
        public void FirstGuikouOfAnEmptyListTakesCode01AndOrder1()
        {
            CookieContainer jar = Site.LogOn();
            string name = "归口" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Db.Exec("select * into BJ108_kept from BJ108");
            Db.Exec("delete from BJ108");
            try
            {
                Assert.Contains("action=\"/user/AddBJ108Action.do\"", Site.Send("/user/AddBJ108Action.do", null, jar));
                Assert.Equal("redirect:/user/GuikouSetAction.do", Site.Send("/user/AddBJ108Action.do", "actionAdd=1&bap_sys_id=&DmAbr1=gk&DmHnd=&DmCpt=" + Uri.EscapeDataString(name), jar));
                Assert.Equal("01", Db.Scalar("select Dmcod from BJ108 where DmCpt = @p0", name));
                Assert.Equal(1, Convert.ToInt32(Db.Scalar("select InpFrq from BJ108 where DmCpt = @p0", name)));
            }
            finally
            {
                Db.Exec("delete from BJ108");
                Db.Exec("insert into BJ108 select * from BJ108_kept");
                Db.Exec("drop table BJ108_kept");
            }
        }
    }
}
