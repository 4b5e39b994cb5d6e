namespace EasiNote.UI.SlideBallManagement
{
    using System.Windows.Controls;
    using Sytazo.EasiNote.Foundation.Models;
    using Sytazo.EasiNote.UI.SlideBallManagement.Views;
    using System.Windows.Media.Effects;
    using System.Windows.Media;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// 幻灯片界面的小图等等
    /// </summary>
    class SlideSnap : Border
    {
        public int PageNum { get; set; }

        // 索引
        public string SlideID { get; set; }

        /// <summary>
        /// PageNum and SlideID are copied once here, so later changes on slideItem are not
        /// reflected in them.
        /// </summary>
        public SlideSnap(SlideItem slideItem)
        {
            #region UI

            this.Background = new SolidColorBrush(Color.FromRgb(149, 196, 89));
            var vb = new VisualBrush();
            // The VisualBrush is bound to slideItem.Content, so the thumbnail paints the slide's
            // own visual rather than a copied image.
            var binding = new Binding("Content")
            {
                Source = slideItem
            };
            BindingOperations.SetBinding(vb, VisualBrush.VisualProperty, binding);
            // A slide that is not on screen (one never shown was never measured and arranged, and the brush would
            // paint it blank) is laid out here at its own size.
            if (slideItem.Content is FrameworkElement slide && VisualTreeHelper.GetParent(slide) == null)
            {
                var size = new Size(slide.Width, slide.Height);
                slide.Measure(size);
                slide.Arrange(new Rect(size));
            }
            this.Background = vb;

            #endregion

            this.PageNum = slideItem.PageNumber;
            this.SlideID = slideItem.SlideId;
            this.AllowDrop = true;
            // ShadowDepth 0 centres the shadow, giving an even glow on all sides.
            this.Effect = new DropShadowEffect()
            {
                ShadowDepth = 0,
                Color = Colors.LightGray,
                BlurRadius = 3,
            };
        }
    }
}
