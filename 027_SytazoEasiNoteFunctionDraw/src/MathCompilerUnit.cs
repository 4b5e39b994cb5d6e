using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CSharp;

namespace Sytazo.EasiNote.Utils
{
    /// <summary>
    /// Compiles the C# expression of X that the math keyboard builds (e.g. "MathCompute.Sin(X)*2+Math.PI")
    /// into the static method <c>double F(double X)</c>. The keys' functions are the MathCompute class
    /// compiled beside it; each expression is compiled once.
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
    public static double LogTwo(double newBase, double x) { return Math.Log(x, newBase); }
    public static double Pow(double x, double y) { return Math.Pow(x, y); }
}

public static class Function
{
    public static double F(double X)
    {
        return ";

        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Returns the compiled <c>double F(double X)</c> of the expression.
        /// </summary>
        /// <exception cref="ArgumentException">The expression does not compile.</exception>
        public static MethodInfo GetMethod(string expression)
        {
            MethodInfo method;
            lock (Methods)
            {
                if (Methods.TryGetValue(expression, out method))
                {
                    return method;
                }
            }

            using (var provider = new CSharpCodeProvider())
            {
                var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
                parameters.ReferencedAssemblies.Add("System.dll");
                var results = provider.CompileAssemblyFromSource(parameters, Source + expression + ";\r\n    }\r\n}\r\n");
                if (results.Errors.HasErrors)
                {
                    throw new ArgumentException(results.Errors[0].ErrorText, nameof(expression));
                }
                method = results.CompiledAssembly.GetType("Function").GetMethod("F");
            }

            lock (Methods)
            {
                Methods[expression] = method;
            }
            return method;
        }

        /// <summary>
        /// Whether the expression compiles to <c>double F(double X)</c>.
        /// </summary>
        public static bool CanCompile(this string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return false;
            }
            try
            {
                GetMethod(expression);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
