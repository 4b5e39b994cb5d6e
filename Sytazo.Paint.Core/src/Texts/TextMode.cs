/*
 * Creates a new rich text element where the user presses, places it on the slide and gives it
 * focus. No element is created while any text on the slide is being transformed, or when a touch
 * lands on existing text. Subclasses set formatting before placement and add more setup after the
 * element joins the slide.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using Sytazo.Paint.Histories;
using Sytazo.Windows.Input;
using System.Linq;

namespace Sytazo.Paint.Texts
{
    public class TextMode : Mode
    {
        protected override void OnDeviceDown(DeviceEventArgs e)
        {
            // Presses are ignored while any text element is being moved or resized, so finishing a
            // transform does not also create text.
            if (CurrentSlide.Elements.OfType<RichTextElement>().Any(text => text.IsTransforming))
            {
                return;
            }
            // Only touch input checks for a text hit, so a mouse press over text still creates a
            // new element.
            if (e.IsTouch && TextModeCommonFunction.IsHitTextElement())
            {
                return;
            }

            var richTextElement = new RichTextElement();
            TextFormat(richTextElement);
            richTextElement.Translate(e.Position.X, e.Position.Y);
            // Layout is updated before the element is added and focused.
            richTextElement.UpdateLayout();
            CurrentSlide.Add(richTextElement);
            AfterAddText(richTextElement);
            richTextElement.SetFocus();
        }

        /// <summary>
        /// 文字格式
        /// </summary>
        /// <param name="richTextElement"></param>
        protected virtual void TextFormat(RichTextElement richTextElement)
        {

        }

        /// <summary>
        /// 上层添加了文本可以进行该方法设置其他属性
        /// </summary>
        /// <param name="richTextElement"></param>
        protected virtual void AfterAddText(RichTextElement richTextElement)
        {

        }
    }
}
