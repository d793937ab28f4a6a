// Stand-in for Microsoft.JScript.JScriptCodeProvider, as 006's Evaluator uses it: compile in memory a
// JScript source of the form
//   package P { class C { public function F(x : String) : String { return eval(x); } ... } }
// and create C. Each class becomes a type "P.C" built with Reflection.Emit; each function whose body
// is `return eval(<its parameter>);` becomes a method that calls Eval.JScriptEvaluate (a String return
// type converts the result to text). Any other source is reported as a compiler error.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
    public class JScriptCodeProvider : CodeDomProvider
    {
        public override ICodeCompiler CreateCompiler()
        {
            return new JScriptCompiler();
        }

        public override ICodeGenerator CreateGenerator()
        {
            throw new NotSupportedException("JScript code generation");
        }
    }

    internal class JScriptCompiler : ICodeCompiler
    {
        private static readonly Regex Package = new Regex(@"^\s*package\s+([\w.]+)\s*\{(.*)\}\s*$", RegexOptions.Singleline);
        private static readonly Regex Class = new Regex(@"class\s+(\w+)\s*\{((?:[^{}]|\{[^{}]*\})*)\}", RegexOptions.Singleline);
        private static readonly Regex Function = new Regex(@"(public\s+)?function\s+(\w+)\s*\(\s*(\w+)\s*(?::\s*(\w+))?\s*\)\s*(?::\s*(\w+))?\s*\{\s*return\s+eval\s*\(\s*(\w+)\s*\)\s*;?\s*\}", RegexOptions.Singleline);

        public CompilerResults CompileAssemblyFromSource(CompilerParameters options, string source)
        {
            CompilerResults results = new CompilerResults(options.TempFiles);
            Match pkg = Package.Match(source);
            if (!pkg.Success)
                return Fail(results, "expected: package Name { class ... }");
            AssemblyBuilder asm = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName("JScript" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run);
            ModuleBuilder module = asm.DefineDynamicModule("JScript");
            MethodInfo evaluate = typeof(Eval).GetMethod("JScriptEvaluate");
            MethodInfo toText = typeof(Convert).GetMethod("ToString", new[] { typeof(object) });
            foreach (Match cls in Class.Matches(pkg.Groups[2].Value))
            {
                TypeBuilder type = module.DefineType(pkg.Groups[1].Value + "." + cls.Groups[1].Value, TypeAttributes.Public | TypeAttributes.Class);
                type.DefineDefaultConstructor(MethodAttributes.Public);
                string rest = Function.Replace(cls.Groups[2].Value, "");
                if (rest.Trim().Length > 0)
                    return Fail(results, "unsupported JScript: " + rest.Trim());
                foreach (Match fn in Function.Matches(cls.Groups[2].Value))
                {
                    if (fn.Groups[6].Value != fn.Groups[3].Value)
                        return Fail(results, "eval of something other than the parameter in " + fn.Groups[2].Value);
                    Type argType = TypeOf(fn.Groups[4].Value), retType = TypeOf(fn.Groups[5].Value);
                    MethodBuilder m = type.DefineMethod(fn.Groups[2].Value, MethodAttributes.Public, retType, new[] { argType });
                    ILGenerator il = m.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_1);
                    if (argType.IsValueType) il.Emit(OpCodes.Box, argType);
                    il.Emit(OpCodes.Ldnull);
                    il.Emit(OpCodes.Call, evaluate);
                    if (retType == typeof(string)) il.Emit(OpCodes.Call, toText);
                    else if (retType == typeof(double)) il.Emit(OpCodes.Unbox_Any, typeof(double));
                    il.Emit(OpCodes.Ret);
                }
                type.CreateType();
            }
            results.CompiledAssembly = asm;
            return results;
        }

        private static Type TypeOf(string jscriptType)
        {
            switch (jscriptType)
            {
                case "String": return typeof(string);
                case "Number": return typeof(double);
                default: return typeof(object);
            }
        }

        private static CompilerResults Fail(CompilerResults results, string message)
        {
            results.Errors.Add(new CompilerError("", 0, 0, "JS1002", message));
            return results;
        }

        public CompilerResults CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources)
        {
            if (sources.Length != 1) throw new NotSupportedException("one source only");
            return CompileAssemblyFromSource(options, sources[0]);
        }

        public CompilerResults CompileAssemblyFromFile(CompilerParameters options, string fileName)
        {
            return CompileAssemblyFromSource(options, File.ReadAllText(fileName));
        }

        public CompilerResults CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames)
        {
            if (fileNames.Length != 1) throw new NotSupportedException("one file only");
            return CompileAssemblyFromFile(options, fileNames[0]);
        }

        public CompilerResults CompileAssemblyFromDom(CompilerParameters options, CodeCompileUnit compilationUnit)
        {
            throw new NotSupportedException("JScript CodeDom compilation");
        }

        public CompilerResults CompileAssemblyFromDomBatch(CompilerParameters options, CodeCompileUnit[] compilationUnits)
        {
            throw new NotSupportedException("JScript CodeDom compilation");
        }
    }
}
