/*
 * Evaluates JScript text. A static constructor builds one VsaEngine with an empty site once per
 * AppDomain, and Eval passes the string to JScript's eval on that shared engine.
 */
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace SolraDex.XTDZ.Data
{
    public class MyEval
    {
         static VsaEngine v;
        static BaseVsaSite site;
        static MyEval()
        {
            //创建空的引擎
            v = VsaEngine.CreateEngine();
                  
           //创建一个空的站点，就不会有什么输出窗口之类的东西了。
            site = new BaseVsaSite();

            //初始化vsa引擎
            v.InitVsaEngine(string.Empty, site);

        }

        public static object Eval(string s)
        {
            //利用jscript的eval方法计算表达式的返回值
            return Microsoft.JScript.Eval.JScriptEvaluate(s, v);             
        }
   
    }
}
