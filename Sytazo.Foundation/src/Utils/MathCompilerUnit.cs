using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CSharp;

namespace Sytazo.EasiNote.Utils
{
    /// <summary>
    /// Compiles a C# expression of X, as the function keyboard builds it (with Math.PI and the MathCompute
    /// functions), into a static method <c>double F(double X)</c>.
    /// </summary>
    public static class MathCompilerUnit
    {
        private const string Source = @"using System;
public static class MathCompute
{
    public static double Sin(double x) { return Math.Sin(x); }
    public static double Cos(double x) { return Math.Cos(x); }
    public static double Tan(double x) { return Math.Tan(x); }
    public static double Cot(double x) { return 1 / Math.Tan(x); }
    public static double Sec(double x) { return 1 / Math.Cos(x); }
    public static double Csc(double x) { return 1 / Math.Sin(x); }
    public static double Asin(double x) { return Math.Asin(x); }
    public static double Acos(double x) { return Math.Acos(x); }
    public static double Atan(double x) { return Math.Atan(x); }
    public static double Acot(double x) { return Math.PI / 2 - Math.Atan(x); }
    /// <summary>The logarithm of x to the base a.</summary>
    public static double LogTwo(double a, double x) { return Math.Log(x, a); }
    public static double Pow(double a, double x) { return Math.Pow(a, x); }
}
public static class Function
{
    public static double F(double X) { return (double)(EXPRESSION); }
}";

        private static readonly Dictionary<string, MethodInfo> Compiled = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// The compiled method, or null when the expression does not compile. Each expression is compiled once.
        /// </summary>
        public static MethodInfo GetMethod(string expression)
        {
            lock (Compiled)
            {
                if (Compiled.TryGetValue(expression, out var method))
                {
                    return method;
                }
                using (var provider = new CSharpCodeProvider())
                {
                    var parameters = new CompilerParameters(new[] { "System.dll" }) { GenerateInMemory = true };
                    var results = provider.CompileAssemblyFromSource(parameters, Source.Replace("EXPRESSION", expression));
                    method = results.Errors.HasErrors ? null : results.CompiledAssembly.GetType("Function").GetMethod("F");
                }
                Compiled[expression] = method;
                return method;
            }
        }

        /// <summary>
        /// Whether the expression compiles to a function of X.
        /// </summary>
        public static bool CanCompile(this string expression)
        {
            return !string.IsNullOrWhiteSpace(expression) && GetMethod(expression) != null;
        }
    }
}
