/*
 * Loads image files as frozen WPF bitmaps decoded at a reduced pixel size, and keeps them in a
 * weak cache keyed by path and decode size, so a repeat request reuses a bitmap while it is still
 * alive elsewhere. GetImage first finds the natural size, from the size cache or by opening a
 * decoder on the file. It then derives and clamps the decode size, looks in the pool and decodes
 * on a miss, pruning dead entries before storing. Last, it crops to the viewbox. Natural sizes are
 * stored only on a pool miss, and Clear does not empty them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media
{
    /// <summary>
    /// 位图缓存器。
    /// </summary>
    internal class BitmapCachePool
    {
        /// <summary>
        /// Key is full path, decode width and decode height. A weak reference lets the garbage
        /// collector reclaim bitmaps nothing else holds, so an entry may exist with a dead Target.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<string, int, int>, WeakReference> _bitmapPool = new ConcurrentDictionary<Tuple<string, int, int>, WeakReference>();
        /// <summary>
        /// Holds natural pixel sizes strongly, one per path, and outlives Clear.
        /// </summary>
        private readonly ConcurrentDictionary<string, Size> _naturalSizeCache = new ConcurrentDictionary<string, Size>();

        /// <summary>
        /// 获取指定位图文件的尺寸。
        /// </summary>
        /// <param name="fileName">指定文件名称。</param>
        /// <returns>返回指定文件的尺寸。</returns>
        internal Size GetImageSize(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The decoder is used only to read the first frame's pixel dimensions while the
                // stream is still open.
                var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                return new Size(decoder.Frames[0].PixelWidth, decoder.Frames[0].PixelHeight);
            }
        }

        /// <summary>
        /// 控制是否强制使用原始尺寸的回调。
        /// </summary>
        /// <param name="naturalSize">原始尺寸。</param>
        /// <param name="actualSize">实际尺寸。</param>
        /// <returns>若为 true，则强制使用原始尺寸。</returns>
        internal delegate bool WhenForceNaturalCallback(Size naturalSize, Size actualSize);

        /// <summary>
        /// 获取指定位图文件的图片。
        /// </summary>
        /// <param name="file">文件信息。</param>
        /// <param name="limitedSize">指定位图文件的限制尺寸。</param>
        /// <param name="viewbox">指定视口。</param>
        /// <param name="forceNatural">当位图实际尺寸即将大于原始尺寸时被调用，用于强制使用原始尺寸。</param>
        /// <returns>返回结果。</returns>
        internal Tuple<BitmapSource, Size, Size> GetImage(FileSystemInfo file, Size limitedSize, Rect viewbox, WhenForceNaturalCallback forceNatural = null)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            var fileName = file.FullName;

            // 获取文件
            BitmapSource originalBitmap = null;

            // 获取文件的原始尺寸
            var naturalSizeNullable = GetImageSizeFromCache(fileName);
            var naturalSize = naturalSizeNullable.HasValue ? naturalSizeNullable.Value : GetImageSize(fileName);

            // 获取文件的实际尺寸
            var actualSize = limitedSize.ToScaledSize(1 / viewbox.Width, 1 / viewbox.Height);
            // Each dimension is capped at the natural size on its own, so the aspect ratio can
            // change. For example, 400x200 against natural 300x1000 gives 300x200.
            actualSize = new Size(Math.Min(actualSize.Width, naturalSize.Width), Math.Min(actualSize.Height, naturalSize.Height));

            // 应用强制使用原始尺寸的回调
            if (forceNatural != null && forceNatural(naturalSize, actualSize))
            {
                // The callback receives the already capped size.
                actualSize = naturalSize;
            }

            // 对实际尺寸进行纠正
            var width = (int)Math.Round(actualSize.Width);
            var height = (int)Math.Round(actualSize.Height);
            // Net effect of these four steps is only a floor of 1, so CreateImage's positive
            // checks pass. For example, 0.4 rounds to 0 and gives fix 1, so the width becomes 1,
            // while 5 stays 5. actualSize is not updated, so the crop scale below uses the
            // unrounded size.
            var actualWidthFix = Math.Min(10, width);
            var actualHeightFix = Math.Min(10, height);
            actualWidthFix = Math.Max(actualWidthFix, 1);
            actualHeightFix = Math.Max(actualHeightFix, 1);
            width = Math.Max(width, actualWidthFix);
            height = Math.Max(height, actualHeightFix);

            // 尝试从缓存池获取。
            WeakReference weakReference;
            // A key may be present whose bitmap has already been collected, so a hit also needs a
            // live Target.
            var isInPool = _bitmapPool.TryGetValue(Tuple.Create(fileName, width, height), out weakReference);
            var cachedBitmap = (weakReference != null ? weakReference.Target : null) as BitmapSource;
            if (cachedBitmap != null)
            {
                originalBitmap = cachedBitmap;
            }

            // 若未命中
            // 则加载图片，使用指定尺寸，并加入缓存池。
            var isHit = isInPool && originalBitmap != null;
            var newBitmap = isHit ? originalBitmap : CreateImage(fileName, width, height);
            // Two threads can both miss on the same key and both decode, and the later write
            // replaces the earlier entry.
            if (!isHit)
            {
                // 清除无效数据。
                ClearInvalidItemsInPool();

                // 添加新的缓存。
                _bitmapPool[Tuple.Create(fileName, width, height)] = new WeakReference(newBitmap);
                _naturalSizeCache[fileName] = naturalSize;
            }

            // 裁切位图并返回
            if (viewbox != new Rect(0, 0, 1, 1))
            {
                // The viewbox becomes a rectangle in natural pixels, then is scaled by
                // actual/natural into decode pixels. For example, natural width 1000 and actual
                // width 250 give a factor of 0.25.
                viewbox = viewbox.ToAbsoluteViewbox(naturalSize);
                newBitmap = Crop(newBitmap, viewbox.ToScaledRect(actualSize.Width / naturalSize.Width, actualSize.Height / naturalSize.Height).ToInt32Rect());
            }

            // 返回。
            return Tuple.Create(newBitmap, naturalSize, actualSize);
        }

        /// <summary>
        /// 清除位图缓存。
        /// </summary>
        internal void Clear()
        {
            // Only the bitmap pool is emptied, not the natural-size cache.
            _bitmapPool.Clear();
        }

        /// <summary>
        /// 从缓存池中尝试获取数据。
        /// </summary>
        /// <param name="fileName">文件全名。</param>
        /// <returns>返回获取结果。</returns>
        private Size? GetImageSizeFromCache(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            Size naturalSize;
            if (_naturalSizeCache.TryGetValue(fileName, out naturalSize))
            {
                return naturalSize;
            }

            return null;
        }

        /// <summary>
        /// 清除池中的无效内容。
        /// </summary>
        private void ClearInvalidItemsInPool()
        {
            var invalidItems = new List<Tuple<string, int, int>>();
            // Enumerating a ConcurrentDictionary does not throw when other threads change it,
            // though the snapshot may be stale.
            foreach (var item in _bitmapPool)
            {
                if (!(item.Value?.Target is BitmapSource))
                {
                    invalidItems.Add(item.Key);
                }
            }

            // The lock only serializes callers of this method; other writers to the pool do not
            // take it.
            lock (_bitmapPool)
            {
                foreach (var key in invalidItems)
                {
                    WeakReference weakReference;
                    _bitmapPool.TryRemove(key, out weakReference);
                }
            }
        }

        /// <summary>
        /// 创建图像。
        /// </summary>
        /// <param name="fileName">文件名。</param>
        /// <param name="width">图像的宽度。</param>
        /// <param name="height">图像的高度。</param>
        /// <returns>返回创建的图像。</returns>
        private BitmapImage CreateImage(string fileName, int width, int height)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards,
            // and Freeze lets the bitmap be shared across threads.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmap.UriSource = new Uri(fileName, UriKind.Absolute);
            // Setting both decode dimensions stretches the image to exactly width x height instead
            // of keeping its aspect ratio.
            bitmap.DecodePixelWidth = width;
            bitmap.DecodePixelHeight = height;
            bitmap.EndInit();
            bitmap.Freeze();

            return bitmap;
        }

        /// <summary>
        /// 剪裁指定的位图。
        /// </summary>
        /// <param name="bitmap">指定位图。</param>
        /// <param name="viewbox">指定裁剪矩形范围。</param>
        /// <returns>返回裁剪后的位图。</returns>
        internal static CroppedBitmap Crop(BitmapSource bitmap, Int32Rect viewbox)
        {
            // Clamps the rectangle to the bitmap bounds. For example, a 100x80 bitmap with X=-10,
            // Y=70, W=50, H=30 becomes X=0, Y=70, W=50, H=10.
            viewbox.X = Math.Max(viewbox.X, 0);
            viewbox.Y = Math.Max(viewbox.Y, 0);
            viewbox.X = Math.Min(viewbox.X, bitmap.PixelWidth);
            viewbox.Y = Math.Min(viewbox.Y, bitmap.PixelHeight);
            viewbox.Width = Math.Max(viewbox.Width, 0);
            viewbox.Height = Math.Max(viewbox.Height, 0);
            viewbox.Width = Math.Min(viewbox.X + viewbox.Width, bitmap.PixelWidth) - viewbox.X;
            viewbox.Height = Math.Min(viewbox.Y + viewbox.Height, bitmap.PixelHeight) - viewbox.Y;
            if (viewbox.Width <= 0 || viewbox.Height <= 0)
            {
                // An empty or fully outside rectangle falls back to the whole bitmap instead of
                // producing an empty crop.
                viewbox = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
            }

            var croppedBitmap = new CroppedBitmap(bitmap, viewbox);
            croppedBitmap.Freeze();
            return croppedBitmap;
        }
    }
}
