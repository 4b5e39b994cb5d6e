/*
 * Maps function-keyboard button texts to two parallel strings: a display form for the NuGenEQML
 * editor and a C# form prefixed with "MathCompute.". Both use GetParamA's optional first argument.
 * GetLastChar and AddMultiplyToCompress together insert implicit multiplication, with '$' marking
 * an empty expression. InsertCharToEqml feeds text into the editor and records it in
 * MathKeyBoardWindow.EqmlExpress.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Genetibase.MathX;

namespace Sytazo.EasiNote.FunctionDraw
{
    internal static class FunGraphEditHelper
    {
        /// <summary>
        /// 得到参数A
        /// </summary>
        /// <param name="buttonText"></param>
        /// <returns></returns>
        public static string GetParamA(string buttonText)
        {
            // Only the log and power buttons need a typed first argument. The modal keypad returns
            // its InputExpress, which is null if the window is closed without a valid OK.
            if (buttonText == "LogTwo(" || buttonText == "Pow(")
            {
                var small = new SmallNumberKeyBoardWinodw();
                small.ShowDialog();
                return small.InputExpress;
            }
            return string.Empty;
        }

        /// <summary>
        /// 列出的Button对应的Eqml字段
        /// </summary>
        /// <param name="buttonText"></param>
        /// <param name="paramA"></param>
        /// <returns></returns>
        public static string GetEqmlStr(string buttonText, string paramA)
        {
            // Example: "Pow(" with paramA "2" becomes "pow(" and then "pow(2,", which leaves the
            // second argument open for typing.
            var eqmlStr = buttonText ;
            eqmlStr = GetAdvanceHumanForm(eqmlStr);
            if (!string.IsNullOrEmpty(paramA))
            {
                return eqmlStr + paramA + ",";
            }
            return eqmlStr;

        }

        /// <summary>
        /// 列出的Button对应的CSharp字段
        /// </summary>
        /// <param name="buttonText"></param>
        /// <param name="paramA"></param>
        /// <returns></returns>
        public static string GetCsharpStr(string buttonText, string paramA)
        {
            // Rewrites the natural-log button to a real C# constant. Example: "LogTwo(" with
            // paramA "3" gives "MathCompute.LogTwo(3,".
            buttonText = buttonText.Replace("LogTwo(E,", "LogTwo(System.Math.E,");
            return string.IsNullOrEmpty(paramA) ? "MathCompute." + buttonText : "MathCompute." + buttonText + paramA + ",";
        }
        /// <summary>
        /// 初级的事件解释等价式
        /// </summary>
        /// <param name="eqmlStr"></param>
        /// <returns></returns>
        public static string GetSimpleHumanForm(string eqmlStr)
        {
            // Only exact whole-call texts are mapped; any other string is returned as given.
            if (eqmlStr == "Sin(X)")
            {
                return "sin(x)";
            }
            if (eqmlStr == "Cos(X)")
            {
                return "cos(x)";
            }
            if (eqmlStr == "Tan(X)")
            {
                return "tan(x)";
            }
            if (eqmlStr == "Cot(X)")
            {
                return "cot(x)";
            }
            if (eqmlStr == "Sec(X)")
            {
                return "sec(x)";
            }
            if (eqmlStr == "Csc(X)")
            {
                return "csc(x)";
            }
            if (eqmlStr == "Asin(X)")
            {
                return "arcsin(x)";
            }
            if (eqmlStr == "Acos(X)")
            {
                return "arccos(x)";
            }
            if (eqmlStr == "Atan(X)")
            {
                return "arctan(x)";
            }
            if (eqmlStr == "Acot(X)")
            {
                return "arccot(x)";
            }
            return eqmlStr;
        }

        public static string GetAdvanceHumanForm(string eqmlStr)
        {
            // Exact opening-bracket texts map straight to their display names. Everything else
            // falls through to the substring rewrites below.
            if (eqmlStr == "Sin(")
            {
                return "sin(";
            }
            if (eqmlStr == "Cos(")
            {
                return "cos(";
            }
            if (eqmlStr == "Tan(")
            {
                return "tan(";
            }
            if (eqmlStr == "Cot(")
            {
                return "cot(";
            }
            if (eqmlStr == "Sec(" )
            {
                return "sec(";
            }
            if (eqmlStr == "Csc(")
            {
                return "csc(";
            }
            if (eqmlStr == "Asin(" )
            {
                return "arcsin(";
            }
            if (eqmlStr == "Acos(" )
            {
                return "arccos(";
            }
            if (eqmlStr == "Atan(")
            {
                return "arctan(";
            }
            if (eqmlStr == "Acot(")
            {
                return "arccot(";
            }
            // Order matters: "LogTwo(E," must be rewritten before "LogTwo(", otherwise it would
            // show as "log(E,". Example: "LogTwo(E,X)" becomes "LogTwo(E,x)" and then "ln(x)".
            eqmlStr = eqmlStr.Replace("X", "x");
            eqmlStr = eqmlStr.Replace("LogTwo(E,", "ln(");
            eqmlStr = eqmlStr.Replace("LogTwo(", "log(");
            eqmlStr = eqmlStr.Replace("Pow(", "pow(");
            eqmlStr = eqmlStr.Replace("Pow(X,", "pow(x,");
            return eqmlStr;
        }

        /// <summary>
        /// 前一个字符是数字、x或)，且按钮内容不是数字、小数点或)时，就加上*符号
        /// </summary>
        /// <returns></returns>
        public static string AddMultiplyToCompress(char preChar,string buttonContext)
        {
            // '$' is the marker GetLastChar returns for an empty expression, so the first input
            // never gets a leading "*".
            if (preChar == '$')
            {
                //第0,1call
                return buttonContext;
            }
            // Only inputs that start a new factor, such as "x", "Sin(" or "(", may need a "*".
            // Digits, "." and ")" continue the current token.
            if (buttonContext != "0" && buttonContext != "1" && buttonContext != "2" && buttonContext != "3" && buttonContext != "4" &&
                buttonContext != "5" && buttonContext != "6" && buttonContext != "7" && buttonContext != "8" && buttonContext != "9" &&
                buttonContext !="." && buttonContext !=")")
            {
                // Example: a previous '2' with "Sin(" gives "*Sin("; a previous '(' or '+' leaves
                // it unchanged.
                if (preChar == '0' || preChar == '1' || preChar == '2' || preChar == '3' || preChar == '4' ||
                    preChar == '5' || preChar == '6' || preChar == '7' || preChar == '8' || preChar == '9' || preChar == 'x'
                    || preChar == ')' || preChar == 'X')
                {
                    return "*" + buttonContext;
                }
            }
            return buttonContext;
        }

        /// <summary>
        /// 获得最后的一个字符
        /// </summary>
        /// <param name="cSharpExpress"></param> 
        /// <returns></returns>
        public static char GetLastChar(StringCollection cSharpExpress)
        {
            // An empty collection and a single empty entry both count as empty and return the '$'
            // marker.
            if ((cSharpExpress.Count == 0) || (cSharpExpress.Count == 1 && string.IsNullOrEmpty(cSharpExpress[0])))
            {
                return '$';
            }
            var lastString = cSharpExpress[cSharpExpress.Count - 1];
            return lastString[lastString.Count() - 1];
        }

        /// <summary>
        /// 对eqml插入字符
        /// </summary>
        /// <param name="eqml"></param>
        /// <param name="digital"></param>
        public static void InsertCharToEqml(NuGenEQML eqml, string digital)
        {
            if (digital == null)
            {
                return;
            }
            // The text is inserted one character at a time. It is then recorded once as a whole
            // entry, and the editor is refreshed to show it.
            foreach (var c in digital)
            {
                eqml.uiMenu.builder_.InsertChar(c);
            }
            MathKeyBoardWindow.EqmlExpress.Add(digital);
            eqml.Refresh();
        }
    }
}
