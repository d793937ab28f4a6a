/*
 * Holds a set of statistics values as text, one private field behind each get/set property. There
 * is no computation, parsing or validation anywhere in the class. Whatever fills it decides how
 * each number is formatted, and any arithmetic on the values must parse them first. A property
 * that was never set returns null.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SolraDex.GBXXGL.Web.tongjifenxi
{
    public class sjfx
    {
        /// <summary>
        /// Leaves every property null, so callers must set each one they plan to read.
        /// </summary>
        public sjfx() { 
        }

        /// <summary>
        /// Each property here is independent. Nothing derives it from the others or checks it
        /// against ZongShu.
        /// </summary>
        private string _guazhiganbu;

        public string Guazhiganbu
        {
            get { return _guazhiganbu; }
            set { _guazhiganbu = value; }
        }
        private string _qiyelingdaoren;

        public string Qiyelingdaoren
        {
            get { return _qiyelingdaoren; }
            set { _qiyelingdaoren = value; }
        }
        private string _buzhuhuiganbu;

        public string Buzhuhuiganbu
        {
            get { return _buzhuhuiganbu; }
            set { _buzhuhuiganbu = value; }
        }
         /// <summary>
         /// The Min/Max names describe consecutive ranges, but the class does not enforce that. The
         /// class checks neither that the values sum to ZongShu nor that they are numeric.
         /// </summary>
         private string _min35;

        public string Min35
        {
            get { return _min35; }
            set { _min35 = value; }
        }
        private string _min36max40;

        public string Min36max40
        {
            get { return _min36max40; }
            set { _min36max40 = value; }
        }
        private string _min41max45;

        public string Min41max45
        {
            get { return _min41max45; }
            set { _min41max45 = value; }
        }
        private string _min46max50;

        public string Min46max50
        {
            get { return _min46max50; }
            set { _min46max50 = value; }
        }
        private string _min51max55;

        public string Min51max55
        {
            get { return _min51max55; }
            set { _min51max55 = value; }
        }
        private string _min56max59;

        public string Min56max59
        {
            get { return _min56max59; }
            set { _min56max59 = value; }
        }
        private string _max60;

        public string Max60
        {
            get { return _max60; }
            set { _max60 = value; }
        }
         /// <summary>
         /// Held as a string, so its decimal places are whatever the setter supplied.
         /// </summary>
         private string _avgAge;

        public string AvgAge
        {
            get { return _avgAge; }
            set { _avgAge = value; }
        }
         /// <summary>
         /// Nothing ties ZongShu to the sum of any group of counts.
         /// </summary>
         private string _zongShu;

        public string ZongShu
        {
            get { return _zongShu; }
            set { _zongShu = value; }
        }
        /// <summary>
        /// CountNv, CountShaoshuMinzu and CountFeiZG are stored separately and are not subsets
        /// checked against ZongShu.
        /// </summary>
        private string _countNv;

        public string CountNv
        {
            get { return _countNv; }
            set { _countNv = value; }
        }
        private string _countShaoshuMinzu;

        public string CountShaoshuMinzu
        {
            get { return _countShaoshuMinzu; }
            set { _countShaoshuMinzu = value; }
        }
        private string _countFeiZG;

        public string CountFeiZG
        {
            get { return _countFeiZG; }
            set { _countFeiZG = value; }
        }

        /// <summary>
        /// The Zg and Qrz properties come in pairs for each level. Each member of a pair is set and
        /// read separately, and no relation between them is enforced.
        /// </summary>
        private string _zgYanjiusheng;

        public string ZgYanjiusheng
        {
            get { return _zgYanjiusheng; }
            set { _zgYanjiusheng = value; }
        }
        private string _qrzYanjiusheng;

        public string QrzYanjiusheng
        {
            get { return _qrzYanjiusheng; }
            set { _qrzYanjiusheng = value; }
        }
        private string _zgDaxue;

        public string ZgDaxue
        {
            get { return _zgDaxue; }
            set { _zgDaxue = value; }
        }
        private string _qrzDaxue;

        public string QrzDaxue
        {
            get { return _qrzDaxue; }
            set { _qrzDaxue = value; }
        }
        private string _zgDazhuan;

        public string ZgDazhuan
        {
            get { return _zgDazhuan; }
            set { _zgDazhuan = value; }
        }
        private string _qrzDazhuan;

        public string QrzDazhuan
        {
            get { return _qrzDazhuan; }
            set { _qrzDazhuan = value; }
        }
        private string _zgZhongzhuan;

        public string ZgZhongzhuan
        {
            get { return _zgZhongzhuan; }
            set { _zgZhongzhuan = value; }
        }
        private string _qrzZhongzhuan;

        public string QrzZhongzhuan
        {
            get { return _qrzZhongzhuan; }
            set { _qrzZhongzhuan = value; }
        }
        private string _zgBoshi;

        public string ZgBoshi
        {
            get { return _zgBoshi; }
            set { _zgBoshi = value; }
        }
        private string _qrzBoshi;

        public string QrzBoshi
        {
            get { return _qrzBoshi; }
            set { _qrzBoshi = value; }
        }
        private string _zgShuoshi;

        public string ZgShuoshi
        {
            get { return _zgShuoshi; }
            set { _zgShuoshi = value; }
        }
        private string _qrzShuoshi;

        public string QrzShuoshi
        {
            get { return _qrzShuoshi; }
            set { _qrzShuoshi = value; }
        }

        /// <summary>
        /// These last five properties follow the same pattern: a plain string with no default and
        /// no link to the other counts.
        /// </summary>
        private string _qujuji;

        public string Qujuji
        {
            get { return _qujuji; }
            set { _qujuji = value; }
        }
        private string _zhengjuzhi;

        public string Zhengjuzhi
        {
            get { return _zhengjuzhi; }
            set { _zhengjuzhi = value; }
        }
        private string _zhengjuji;

        public string Zhengjuji
        {
            get { return _zhengjuji; }
            set { _zhengjuji = value; }
        }
        private string _fujuzhi;

        public string Fujuzhi
        {
            get { return _fujuzhi; }
            set { _fujuzhi = value; }
        }

        private string _fujuji;

        public string Fujuji
        {
            get { return _fujuji; }
            set { _fujuji = value; }
        }
    }
}
