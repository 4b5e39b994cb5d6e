/*
 * A math keyboard window builds a function expression from key presses and then draws it on a
 * coordinate control. Each key updates two parallel records: the Eqml control shows the formula as
 * MathML, and _cSharpMathExpressCollection collects matching C# fragments. OK joins those
 * fragments, checks the result with CanCompile, and passes it to AddInputExpress, which draws the
 * graph and records an undo step. A lazily created handwriting recognizer is a second route into
 * AddInputExpress that skips the keyboard collections. Closing the window only hides it and clears
 * it, so the same instance is reused.
 */
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Controls.MathML;
using Sytazo.Windows.Threading;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// MathKeyBoardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MathKeyBoardWindow : Window
    {
        /// <summary>
        /// C# fragments kept one per key press, in input order. Joining them with Aggregate gives
        /// the string that is checked and drawn. Delete removes the last entry, and Clear leaves a
        /// single empty string, so the joined text starts out empty.
        /// </summary>
        private readonly StringCollection _cSharpMathExpressCollection = new StringCollection();
        /// <summary>
        /// Created on the first "HandInput" key press and kept afterwards, so its
        /// RecognizedExpression handler is attached only once.
        /// </summary>
        private MathFormulaRecognizer _formulaRecognizer;

        public delegate void GetInputExpress(String inputExpress);


        /// <summary>  
        /// 表达式存储容器
        /// </summary>  
        public static StringCollection EqmlExpress = new StringCollection();
        /// <summary>  
        /// 提供给外部的坐标控件
        /// </summary>  
        public MathCoordinateControl CoordinateControl { get; set; }
        /// <summary>  
        /// 添加函数表达式
        /// </summary>  
        /// <param name="inputexpress">函数表达式</param>
        private void AddInputExpress(String inputexpress)
        {
            // With no coordinate control assigned, the expression is dropped without any message:
            // nothing is drawn and no undo step is recorded.
            if(CoordinateControl != null)
            {
                // 在坐标控件上绘制函数，并记录到撤销栈
                this.CoordinateControl.AddGraph(inputexpress);
                // The undo operation holds the same control and expression as the graph just
                // added. Inserting it into the board's UndoRedo stack lets the drawing be reverted
                // from there.
                var operation = new Utils_.AddFunGraphOperation(CoordinateControl, inputexpress);

                ServiceManager.BoardService.UndoRedo.Insert(operation);
            }
        }


        public MathKeyBoardWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is turned into hide plus Clear. Setting e.Cancel before base.OnClosing keeps
            // the window alive so later Show calls still work.
            this.Hide();
            Clear();
            e.Cancel = true;   
            base.OnClosing(e);
        }

        #region 初始化相关事件操作
        /// <summary>
        /// 语言切换时更新手写识别窗口的标题
        /// </summary>
        /// <param name="appLang"></param>
        private void AppConfigService_LanguageChanged(string appLang)
        {
            // The language can change before handwriting is ever used. In that case there is
            // nothing to retitle, and the recognizer gets its title when it is first shown.
            if (_formulaRecognizer != null)
            {
                _formulaRecognizer.UpdateTitle((Lang.Get("MathematicalFormulaEditorTitle")));


            }
        }

        /// <summary>
        /// 手写识别出表达式时触发的事件
        /// </summary>
        /// <param name="recoresult"></param>
        private void MathInputControlInsertEvent(String recoresult)
        {

            // The recognized text is checked before the recognizer is hidden. On failure the
            // recognizer stays open and only the error dialog appears.
            if (!recoresult.CanCompile())
            {
                ServiceManager.DialogService.Show(Lang.Get("Lang.FunctionDraw.ExpressError"), null);
                return;
            }
            _formulaRecognizer.Hide();
            // Recognized text goes straight to drawing, so it does not touch the keyboard's Eqml
            // display or fragment collection.
            AddInputExpress(recoresult);

        }
        /// <summary>
        /// 初始化数学输入控件
        /// </summary>
        private void InitializeMathInputControl()
        {
            // 判断是否是XP系统，如果是则隐藏手写按钮
            if (Windows.Environments.SystemInfo.IsWindowsXp)
            {
                // On XP the handwriting entry point is removed, and the language-change handler is
                // never attached.
                HandButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                //给手写数学控件绑定语言切换事件
                ServiceManager.AppConfigService.LanguageChanged += AppConfigService_LanguageChanged;
            }
        }
        #endregion

        #region 键盘按钮运行逻辑
        /// <summary>
        /// 基础运算输入按键相关逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleFunctionButton_OnClick(object sender, RoutedEventArgs e)
        {
            //显示数学公式逻辑
            String content = GetButtonContent(sender);

            // The display gets the human-readable form of the key, while the C# side gets the Tag
            // prefixed with "MathCompute.". A key tagged T therefore adds the fragment
            // "MathCompute.T".
            FunGraphEditHelper.InsertCharToEqml(Eqml, FunGraphEditHelper.GetSimpleHumanForm(content));

            //显示输入表达式的逻辑

            _cSharpMathExpressCollection.Add("MathCompute." + content);

            // The whole joined expression is rechecked after each such key. Success only hides the
            // recognizer. Failure shows the error dialog but leaves the new fragment in the
            // collection.
            if (_cSharpMathExpressCollection.Cast<String>().ToArray().Aggregate("", (current, s) => current + s).CanCompile())
            {

                if (_formulaRecognizer != null)
                {
                    _formulaRecognizer.Hide();
                }

            }
            else
            {
                ServiceManager.DialogService.Show(Lang.Get("Lang.FunctionDraw.ExpressError"), null);
            }


        }

        /// <summary>
        /// 进阶运算按键相关逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvanceFunctionButton_OnClick(object sender, RoutedEventArgs e)
        {           
            String content = GetButtonContent(sender);

            // The "HandInput" key adds nothing to the expression. It shows the recognizer,
            // refreshes its title and hides this keyboard.
            if (content == "HandInput")
            {

                //如果为空的话，初始化扩展控件
                if (null == _formulaRecognizer)
                {
                    _formulaRecognizer = new MathFormulaRecognizer();
                    _formulaRecognizer.RecognizedExpression += MathInputControlInsertEvent;
                }

                _formulaRecognizer.Show();
              _formulaRecognizer.UpdateTitle((Lang.Get("MathematicalFormulaEditorTitle")));
                Hide();
                return;
            }

            //显示数学公式逻辑
            String paramA = FunGraphEditHelper.GetParamA(content);
            String eqmlstr = FunGraphEditHelper.GetEqmlStr(content, paramA);
            String csharpstr = FunGraphEditHelper.GetCsharpStr(content, paramA);
            // If the helper yields no display text or no C# text for this Tag, the press is
            // ignored and neither record changes.
            if (String.IsNullOrEmpty(eqmlstr) || String.IsNullOrEmpty(csharpstr))
            {
                return;
            }

            //对y=和特殊函数乘号压缩处理
            char lastChar = FunGraphEditHelper.GetLastChar(_cSharpMathExpressCollection);
            content = FunGraphEditHelper.AddMultiplyToCompress(lastChar, eqmlstr);
            FunGraphEditHelper.InsertCharToEqml(Eqml, content);

            //显示输入表达式的逻辑
            content = FunGraphEditHelper.AddMultiplyToCompress(lastChar, csharpstr);
            _cSharpMathExpressCollection.Add(content);
        }


        /// <summary>
        /// 数学运算数字相关逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Numbutton_OnClick(object sender, RoutedEventArgs e)
        {
            String content = GetButtonContent(sender);

            //显示数学公式相关添加代码
            content = FunGraphEditHelper.AddMultiplyToCompress(FunGraphEditHelper.GetLastChar(_cSharpMathExpressCollection), content);
            FunGraphEditHelper.InsertCharToEqml(Eqml, content);

            //显示输入表达式的逻辑
            if (GetButtonContent(sender).Length == 1 && GetButtonContent(sender) == "x")
            {
                _cSharpMathExpressCollection.Add(content.Replace("x", "X"));
            }
            else
            {
                _cSharpMathExpressCollection.Add(content);
            }

        }



        /// <summary>
        /// 键盘显示时触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MathKeyBoardWindow_OnLoaded(object sender, RoutedEventArgs e)
        {

            //初始化手写数学输入模块
            InitializeMathInputControl();
            // Calling the switch handler once on load flips whichever grid is visible at that
            // point. Its MouseButtonEventArgs is null, which is harmless because the handler never
            // reads it.
            SwitchBtnMouseLeftButtonDown(SwitchBtn, null);
        }



        /// <summary>
        /// π的运算的代码，这个比较特殊，只涉及三个字符
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpecialPiBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // lastChar is taken once, before either insert, so the display π and Math.PI get the
            // same multiply treatment.
            char lastChar = FunGraphEditHelper.GetLastChar(_cSharpMathExpressCollection);
            FunGraphEditHelper.InsertCharToEqml(Eqml, FunGraphEditHelper.AddMultiplyToCompress(lastChar, "π"));
            // π uses the same multiplication handling as number keys before adding Math.PI.
            _cSharpMathExpressCollection.Add(FunGraphEditHelper.AddMultiplyToCompress(lastChar, "Math.PI"));


        }


        /// <summary>
        /// 清除按钮所触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// 清除数据清除方法
        /// </summary>
        private void Clear()
        {
            // Loading an empty MathML root blanks the formula display.
            Eqml.pub_LoadXML("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"></math>");
            _cSharpMathExpressCollection.Clear();
            _cSharpMathExpressCollection.Add("");
            // The static collection is replaced with a new instance rather than emptied, so any
            // code still holding the old instance keeps its contents.
            EqmlExpress = new StringCollection();
        }

        /// <summary>
        /// 运算符键盘所触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OperatorButton_OnClick(object sender, RoutedEventArgs e)
        {

            String content = GetButtonContent(sender);
            // Operators are inserted verbatim into both records, with no multiply compression.
            FunGraphEditHelper.InsertCharToEqml(Eqml, content);
            _cSharpMathExpressCollection.Add(content);
        }
        /// <summary>
        /// 切换基础键盘进阶键盘的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchBtn_OnClick(object sender, RoutedEventArgs e)
        {
            //如果基础键盘是可见的
            if (SimpleFunctionGrid.Visibility == Visibility.Visible)
            {
                //隐藏起来，显示进阶键盘
                SimpleFunctionGrid.Visibility = Visibility.Collapsed;
                AdvancedFunctionGrid.Visibility = Visibility.Visible;
                // The Tag records which grid is now visible: 1 means advanced and 0 means basic.
                SwitchBtn.Tag = 1;
            }
            else
            {
                SimpleFunctionGrid.Visibility = Visibility.Visible;
                AdvancedFunctionGrid.Visibility = Visibility.Collapsed;
                SwitchBtn.Tag = 0;
            }


        }



        /// <summary>
        /// 键盘完成按钮时触发的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            //将C#表达式记录
            String csharpStr = _cSharpMathExpressCollection.Cast<String>().ToArray().Aggregate("", (current, s) => current + s);


            //添加绘图的逻辑（后台绘图）
            this.Hide();
            // The input is reset only once the expression has passed the check, so a rejected
            // expression stays in the window.
            if (!csharpStr.CanCompile())
            {
                // The window is already hidden at this point. The dialog is shown through
                // DispatcherTask.Start, then the window reappears with the rejected input
                // unchanged.
                DispatcherTask.Start(() =>
                {
                    ServiceManager.DialogService.Show(Lang.Get("Lang.FunctionDraw.ExpressError"), null);
                    this.Show();
                });
                return;
            }

            // csharpStr was captured above, so clearing first does not affect what gets drawn.
            Clear();
            AddInputExpress(csharpStr);

        }

        /// <summary>
        /// 取消按钮所触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Clear();
            EqmlExpress.Clear();
            // After Clear, this second clear removes the single empty entry, so Cancel leaves the
            // fragment collection with no entries at all.
            _cSharpMathExpressCollection.Clear();
            if (_formulaRecognizer != null)
            {
                _formulaRecognizer.Hide();
            }
        }

        /// <summary>
        /// 删除按钮所触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The display is rebuilt from every EqmlExpress entry except the last. With entries A,
            // B, C it reloads A+B. With zero or one entry the loop does not run and the display
            // ends up empty.
            string eqmlStr = "";
            //删除函数的最后一项
            //向删除的容器中添加表达式
            for (int i = 0; i < EqmlExpress.Count - 1; i++)
            {
                eqmlStr += EqmlExpress[i];
            }
            Eqml.pub_LoadXML("<math xmlns=\"http://www.w3.org/1998/Math/MathML\"></math>");
            FunGraphEditHelper.InsertCharToEqml(Eqml, eqmlStr);
            if (EqmlExpress.Count > 0)
            {
                // The removal can drop two entries. With 3 entries, one removal gives 2, and since
                // 2 > 1 a second removal leaves 1. With 2 entries, one removal leaves 1, then the
                // else branch clears to 0.
                EqmlExpress.RemoveAt(EqmlExpress.Count - 1);
            }

            //如果数字超过2,则最后输入的为g(x)的写法
            if (EqmlExpress.Count > 1)
            {
                EqmlExpress.RemoveAt(EqmlExpress.Count - 1);
            }
            else
            {
                EqmlExpress.Clear();
            }

            //删除C#字符串表达式
            if (_cSharpMathExpressCollection.Count > 1)
            {
                _cSharpMathExpressCollection.RemoveAt(_cSharpMathExpressCollection.Count - 1);
            }
            else
            {
                _cSharpMathExpressCollection.Clear();
            }

        }

        /// <summary>
        /// 切换按钮切换进阶键盘和基础键盘显示的方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchBtnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //当普通键盘显露的时候
            if (SimpleFunctionGrid.Visibility == Visibility.Visible)
            {
                //向上滚，显示高级键盘
                SimpleFunctionGrid.Visibility = Visibility.Collapsed;
                AdvancedFunctionGrid.Visibility = Visibility.Visible;

                // If sender is not a Button, the grids still switch but no Tag is updated.
                var sw = sender as Button;

                if (sw != null)
                {
                    sw.Tag = "1";
                }

            }
            else
            {
                //向下收，就可以返回到普通键盘
                SimpleFunctionGrid.Visibility = Visibility.Visible;
                AdvancedFunctionGrid.Visibility = Visibility.Collapsed;
                var sw = (sender as Button);
                if (sw != null)
                {
                    sw.Tag = "0";
                }
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 获得Tag对应的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private String GetButtonContent(Object sender)
        {
            var button = sender as Button;
            // Each handler identifies the pressed key by its Tag text. The result is null when
            // sender is not a Button.
            return button?.Tag.ToString();
        }
        #endregion
    }

}
