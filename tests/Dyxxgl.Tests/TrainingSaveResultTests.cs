using System;
using Xunit;

// The training and service pages of a member (发展对象培训, 服务群众 …) say what the save did: saved when given
// records and nothing failed, the failure's message when a record is malformed, nothing saved when left empty.
namespace Dyxxgl.Tests
{
    public class TrainingSaveResultTests
    {
        const string M = "/dyxxgl/Manage/";

        [Fact]
        public void DevelopmentTrainingPageSaysWhetherItSaved()
        {
            string branch = Db.Organ("结果支部", "631", "975"), a = Db.Person("结果甲", branch), b = Db.Person("结果乙", branch);
            try
            {
                Assert.Contains("Train/fzdxTrain.do?selectedid=" + a, Site.Get(M + "PartyPerson/EditPersonInfo.do?personid=" + a + "&pclass=P1"));
                Assert.Contains("未保存", Site.Post(M + "Train/fzdxTrainAdd.do", "urlparms", ""));
                Assert.Contains("保存失败：", Site.Post(M + "Train/fzdxTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101"));
                Assert.Null(Db.Scalar("select A00 from BJJA11 where A00 = @p0", a));
                Assert.Contains("已保存。", Site.Post(M + "Train/fzdxTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101=党校:a00=" + b + ",bjja1101=网络"));
                Assert.Equal("网络", Db.Scalar("select BJJA1101 from BJJA11 where A00 = @p0", b));
            }
            finally { Db.Exec("delete from BJJA11 where A00 in (@p0, @p1)", a, b); Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }

        [Fact]
        public void DevelopmentTrainingIsSavedAsTyped()
        {
            string branch = Db.Organ("原样支部", "631", "981"), a = Db.Person("原样甲", branch), b = Db.Person("原样乙", branch);
            try
            {
                Assert.Contains("已保存。", Site.Post(M + "Train/fzdxTrainAdd.do", "urlparms", "a00=" + a + ",bjja1101=Office培训:a00=" + b + ",bjja1101=学时=8"));
                Assert.Equal("Office培训", Db.Scalar("select BJJA1101 from BJJA11 where A00 = @p0", a));
                Assert.Equal("学时=8", Db.Scalar("select BJJA1101 from BJJA11 where A00 = @p0", b));
            }
            finally { Db.Exec("delete from BJJA11 where A00 in (@p0, @p1)", a, b); Db.DropPerson(a); Db.DropPerson(b); Db.DropOrgan(branch); }
        }
    }
}
