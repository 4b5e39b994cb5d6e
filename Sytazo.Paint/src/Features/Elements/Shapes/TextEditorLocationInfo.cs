/*
 * Computes where a shape's text editor goes and how wide its text may run before wrapping, and
 * refreshes this through Update when the shape's size changes. In customized mode, width scales
 * with the shape by a ratio fixed at construction and the margins stay as given. Otherwise, a
 * setter delegate returns width and margins in a TextEditorLocationInfoSetResult, defaulting to
 * ShapeBase.DefaultUpdateTextEditorLocationInfo. Both width setters clamp negative values to zero.
 */
using System;
using System.Windows;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// Carries a setter's output; the Width setter clamps negative values, so a setter returning
    /// -10 yields 0.
    /// </summary>
    public struct TextEditorLocationInfoSetResult
    {
        private double width;
        public double Width
        {
            readonly get { return width; }
            set { width = Math.Max(value, 0); }
        }

        private Thickness containerMargin;
        public Thickness ContainerMargin
        {
            readonly get { return containerMargin; }
            set { containerMargin = value; }
        }

        private Thickness margin;
        public Thickness Margin
        {
            readonly get { return margin; }
            set { margin = value; }
        }
    }

    /// <summary>
    /// 文本控件定位信息
    /// </summary>
    public class TextEditorLocationInfo
    {
        /// <summary>
        /// A single delegate instance is shared by every object that uses the default.
        /// </summary>
        private static readonly TextEditorLocationInfoSetter DefaultTextEditorLocationInfoUpdater =
            new TextEditorLocationInfoSetter(ShapeBase.DefaultUpdateTextEditorLocationInfo);

        /// <summary>
        /// 文本控件定位信息是否定制
        /// </summary>
        private readonly bool isTextLocationCustomize = false;

        /// <summary>
        /// 文本控件定位信息是否定制
        /// </summary>
        public bool IsTextLocationCustomize
        {
            get => isTextLocationCustomize;
        }

        /// <summary>
        /// 文本最小宽度（以像素为单位）
        /// </summary>
        internal const double MinTextWidth = 0;

        /// <summary>
        /// 定制时文本宽度与元素宽度的比例
        /// </summary>
        private readonly double widthFactor;

        /// <summary>
        /// 文本宽度（只有内容超出此宽度才换行）
        /// </summary>
        private double width;

        /// <summary>
        /// 文本宽度（只有内容超出此宽度才换行）
        /// </summary>
        public double Width
        {
            get => width;
            // Clamped to MinTextWidth, so -5 is stored as 0.
            private set { width = Math.Max(value, MinTextWidth); }
        }

        /// <summary>
        /// 整个形状的容器的外边距
        /// </summary>
        private Thickness containerMargin;

        /// <summary>
        /// 整个形状的容器的外边距
        /// </summary>
        public Thickness ContainerMargin
        {
            get => containerMargin;
            set => containerMargin = value;
        }

        /// <summary>
        /// 文本控件的渲染位置的外边距
        /// </summary>
        private Thickness margin;

        /// <summary>
        /// 文本控件的渲染位置的外边距
        /// </summary>
        public Thickness Margin
        {
            get => margin;
            set => margin = value;
        }

        /// <summary>
        /// 创建文本控件定位信息
        /// </summary>
        public TextEditorLocationInfo()
        {
            // Margins start at zero until the first Update replaces them.
            ContainerMargin = new Thickness(0);
            Margin = new Thickness(0);
            textEditorLocationInfoSetter = DefaultTextEditorLocationInfoUpdater;
        }

        /// <summary>
        /// 使用文本控件定位信息设置器创建文本控件定位信息
        /// </summary>
        public TextEditorLocationInfo(TextEditorLocationInfoSetter setter)
        {
            // The setter must not be null, since Update invokes it without a check.
            textEditorLocationInfoSetter = setter;

            ContainerMargin = new Thickness(0);
            Margin = new Thickness(0);
        }

        /// <summary>
        /// 定制的文本控件定位信息
        /// </summary>
        /// <param name="elementSize">被编辑元素的大小</param>
        /// <param name="width">文本宽度（只有内容超出此宽度才换行）</param>
        /// <param name="margin">文本控件的渲染位置的外边距</param>
        /// <param name="containerMargin">容器的外边距</param>
        public TextEditorLocationInfo(Size elementSize, double width, Thickness margin, Thickness containerMargin)
        {
            isTextLocationCustomize = true;

            Width = width;
            // Uses the unclamped argument: an element width of 200 and a text width of 150 give
            // 0.75, so a later Update at width 400 yields 300. elementSize.Width must be nonzero
            // for the ratio to be finite.
            widthFactor = width / elementSize.Width;

            Margin = margin;
            ContainerMargin = containerMargin;
            textEditorLocationInfoSetter = DefaultTextEditorLocationInfoUpdater;
        }

        /// <summary>
        /// 更新控件定位信息
        /// </summary>
        /// <param name="shapeSize">文本框所属形状的大小</param>
        public void Update(Size shapeSize)
        {
            // Customized info only rescales the width; the margins keep their constructed values
            // and the setter is not called.
            if (IsTextLocationCustomize)
            {
                Width = shapeSize.Width * widthFactor;
                return;
            }

            // The result's values pass through this class's setters again, so Width is clamped a
            // second time.
            TextEditorLocationInfoSetResult result = TextEditorLocationInfoSetter(shapeSize);
            Width = result.Width;
            Margin = result.Margin;
            ContainerMargin = result.ContainerMargin;
        }

        /// <summary>
        /// 文本控件定位信息更新器
        /// </summary>
        private readonly TextEditorLocationInfoSetter textEditorLocationInfoSetter;

        /// <summary>
        /// 文本控件定位信息更新器
        /// </summary>
        private TextEditorLocationInfoSetter TextEditorLocationInfoSetter
        {
            get => textEditorLocationInfoSetter;
        }
    }
}
