/*
 * Renders NVelocity templates. The constructor initializes one engine and one context, Put adds
 * variables to that context, and EvaluateFile reads a template file and passes its text to
 * Evaluate. Variables stay in the shared context for every later evaluation on the same instance.
 */
using System.IO;
using SolraDex.Framework.IO;

namespace SolraDex.Framework.Web.TemplateEngine
{
    public class VelocityHelper
    {
        private NVelocity.App.VelocityEngine _velocityEngine = null;
        private NVelocity.VelocityContext _velocityContext = null;

        public VelocityHelper()
        {
            // 初始化模版引擎
            _velocityEngine = new NVelocity.App.VelocityEngine();
            _velocityContext = new NVelocity.VelocityContext();

            _velocityEngine.Init();
        }

        public void Put(string key, object value)
        {
            _velocityContext.Put(key, value);
        }

        /// <summary>
        /// 解析Velocity文件
        /// </summary>
        /// <param name="fileFullName"></param>
        public string EvaluateFile(string fileFullName)
        {
            string result = string.Empty;

            if (File.Exists(fileFullName))
            {
                TXT txt = new TXT();
                string toAnalysisString = txt.ReadFile(fileFullName);

                result = Evaluate(toAnalysisString);
            }
            else
            {
                // A missing path throws rather than returning the empty result.
                throw new IOException("要解析的文件不存在！");
            }

            return result;
        }

        /// <summary>
        /// 解析Velocity字符串
        /// </summary>
        /// <param name="toAnalysisString"></param>
        public string Evaluate(string toAnalysisString)
        {
            string result = string.Empty;

            StringWriter sr = null;

            // "CLog" is passed to the engine as the log tag under which template errors are
            // reported.
            using (sr = new StringWriter())
            {
                // 解析字符串
                _velocityEngine.Evaluate(_velocityContext, sr, "CLog", toAnalysisString);
            }

            // ToString still works after the writer is disposed, because StringWriter keeps its
            // buffer.
            result = sr.ToString();

            return result;
        }
    }
}
