/*
 * Decodes image files at a reduced pixel size for display and keeps the decoded bitmaps in a pool
 * keyed by file name and pixel size. The pool holds only weak references, so the garbage collector
 * can still reclaim bitmaps nobody uses. GetImage reads the natural size, taking it from a cache
 * filled on earlier misses or else from the file header. It then limits the requested size to that
 * natural size, reuses or decodes the bitmap, and crops it when the viewbox is not the whole
 * image. Clear empties the bitmap pool but leaves the natural-size cache.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Sytazo.Paint.Images
{
    internal class BitmapCachePool
    {
        /// <summary>
        /// Opening with FileShare.Read lets other readers keep the file open. DelayCreation with no
        /// caching reads only what is needed for the first frame's pixel size, and the stream is
        /// closed before the method returns.
        /// </summary>
        internal Size GetImageSize(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BitmapDecoder bitmapDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                return new Size(bitmapDecoder.Frames[0].PixelWidth, bitmapDecoder.Frames[0].PixelHeight);
            }
        }

        /// <summary>
        /// viewbox is relative to the image, so (0,0,1,1) means the whole image. Example:
        /// limitedSize 200x100 and viewbox (0,0,0.5,0.5) give 400x200 at first; against a natural
        /// size of 300x300 this becomes 300x200.
        /// </summary>
        internal (BitmapSource, Size, Size) GetImage(FileSystemInfo file, Size limitedSize, Rect viewbox, WhenForceNaturalCallback forceNatural = null)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            var fileName = file.FullName;
            var naturalSize = GetImageSizeFromCache(fileName) ?? GetImageSize(fileName);
            // Dividing by the viewbox size enlarges the target, so that only the visible part
            // fills limitedSize.
            var actualSize = limitedSize.ToScaledSize(1 / viewbox.Width, 1 / viewbox.Height);
            actualSize = new Size(Math.Min(actualSize.Width, naturalSize.Width), Math.Min(actualSize.Height, naturalSize.Height));
            // The callback can replace the reduced size with the full natural size.
            if (forceNatural != null && forceNatural(naturalSize, actualSize))
            {
                actualSize = naturalSize;
            }
            var width = (int)Math.Round(actualSize.Width);
            var height = (int)Math.Round(actualSize.Height);
            // Together with the lines below, this only lifts widths and heights under 1 up to 1.
            // For example, 0 becomes 1, 5 stays 5 and 20 stays 20.
            var minWidth = Math.Min(10, width);
            var minHeight = Math.Min(10, height);
            minWidth = Math.Max(minWidth, 1); //根据算法算出来的图片实际高度可能会为0
            minHeight = Math.Max(minHeight, 1);
            width = Math.Max(width, minWidth);
            height = Math.Max(height, minHeight);
            BitmapSource bitmap = null;
            WeakReference<BitmapSource> bitmapReference;
            // A hit needs both the key and a target that is still alive. A bitmap that has been
            // collected counts as a miss and is decoded again.
            var pooled = _bitmapPool.TryGetValue((fileName, width, height), out bitmapReference) && bitmapReference.TryGetTarget(out bitmap);
            var returnBitmap = pooled ? bitmap : CreateImage(fileName, width, height);
            // On a miss, dead entries are pruned before the new one is stored, so keys of
            // collected bitmaps don't pile up. The natural size is written to its cache only here.
            if (!pooled)
            {
                ClearInvalidItemsInPool();
                _bitmapPool[(fileName, width, height)] = new WeakReference<BitmapSource>(returnBitmap);
                _naturalSizeCache[fileName] = naturalSize;
            }
            // The pool keeps the uncropped bitmap, and each call makes a new crop. Example:
            // natural 300x300, decoded 300x200, viewbox (0,0,0.5,0.5) gives absolute
            // (0,0,150,150), which is scaled by (1, 0.667) to (0,0,150,100).
            if (viewbox != new Rect(0, 0, 1, 1))
            {
                viewbox = viewbox.ToAbsoluteViewbox(naturalSize);
                returnBitmap = Crop(returnBitmap, viewbox.ToScaledRect(actualSize.Width / naturalSize.Width, actualSize.Height / naturalSize.Height).ToInt32Rect());
            }
            return (returnBitmap, naturalSize, actualSize);
        }

        internal void Clear()
        {
            _bitmapPool.Clear();
        }

        internal delegate bool WhenForceNaturalCallback(Size naturalSize, Size actualSize);

        /// <summary>
        /// Because the values are weak references, an entry never keeps its bitmap alive.
        /// </summary>
        private readonly ConcurrentDictionary<(string fileName, int width, int height), WeakReference<BitmapSource>> _bitmapPool
            = new ConcurrentDictionary<(string, int, int), WeakReference<BitmapSource>>();
        /// <summary>
        /// Keyed by full path. The shown code never removes entries, not even in Clear.
        /// </summary>
        private readonly ConcurrentDictionary<string, Size> _naturalSizeCache = new ConcurrentDictionary<string, Size>();

        private Size? GetImageSizeFromCache(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            return _naturalSizeCache.TryGetValue(fileName, out var size) ? size : (Size?)null;
        }

        private void ClearInvalidItemsInPool()
        {
            //先获取失效的列表，再加锁清除，避免长期上锁。
            var garbageCollecedItems = new System.Collections.Generic.List<(string fileName, int width, int height)>();
            // Enumerating a ConcurrentDictionary while other threads write to it does not throw. A
            // key that another thread has already removed just makes TryRemove return false.
            foreach (var item in _bitmapPool)
            {
                //该位图无人问津，被CLR垃圾回收。因为该池子持有弱引用，所以不影响CLR垃圾回收。
                if (!item.Value.TryGetTarget(out var _))
                {
                    garbageCollecedItems.Add(item.Key);
                }
            }
            lock (_bitmapPool)
            {
                foreach (var i in garbageCollecedItems)
                {
                    _bitmapPool.TryRemove(i, out var __);
                }
            }
        }

        /// <summary>
        /// Setting both DecodePixelWidth and DecodePixelHeight decodes to exactly width x height.
        /// OnLoad reads the whole file during EndInit, and Freeze makes the bitmap usable from
        /// other threads.
        /// </summary>
        private BitmapImage CreateImage(string fileName, int width, int height)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }
            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width));
            }
            if (height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height));
            }
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmapImage.UriSource = new Uri(fileName, UriKind.Absolute);
            bitmapImage.DecodePixelWidth = width;
            bitmapImage.DecodePixelHeight = height;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// Clamps the rectangle into the bitmap. Example: a 100x80 bitmap with (90,-5,30,20) gives
        /// X 90, Y 0, width min(120,100)-90 = 10 and height 20. If nothing is left, the whole
        /// bitmap is used.
        /// </summary>
        internal static CroppedBitmap Crop(BitmapSource bitmap, Int32Rect viewbox)
        {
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
                viewbox = new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight);
            }
            var cropped = new CroppedBitmap(bitmap, viewbox);
            cropped.Freeze();
            return cropped;
        }
    }
}
