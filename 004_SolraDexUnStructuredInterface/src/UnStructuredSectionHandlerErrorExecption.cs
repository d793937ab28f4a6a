/*
 * Builds its message from the first embedded resource of its own assembly, decoded with the
 * default encoding. The resource text follows a notice meaning "configuration error, please refer
 * to the following configuration", and the base message is appended.
 */
namespace SolraDex.UnStructured.Interface
{
    using System;
    using System.Text;
    using System.Reflection;
    using System.IO;

    class UnStructuredSectionHandlerErrorExecption : Exception
    {
        public override string Message
        {
            get
            {
                Assembly assembly = Assembly.GetAssembly(this.GetType());
                // Throws IndexOutOfRangeException if the assembly embeds no resources.
                string res = assembly.GetManifestResourceNames()[0];
                Stream stream = assembly.GetManifestResourceStream(res);
                byte[] data = new byte[(int)stream.Length];
                stream.Read(data, 0, data.Length);

                string result = System.Text.Encoding.Default.GetString(data);

                string message = "配置错误，请参考如下配置：\r\n{0}\r\n";
                message = string.Format(message, result);

                message = string.Format("{0},{1}", message, base.Message);
                return message;
            }
        }
    }
}
