// Stand-in for Microsoft.JScript.Vsa.VsaEngine and BaseVsaSite (JScript .NET's script engine and host
// site), as 006's MyEval uses them: create an engine, initialise it with an empty site, and pass it to
// Eval.JScriptEvaluate. Arithmetic evaluation needs no engine state, so the engine holds none.
namespace Microsoft.JScript.Vsa
{
    public class BaseVsaSite
    {
    }

    public class VsaEngine
    {
        public static VsaEngine CreateEngine()
        {
            return new VsaEngine();
        }

        public void InitVsaEngine(string rootMoniker, BaseVsaSite site)
        {
        }
    }
}
