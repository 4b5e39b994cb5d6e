/*
 * Shows text as a board element by placing a TextBlock inside an ElementViewbox, which is added as
 * the element's child.
 */
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;

namespace Sytazo.Paint.Shell
{
    public class TextBlockElement : Element
    {
        private ElementViewbox Viewbox { get; }

        public TextBlock TextBlock { get; }

        public TextBlockElement(string str)
        {
            this.Viewbox = new ElementViewbox();
            this.TextBlock = new TextBlock { Text = str };
            this.Viewbox.Child = TextBlock;
            this.Children.Add(this.Viewbox);
        }
    }
}
