/*
 * Code-behind for the pen color picker. Every ImageButton in ColorChooseGrid is collected, given
 * the shared click handler and tracked by its string Tag, where "1" marks the chosen color and "0"
 * the rest. Construction resets all buttons and marks ColorRedBtn as chosen; a click clears the
 * others before marking the clicked button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Sytazo.Windows.Controls;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// PenSetControl.xaml 的交互逻辑
    /// </summary>
    public partial class PenSetControl : UserControl
    {
        /// <summary>
        /// Names of the seven color buttons, checked against names to decide which buttons a click
        /// clears.
        /// </summary>
        private readonly List<string> _modeBtnList = new List<string>();
        private readonly List<ImageButton> _allImgBtnList;
        private readonly List<ImageButton> _modeImgBtnList;

        public PenSetControl()
        {
            InitializeComponent();
            _allImgBtnList = new List<ImageButton>();
            _modeImgBtnList = new List<ImageButton>();
            GetImgBtn(ColorChooseGrid);
            BtnStatueInit();
        }

        private void GetImgBtn(Panel panelcontrol)
        {
            foreach (var element in panelcontrol.Children)
            {
                // Every child of ColorChooseGrid must be an ImageButton, or the cast throws.
                _allImgBtnList.Add((ImageButton)element);
            }
            _modeBtnList.Add("ColorWhiteBtn"); //白色标签
            _modeBtnList.Add("ColorBlackBtn"); //黑色标签
            _modeBtnList.Add("ColorBlueBtn"); //蓝色标签
            _modeBtnList.Add("ColorPurpleBtn"); //紫色标签
            _modeBtnList.Add("ColorGreenBtn"); //绿色标签
            _modeBtnList.Add("ColorYellowBtn"); //黄色标签
            _modeBtnList.Add("ColorRedBtn"); //红色标签
            _modeImgBtnList.Add(ColorWhiteBtn);
            _modeImgBtnList.Add(ColorBlackBtn);
            _modeImgBtnList.Add(ColorBlueBtn);
            _modeImgBtnList.Add(ColorPurpleBtn);
            _modeImgBtnList.Add(ColorGreenBtn);
            _modeImgBtnList.Add(ColorYellowBtn);
            _modeImgBtnList.Add(ColorRedBtn);
        }

        /// <summary>
        /// 初始化按钮状态
        /// </summary>
        public void BtnStatueInit()
        {
            SetImgBtnInitStyle();
            SetImgBtnTemplate();
        }

        /// <summary>
        /// 设置图片按钮初始状态的样式，特别在第二次或更多次打开时，要保证除了当前打开按钮，其他的均为初始打开状态
        /// </summary>
        public void SetImgBtnInitStyle()
        {
            if (_allImgBtnList != null && _allImgBtnList.Count > 0)
                foreach (var imageBtn in _allImgBtnList)
                {
                    imageBtn.Tag = "0";
                }
            // Red becomes the chosen color after each reset, including when this method is called
            // again.
            ColorRedBtn.Tag = "1";
        }

        /// <summary>
        /// 设置某一种图片按钮样式
        /// </summary>
        /// <param name="currentImgBtn"></param>
        private void SetImgBtnInitStyle(string currentImgBtn)
        {
            if (_modeImgBtnList != null && _modeImgBtnList.Count > 0)
                foreach (ImageButton imageBtn in _allImgBtnList)
                {
                    // A button is cleared when it is not a listed color, when its Tag is not "1",
                    // or when the clicked name is a listed color. A click on ColorBlueBtn
                    // therefore clears every button, and only a click on an unlisted button leaves
                    // an existing "1" in place. Tag must be non-null here, which the constructor's
                    // reset ensures.
                    if (!_modeBtnList.Contains(imageBtn.Name) || (string.CompareOrdinal(imageBtn.Tag.ToString(), "1")) != 0 ||
                        _modeBtnList.Contains(currentImgBtn))
                        imageBtn.Tag = "0";
                }
        }

        /// <summary>
        /// 设置所有图片按钮的模板
        /// </summary>
        private void SetImgBtnTemplate()
        {
            foreach (var item in _allImgBtnList)
            {
                // Remove-then-add keeps a single subscription if BtnStatueInit runs again; true
                // lets the handler see clicks already marked handled.
                item.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(SelectImgBtn_Click));
                item.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(SelectImgBtn_Click), true);
            }
        }

        /// <summary>
        /// 选中图片按钮时的动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectImgBtn_Click(object sender, RoutedEventArgs e)
        {
            Mouse.Capture(((ImageButton)sender));
            var item = (ImageButton)sender;
            if (item != null)
            {
                // Clearing comes before marking, so after a color click only the clicked button is
                // at "1".
                SetImgBtnInitStyle(item.Name);
                item.Tag = "1";
            }
            Mouse.Capture(null);
        }
    }
}
