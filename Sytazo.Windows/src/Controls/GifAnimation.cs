/*
 * Plays an animated GIF inside a WPF Image by parsing and LZW-decoding the file's bytes itself.
 * Init copies the file into memory, checks the header, reads the logical screen descriptor and
 * starts a background thread. That thread walks the blocks through the shared cursor _offset.
 * Extension blocks set the delay, disposal and transparency for the next image. Each image block
 * is decoded into color indices, composited onto a full-size canvas built from the previous
 * frame's state (the _last fields), and posted to the dispatcher as the new Source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace Sytazo.Windows.Controls
{
    public class GifAnimation : Image
    {
        /// <summary>
        /// Holds one data sub-block; a sub-block's size byte is at most 255, so 256 bytes always
        /// fit.
        /// </summary>
        private readonly byte[] _block = new byte[256];
        /// <summary>
        /// Limit on LZW codes, since GIF codes are at most 12 bits (2^12 = 4096); sizes the prefix,
        /// suffix and pixel-stack tables.
        /// </summary>
        private static readonly int MaxStackSize = 4096;
        /// <summary>
        /// Frame delay in hundredths of a second; Delay multiplies it by 10 to get milliseconds.
        /// </summary>
        private int _delay;
        /// <summary>
        /// Bytes per canvas row: 4 bytes per Bgra32 pixel times LogicalWidth.
        /// </summary>
        private int _stride;
        private int _dispose;
        /// <summary>
        /// The play thread checks this only after drawing an image block, so stopping takes effect
        /// at a frame boundary.
        /// </summary>
        private bool _isStop;
        private bool _hasError;
        private bool _interlace;
        private byte[] _gifData;
        private int _transIndex;
        private int _frameCount;
        private int _lastDispose;
        private bool _isStaticGif;
        private bool _transparency;
        /// <summary>
        /// Read cursor into _gifData shared by every parse method; -1 means the pass reached a byte
        /// that is neither an extension nor an image introducer.
        /// </summary>
        private int _offset;
        /// <summary>
        /// Offset of the first block after the screen descriptor and global color table; looping
        /// and Play rewind _offset to it.
        /// </summary>
        private int _startOffset;
        private int _frameLeft;
        private int _frameTop;
        private int _frameWidth;
        private int _frameHeight;
        private int _backgroundIndex;
        private int _backgroundColor;
        private int _lastBackgroundColor;
        /// <summary>
        /// Either a local table or the same array as _globalColorTable.
        /// </summary>
        private int[] _activeColorTable;
        private int[] _globalColorTable;
        private int _lastFrameLeft;
        private int _lastFrameTop;
        private int _lastFrameWidth;
        private int _lastFrameHeight;
        /// <summary>
        /// LZW string table: for each code, the code of its prefix string and, in _suffix, its last
        /// byte.
        /// </summary>
        private short[] _prefix;
        private int[] _dest;
        private int[] _lastDest;
        private byte[] _suffix;
        private byte[] _pixelStack;
        /// <summary>
        /// Color indices of the current image in decode order, one byte per pixel; regrown only
        /// when a larger frame appears.
        /// </summary>
        private byte[] _pixels;
        private Thread _playThread;
        private Stopwatch _stopWatch;

        /// <summary>
        /// Starts as the logical screen width and grows if a frame is wider.
        /// </summary>
        public int LogicalWidth { get; private set; }

        public int LogicalHeight { get; private set; }

        /// <summary>
        /// Does nothing for a single-image file, a running thread or after a parse error. Once
        /// parsed, the cursor is rewound to the first block and a new thread replays from there;
        /// otherwise the header is parsed first.
        /// </summary>
        public void Play()
        {
            _isStop = false;
            if (_isStaticGif || _playThread.IsAlive || _hasError)
                return;
            if (_startOffset > 0)
            {
                _offset = _startOffset;
                _playThread = new Thread(Do) { IsBackground = true };
                _playThread.Start();
            }
            else
                ParseGif();
        }

        /// <summary>
        /// The thread exits the next time it finishes an image block, before that frame's delay;
        /// this call returns at once.
        /// </summary>
        public void Stop()
        {
            _isStop = true;
        }

        /// <summary>
        /// The file that <see cref="Init(bool)"/> and <see cref="CheckImageCount"/> read; set by <see cref="GifImage"/>.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// True once the file has been read by Init.
        /// </summary>
        public bool IsLoaded => _gifData != null;

        public void Init(bool isPlay = false) => Init(FilePath, isPlay);

        /// <summary>
        /// Counts the frames of <see cref="FilePath"/>; 0 when it cannot be read as an image.
        /// </summary>
        public int CheckImageCount()
        {
            try
            {
                // DelayCreation defers initializing frames, so the count is read without decoding
                // each frame up front.
                return BitmapDecoder.Create(new Uri(Path.GetFullPath(FilePath)), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames.Count;
            }
            catch (Exception e) when (e is IOException || e is NotSupportedException || e is ArgumentException || e is UnauthorizedAccessException)
            {
                return 0;
            }
        }

        public void Init(string filePath, bool isPlay = false)
        {
            FilePath = filePath;
            Stop();
            // Waiting for the old thread keeps two threads from moving the shared cursor and frame
            // fields at once.
            _playThread?.Join();
            InitializeProperty();
            InitializeData(filePath);
            ParseGif();
            // With isPlay false the flag stays true from Stop(), so the thread just started exits
            // after drawing the first image, leaving a still picture.
            _isStop = !isPlay;
            Unloaded += (s, e) => { Stop(); };
        }

        private void InitializeProperty()
        {
            // Fill stretches the canvas bitmap to the control; rounding and snapping keep pixel
            // edges on device pixels.
            Stretch = Stretch.Fill;
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;
        }

        private void InitializeData(string filePath)
        {
            var ms = new MemoryStream();
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                fileStream.CopyTo(ms);
                fileStream.Close();
            }

            // GetBuffer returns the stream's internal array without copying; it can be longer than
            // the file, and parsing ends at the first unrecognized block byte rather than at the
            // array length.
            _gifData = ms.GetBuffer();
        }

        private void ParseGif()
        {
            // ParseHeader throws for non-GIF data on the calling thread, before any play thread
            // exists.
            ParseHeader();
            ParseLogicalScreen();
            _startOffset = _offset;
            _stopWatch = new Stopwatch();
            _playThread = new Thread(Do) { IsBackground = true };
            _playThread.Start();
        }

        /// <summary>
        /// Extension blocks return false and lead straight to the next block. Each image block
        /// counts a frame, then the thread either exits if stopped or sleeps out the delay. At the
        /// end of a pass, a file with exactly one image stops for good and is marked static. Any
        /// other file resets the count and previous canvas, then loops from _startOffset.
        /// </summary>
        private void Do()
        {
            while (true)
            {
                if (_offset == -1)
                {
                    _isStaticGif = _frameCount == 1;
                    if (_isStaticGif)
                    {
                        _stopWatch.Stop();
                        return;
                    }

                    _frameCount = 0;
                    // Clearing the previous canvas makes each pass's first frame start blank, as
                    // on the first pass.
                    _lastDest = null;
                    _offset = _startOffset;
                }

                var isContinue = ParseBlock();
                if (!isContinue)
                    continue;
                _frameCount++;
                if (_isStop)
                {
                    _stopWatch.Stop();
                    break;
                }

                Delay();
            }
        }

        /// <summary>
        /// Subtracts the time since the last extension restarted the stopwatch, which covers
        /// decoding and drawing. Example: _delay 10 gives 100 ms; after 30 ms elapsed the thread
        /// sleeps 70 ms, after 120 ms it does not sleep.
        /// </summary>
        private void Delay()
        {
            _stopWatch.Stop();
            var delay = _delay * 10;
            var elapsedMilliseconds = _stopWatch.ElapsedMilliseconds;
            if (elapsedMilliseconds < delay)
                delay = (int)(delay - elapsedMilliseconds);
            else
                delay = 0;
            Thread.Sleep(TimeSpan.FromMilliseconds(delay));
        }

        /// <summary>
        ///     parse gif head
        /// </summary>
        private void ParseHeader()
        {
            _offset = 0;
            if (_gifData.Length < 3)
                throw new Exception("Not a proper GIF file: data is missing");

            if (Encoding.ASCII.GetString(_gifData, _offset, 3) != "GIF")
                throw new Exception("Not a proper GIF file: missing GIF header");

            // Only the three-byte signature is checked; the three version bytes are skipped,
            // leaving the cursor on the logical screen descriptor.
            _offset = 6;
        }

        /// <summary>
        ///     parse logical screen
        /// </summary>
        private void ParseLogicalScreen()
        {
            // The 7-byte descriptor holds width, height, the packed byte, the background index and
            // an aspect byte that is not read.
            LogicalWidth = BitConverter.ToUInt16(_gifData, _offset);
            LogicalHeight = BitConverter.ToUInt16(_gifData, _offset + 2);
            _stride = 4 * LogicalWidth;
            var packed = _gifData[_offset + 4];
            _backgroundIndex = _gifData[_offset + 5];
            // Bit 7 flags a global color table right after the descriptor, so the cursor must pass
            // all 7 bytes before CreateColorTable reads it.
            var hasGlobalColorTable = (packed & 128) > 0;
            _offset += 7;
            if (!hasGlobalColorTable)
                return;
            _globalColorTable = CreateColorTable(packed);
            _backgroundColor = _globalColorTable[_backgroundIndex];
        }

        /// <summary>
        ///     parse block(pg7)
        /// </summary>
        /// <returns>false is ignore block, true is graph</returns>
        private bool ParseBlock()
        {
            var flag = false;
            try
            {
                // 0x21 starts an extension and 0x2C an image descriptor; any other byte, including
                // the 0x3B trailer, ends the pass.
                switch (_gifData[_offset])
                {
                    case 0x21:
                        ParseExtension();
                        break;
                    case 0x2c:
                        ParseGraphicBlock();
                        flag = true;
                        break;
                    default:
                        _offset = -1;
                        break;
                }
            }
            catch (Exception)
            {
                // Any parse failure, such as reading past the data, stops playback and sets
                // _hasError so Play won't restart; returning true lets Do count it and exit on the
                // stop flag.
                Stop();
                _hasError = true;
                flag = true;
            }

            return flag;
        }

        private void ParseExtension()
        {
            // Each extension restarts the clock, so Delay measures from the last extension before
            // the image.
            _stopWatch.Restart();
            if (_gifData[_offset + 1] == 0xf9)
                ParseGraphicControlExtension();
            else
                ParseExtensionBlock();
        }

        /// <summary>
        ///     pg21 - pg23
        /// </summary>
        private void ParseGraphicControlExtension()
        {
            //GCE length
            var length = _gifData[_offset + 2];
            //parse block offset
            var blockOffset = _offset + length + 2 + 1;
            // After the 0x21 0xF9 bytes come a size byte (4), the packed byte, a 16-bit delay, the
            // transparent index and a zero terminator, so blockOffset lands on the terminator.
            var packed = _gifData[_offset + 3];
            _dispose = (packed & 0x1c) >> 2;
            // Disposal 0 is treated as 1, so the next frame is drawn over this one.
            if (_dispose == 0)
                _dispose = 1;
            _transparency = (packed & 1) != 0;
            _delay = BitConverter.ToUInt16(_gifData, _offset + 4);
            // Delays of 0 or 1 become 10, i.e. 100 ms.
            if (_delay <= 1)
                _delay = 10;

            _transIndex = _gifData[_offset + 6];
            // Skips sub-blocks, each a size byte plus that many bytes, up to the zero terminator,
            // then moves past it.
            while (_gifData[blockOffset] != 0)
                blockOffset = blockOffset + _gifData[blockOffset] + 1;
            blockOffset++;
            _offset = blockOffset;
        }

        private void ParseExtensionBlock()
        {
            var length = _gifData[_offset + 2];
            //parse block offset
            var blockOffset = _offset + length + 2 + 1;
            while (_gifData[blockOffset] != 0)
                blockOffset = blockOffset + _gifData[blockOffset] + 1;
            blockOffset++;
            _offset = blockOffset;
        }

        private void ParseGraphicBlock()
        {
            // After the 0x2C byte: left, top, width and height as 16-bit values, then the packed
            // byte at +9, 10 bytes in all.
            _frameLeft = BitConverter.ToUInt16(_gifData, _offset + 1);
            _frameTop = BitConverter.ToUInt16(_gifData, _offset + 3);
            _frameWidth = BitConverter.ToUInt16(_gifData, _offset + 5);
            _frameHeight = BitConverter.ToUInt16(_gifData, _offset + 7);
            // A frame larger than the logical screen enlarges the canvas and stride so
            // PixelToImage can hold it.
            if (_frameWidth > LogicalWidth)
            {
                LogicalWidth = _frameWidth;
                _stride = 4 * LogicalWidth;
            }
            if (_frameHeight > LogicalHeight)
                LogicalHeight = _frameHeight;
            var packed = _gifData[_offset + 9];
            var localColorTable = (packed & 128) > 0;
            // Bit 7 flags a local color table after the descriptor; bit 6 means rows are stored
            // interlaced.
            _interlace = (packed & 64) > 0;
            _offset += 10;
            if (localColorTable)
            {
                _activeColorTable = CreateColorTable(packed);
            }
            else
            {
                _activeColorTable = _globalColorTable;
                // When the background index is also the transparent index, disposal 2 fills with
                // transparent instead.
                if (_backgroundIndex == _transIndex)
                    _backgroundColor = 0;
            }

            var saveColor = 0;
            // Zeroing the transparent entry makes PixelToImage skip those pixels; it is restored
            // afterwards because the table may be the shared global table that later frames read.
            if (_transparency)
            {
                saveColor = _activeColorTable[_transIndex];
                _activeColorTable[_transIndex] = 0;
            }

            // The cursor is on the LZW code-size byte; Skip recomputes the end from here because
            // decoding can stop at an end code before reading every sub-block.
            var startOffset = _offset;
            DecodeImageData();
            try
            {
                PixelToImage();
            }
            catch (OutOfMemoryException)
            {
                // When compositing runs out of memory, the frame is not posted; a full collection
                // is forced and playback moves on.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

            if (_transparency)
                _activeColorTable[_transIndex] = saveColor;
            // Must follow drawing so the next frame's disposal uses this frame's rectangle and
            // canvas.
            ResetFrame();
            _offset = Skip(startOffset);
        }

        /// <summary>
        ///     pg13
        /// </summary>
        /// <returns>colorTable</returns>
        private int[] CreateColorTable(byte packedField)
        {
            var rgbSize = packedField & 0x07;
            // The low three bits N give 2^(N+1) entries of three bytes; e.g. N = 7 gives 256
            // colors and 768 bytes. Array.Copy widens each byte into an int.
            var colorCount = (int)Math.Pow(2, rgbSize + 1);
            rgbSize = colorCount * 3;
            var rgbValues = new int[rgbSize];
            Array.Copy(_gifData, _offset, rgbValues, 0, rgbSize);
            // Always 256 slots so any index byte is in range; unused slots stay 0, which drawing
            // treats as transparent.
            var colorTable = new int[256];
            var i = 0;
            var arrayIndex = 0;
            while (i < colorCount)
            {
                var r = rgbValues[arrayIndex++] & 0xFF;
                var g = rgbValues[arrayIndex++] & 0xFF;
                var b = rgbValues[arrayIndex++] & 0xFF;
                // Each entry becomes opaque 0xFFRRGGBB, which as a little-endian int is the byte
                // order Bgra32 expects.
                colorTable[i++] = r << 16 | g << 8 | b | unchecked((int)0xFF000000);
            }

            _offset += rgbSize;
            return colorTable;
        }

        /// <summary>
        ///     pg29 - pg34
        /// </summary>
        private void DecodeImageData()
        {
            // Decodes into _pixels by pulling codes LSB-first from consecutive sub-blocks; each
            // string is pushed onto _pixelStack in reverse by following prefix links, then popped
            // one pixel per iteration.
            var nullCode = -1;
            var npix = _frameWidth * _frameHeight;
            if (_pixels == null || _pixels.Length < npix)
                _pixels = new byte[npix];
            if (_prefix == null)
                _prefix = new short[MaxStackSize];
            if (_suffix == null)
                _suffix = new byte[MaxStackSize];
            if (_pixelStack == null)
                _pixelStack = new byte[MaxStackSize + 1];

            //Initialize GIF data stream decoder.
            var dataSize = _gifData[_offset];
            // Example with code size 2: clear is 4, end-of-information 5, first free code 6; codes
            // start 3 bits wide with mask 7.
            var clear = 1 << dataSize;
            var endOfInformation = clear + 1;
            var available = clear + 2;
            var oldCode = nullCode;
            var codeSize = dataSize + 1;
            var codeMask = (1 << codeSize) - 1;
            for (var code = 0; code < clear; code++)
            {
                _prefix[code] = 0;
                _suffix[code] = (byte)code;
            }

            //Decode GIF pixel stream.
            int i = 0,
                top = 0,
                count = 0,
                first = 0,
                data = 0,
                datum = 0,
                pixel = 0;
            var index = 0;
            // Ends after npix pixels, on an end code, on a code past the next free slot, or on an
            // empty sub-block; missing pixels are zeroed afterwards.
            while (index < npix)
            {
                if (top == 0)
                {
                    if (count < codeSize)
                    {
                        // The next sub-block's size byte sits just past the cursor, which then
                        // advances to that block's last byte.
                        if (data == 0)
                        {
                            //Read a new data block.
                            data = ReadBlock(_gifData, _offset + 1);
                            if (data <= 0)
                                break;
                            i = 0;
                            _offset += data + 1;
                        }

                        //Access the next byte in the data block.
                        datum += (_block[i] & 0xff) << count;
                        count += 8;
                        i++;
                        data--;
                        continue;
                    }
                    else
                    {
                        //Garner code of codeSize bits
                        var code = datum & codeMask;
                        datum >>= codeSize;
                        count -= codeSize;
                        //Interpret the code
                        if (code > available || code == endOfInformation)
                            break;
                        if (code == clear)
                        {
                            //Reset decoder.
                            codeSize = dataSize + 1;
                            codeMask = (1 << codeSize) - 1;
                            available = clear + 2;
                            oldCode = nullCode;
                            continue;
                        }
                        else if (oldCode == nullCode)
                        {
                            // The first code after a clear is a literal and is output directly.
                            _pixelStack[top++] = _suffix[code];
                            oldCode = code;
                            first = code;
                            continue;
                        }
                        else
                        {
                            var inCode = code;
                            // A code equal to the next free slot is not yet in the table; its
                            // string is the previous string plus its own first byte, pushed first
                            // because the stack is reversed.
                            if (code == available)
                            {
                                _pixelStack[top++] = (byte)first;
                                code = oldCode;
                            }

                            while (code > clear)
                            {
                                _pixelStack[top++] = _suffix[code];
                                code = _prefix[code];
                            }

                            first = _suffix[code] & 0xff;
                            // At 4096 codes the table is full and no entry is added.
                            if (available >= MaxStackSize)
                            {
                                _pixelStack[top++] = (byte)first;
                                continue;
                            }

                            _pixelStack[top++] = (byte)first;
                            _prefix[available] = (short)oldCode;
                            _suffix[available] = (byte)first;
                            available++;
                            // Width grows when the next free code reaches the mask; e.g. at 3
                            // bits, available reaching 8 gives 4 bits and mask 15, up to 12 bits.
                            if ((available & codeMask) == 0 && available < MaxStackSize)
                            {
                                codeSize++;
                                codeMask += available;
                            }

                            oldCode = inCode;
                        }
                    }
                }

                // Pop a pixel off the pixel stack
                top--;
                _pixels[pixel++] = _pixelStack[top];
                index++;
            }

            for (var j = pixel; j < npix; j++)
                _pixels[j] = 0; // clear missing pixels
            _offset++;
        }

        /// <summary>
        /// Returns the sub-block size at offset and copies that many bytes into _block; a zero size
        /// is the terminator and copies nothing.
        /// </summary>
        private int ReadBlock(byte[] gifData, int offset)
        {
            var blockSize = gifData[offset];
            if (blockSize <= 0)
                return blockSize;
            Array.Copy(gifData, offset + 1, _block, 0, blockSize);
            return blockSize;
        }

        private void PixelToImage()
        {
            // With no earlier disposal or previous canvas the frame starts on a transparent
            // canvas; otherwise on a copy of the previous canvas.
            _dest = new int[LogicalWidth * LogicalHeight];
            if (_lastDispose > 0)
            {
                // For disposal 3, while _frameCount is at most 2, the frame starts blank;
                // otherwise the previous canvas is reused unchanged.
                if (_lastDispose == 3 && _frameCount - 2 <= 0)
                    _lastDest = null;
                if (_lastDest != null)
                {
                    _dest = (int[])_lastDest.Clone();
                    if (_lastDispose == 2)
                    {
                        // Disposal 2 clears the previous frame's rectangle to its background
                        // color, or to transparent when this frame uses transparency.
                        var fillColor = 0;
                        if (!_transparency)
                            fillColor = _lastBackgroundColor;
                        for (var i = 0; i < _lastFrameHeight; i++)
                        {
                            // Fill in starting at the top line.
                            var lineStart = (_lastFrameTop + i) * LogicalWidth + _lastFrameLeft;
                            var lineEnd = lineStart + _lastFrameWidth;
                            for (var index = lineStart; index < lineEnd; index++)
                                _dest[index] = fillColor;
                        }
                    }
                }
            }

            var pass = 1;
            var inc = 8;
            var iLine = 0;
            for (var i = 0; i < _frameHeight; i++)
            {
                var line = i;
                if (_interlace)
                {
                    if (iLine >= _frameHeight)
                    {
                        pass++;
                        switch (pass)
                        {
                            case 2:
                                iLine = 4;
                                break;
                            case 3:
                                iLine = 2;
                                inc = 4;
                                break;
                            case 4:
                                iLine = 1;
                                inc = 2;
                                break;
                        }
                    }

                    line = iLine;
                    iLine += inc;
                }

                line += _frameTop;
                // Rows below the canvas are dropped, and each row is cut at the canvas's right
                // edge.
                if (line >= LogicalHeight)
                    continue;
                {
                    var k = line * LogicalWidth;
                    var index = k + _frameLeft;
                    var lineEnd = index + _frameWidth;
                    if (k + LogicalWidth < lineEnd)
                        lineEnd = k + LogicalWidth;
                    // Source row i is the i-th decoded row, whichever canvas line it lands on.
                    var j = i * _frameWidth;
                    while (index < lineEnd)
                    {
                        var colorIndex = _pixels[j++] & 0xff;
                        var color = _activeColorTable[colorIndex];
                        // Color 0 is the transparent entry or an unused slot, so the pixel
                        // underneath is kept.
                        if (color != 0)
                            _dest[index] = color;
                        index++;
                    }
                }
            }

            // The lambda captures this array so the UI thread renders this frame even after _dest
            // is replaced; with no current Application nothing is shown.
            var dest = _dest;
            Application.Current?.Dispatcher.BeginInvoke(() =>
            {
                Source = BitmapSource.Create(LogicalWidth, LogicalHeight, 96, 96, PixelFormats.Bgra32, null, dest,
                    _stride);
            });
        }

        private void ResetFrame()
        {
            _lastDest = _dest;
            // Transparency applies only to the image its control extension precedes.
            _transparency = false;
            _lastDispose = _dispose;
            _lastFrameTop = _frameTop;
            _lastFrameLeft = _frameLeft;
            _lastFrameWidth = _frameWidth;
            _lastFrameHeight = _frameHeight;
            _lastBackgroundColor = _backgroundColor;
        }

        /// <summary>
        /// Starting at the LZW code-size byte, steps over each sub-block by its size plus one to
        /// the zero terminator and returns the offset just past it, the next block.
        /// </summary>
        private int Skip(int offset)
        {
            var off = offset;
            off++;
            while (_gifData[off] != 0)
                off = off + _gifData[off] + 1;
            off++;
            return off;
        }
    }
}
