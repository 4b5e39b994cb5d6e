/*
 * Starts translation animations on UI elements, each in its own new Storyboard, using timelines
 * from AnimationBuilder. The non-Force X and Y methods first read the element's current
 * translation through GetTranslateTransformX or GetTranslateTransformY. They skip the animation
 * when that value is within 0.01 of the target, while the Force variants always run. The overloads
 * differ in how completion is reported: not at all, through an Action, or through an EventHandler
 * attached to Storyboard.Completed before Begin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.DordaVan.Motion
{
    public static class MotionExtensions
    {

        public static void StartMotions(IEnumerable<Timeline> animations)
        {
            // All timelines go into one storyboard, so they start together; each must already
            // carry its target, as AnimationBuilder's timelines do.
            Storyboard storyboard = new();
            foreach (Timeline animation in animations)
            {
                storyboard.Children.Add(animation);
            }
            storyboard.Begin();
        }

        public static void StartTranslateX(this UIElement target, TimeSpan timeSpan, double to, double? from = null)
        {
            // 因为结束动画之后，会让控件脱离布局区域。此时无法通过设置该控件的  RenderTransform 获取当前位置了。
            // 此时任何对该控件 TranslateTransformX 的修改都是错误的。很难通过布局计算并存储实际控件位置，所以用改解决方案。
            if (Math.Abs(target.GetTranslateTransformX() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateXAnimation(target, timeSpan, to, @from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Begin();
        }

        public static void StartTranslateXForce(this UIElement target, TimeSpan timeSpan, double to, double? from = null)
        {
            // There is no position check, so the animation runs even if the element is already at
            // to, for example to replay it from a given from value.
            Timeline animation = AnimationBuilder.GetTranslateXAnimation(target, timeSpan, to, @from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Begin();
        }


        public static void StartTranslateX(this UIElement target, TimeSpan timeSpan, Action action, double to, double? from = null)
        {
            // Skipping here also means action is never called, so callers cannot rely on it for
            // follow-up work when the element is already in place.
            if (Math.Abs(target.GetTranslateTransformX() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateXAnimation(target, timeSpan, to, @from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            // Completed is attached before Begin, so the handler is in place for this run.
            sb.Completed += (s,e) =>
            {
                action.Invoke();
            };
            sb.Begin();
        }

        public static void StartTranslateXForce(this UIElement target, TimeSpan timeSpan, Action action, double to, double? from = null)
        {
            // The action runs after every call, because this animation is never skipped.
            Timeline animation = AnimationBuilder.GetTranslateXAnimation(target, timeSpan, to, from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Completed += (s, e) =>
            {
                action.Invoke();
            };
            sb.Begin();
        }


        public static void StartTranslateX(this UIElement target, TimeSpan timeSpan, EventHandler completedHandler, double to, double? from = null)
        {
            // As with the Action overload, completedHandler is not called when the animation is
            // skipped.
            if (Math.Abs(target.GetTranslateTransformX() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateXAnimation(target, timeSpan, to, from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Completed += completedHandler;
            sb.Begin();
        }

        public static void StartTranslateY(this UIElement target, TimeSpan timeSpan,
           double to, double? from = null)
        {
            // Compares with the current Y; for example, a current value of 100 and a to of 100.005
            // differ by 0.005, so nothing runs.
            if (Math.Abs(target.GetTranslateTransformY() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateYAnimation(target, timeSpan, to, from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Begin();
        }

        public static void StartTranslateY(this UIElement target, TimeSpan timeSpan, Action action,
            double to, double? from = null)
        {
            // When skipped, action is never called.
            if (Math.Abs(target.GetTranslateTransformY() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateYAnimation(target, timeSpan, to, from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Completed += (s, e) =>
            {
                action.Invoke();
            };
            sb.Begin();
        }

        public static void StartTranslateY(this UIElement target, TimeSpan timeSpan, EventHandler completedHandler,
            double to, double? from = null)
        {
            // When skipped, completedHandler is never attached or called.
            if (Math.Abs(target.GetTranslateTransformY() - to) < 0.01)
            {
                return;
            }

            Timeline animation = AnimationBuilder.GetTranslateYAnimation(target, timeSpan, to, from);

            Storyboard sb = new();
            sb.Children.Add(animation);
            sb.Completed += completedHandler;
            sb.Begin();
        }

        /// <summary>
        /// The value read is the transform's effective value, so during an animation it reflects
        /// the position reached so far.
        /// </summary>
        public static double GetTranslateTransformX(this UIElement uiElement)
        {
            // An element without a TranslateTransform reads as 0, so the non-Force methods skip
            // animating it to 0.
            return GetTranslateTransform(uiElement)?.X ?? 0.0;
        }

        public static double GetTranslateTransformY(this UIElement uiElement)
        {
            return GetTranslateTransform(uiElement)?.Y ?? 0.0;
        }

        /// <summary>
        /// Returns the first TranslateTransform in a TransformGroup, or the RenderTransform itself
        /// if it is one, and otherwise null. In groups built by AnimationBuilder the first
        /// TranslateTransform is child 3, the same one the animations target.
        /// </summary>
        private static TranslateTransform? GetTranslateTransform(UIElement uiElement)
        {
            TranslateTransform? transform = null;
            if (uiElement.RenderTransform is TransformGroup transformGroup)
            {
                for (int i = 0; i < transformGroup.Children.Count; i++)
                {
                    if (transformGroup.Children[i] is TranslateTransform temp)
                    {
                        transform = temp;
                        break;
                    }
                }
            }
            else if (uiElement.RenderTransform is TranslateTransform scaleTransform)
            {
                transform = scaleTransform;
            }

            return transform;
        }
    }
}
