/*
 * Extension methods that manage a TextPlaceholderAdorner for an element in the adorner layer of
 * the Slide that contains it. Each method finds the layer through GetAdornerLayer. Each does
 * nothing, or returns null, when the element has no slide, the slide has no adorner layer, or the
 * element has no adorners. Attaching removes any existing placeholder adorners and adds the new
 * one collapsed, so it stays hidden until ShowPlaceholder makes it visible. A null element raises
 * NullReferenceException.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint
{
    public static class TextPlaceholderAdornerExtensions
    {
        /// <summary>
        /// 为 <paramref name="element"/> 添加占位符 <paramref name="adorner"/>
        /// </summary>
        public static void AttatchPlaceholderAdorner(this Element element , TextPlaceholderAdorner adorner)
        {
            if (element is null)
            {
                throw new NullReferenceException(nameof(element));
            }
            var layer = GetAdornerLayer(element);
            if (layer is null)
            {
                return;
            }
            var adorners = layer.GetAdorners(element);
            // GetAdorners returns null when the element has no adorners, and otherwise an array,
            // so removing from the layer inside the loop doesn't change the sequence being
            // enumerated.
            if (adorners != null && adorners.Any() && adorners.OfType<TextPlaceholderAdorner>().Any())
            {
                foreach (var a in adorners.OfType<TextPlaceholderAdorner>())
                {
                    layer.Remove(a);
                }
            }

            adorner.Visibility = Visibility.Collapsed;
            layer.Add(adorner);
        }

        /// <summary>
        /// 移除 <paramref name="element"/> 中的 <see cref="TextPlaceholderAdorner"/> 
        /// </summary>
        public static void RemovePlaceholderAdorner(this Element element)
        {

            if (element is null)
            {
                throw new NullReferenceException(nameof(element));
            }
            var layer = GetAdornerLayer(element);
            var adorners = layer?.GetAdorners(element);
            if (adorners != null && adorners.Any() && adorners.OfType<TextPlaceholderAdorner>().Any())
            {
                foreach (var a in adorners.OfType<TextPlaceholderAdorner>())
                {
                    layer.Remove(a);
                }
            }
        }

        private static AdornerLayer GetAdornerLayer(Element element)
        {
            Slide slide = Slide.GetSlide(element);
            if (slide is null)
            {
                return null;
            }
            // AdornerLayer.GetAdornerLayer searches upward from the slide and returns null if it
            // finds no layer.
            return AdornerLayer.GetAdornerLayer(slide);
        }

        /// <summary>
        /// 隐藏 <paramref name="element"/> 中的 <see cref="TextPlaceholderAdorner"/> 
        /// </summary>
        public static void HidePlaceholder(this Element element)
        {
            if (element is null)
            {
                throw new NullReferenceException(nameof(element));
            }
            var adorners = GetAdornerLayer(element)?.GetAdorners(element);
            if (adorners != null)
            {
                foreach (var a in adorners.OfType<TextPlaceholderAdorner>())
                {
                    a.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// 显示 <paramref name="element"/> 中的 <see cref="TextPlaceholderAdorner"/> 
        /// </summary>
        public static void ShowPlaceholder(this Element element)
        {
            if (element is null)
            {
                throw new NullReferenceException(nameof(element));
            }
            var adorners = GetAdornerLayer(element)?.GetAdorners(element);
            if (adorners != null)
            {
                foreach (var a in adorners.OfType<TextPlaceholderAdorner>())
                {
                    a.Visibility = Visibility.Visible;
                    // Showing also turns the dotted border back on; HidePlaceholder leaves the
                    // border setting as it is.
                    a.UpdateDotBorderVisibility(true);
                }
            }
        }

        /// <summary>
        /// 获取 <paramref name="element"/> 中的 <see cref="TextPlaceholderAdorner"/> 
        /// </summary>
        public static TextPlaceholderAdorner GetTextPlaceholder(this Element element)
        {
            if (element is null)
            {
                throw new NullReferenceException("textElement");
            }
            var adorners = GetAdornerLayer(element)?.GetAdorners(element);
            if (adorners == null)
            {
                return null;
            }
            // If several placeholder adorners exist, the first one GetAdorners lists is returned.
            return adorners.OfType<TextPlaceholderAdorner>().FirstOrDefault();
        }
    }
}
