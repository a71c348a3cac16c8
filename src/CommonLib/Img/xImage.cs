/*
 * Wraps a GDI+ Bitmap so pixels can be read and written either through the Bitmap's own
 * GetPixel/SetPixel or, between LockImg and UnLockImg, through a managed byte copy of the locked
 * bits. LockImg locks the whole image in its native pixel format and copies the bytes into a
 * buffer. The pixel accessors and index helpers then address that buffer as x * bytesPerPixel +
 * stride * y, in B, G, R, A byte order. UnLockImg optionally copies the buffer back and releases
 * the lock. The static helpers blend packed ARGB values and average absolute byte differences
 * between two buffers or images, locking and unlocking the images themselves.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CommonLib.Img
{
    public class xImage
    {
        /// <summary>
        /// Each value equals that channel's byte offset inside one pixel of the locked buffer, as
        /// GetPixel and GetElementNumber read it: blue first, alpha fourth.
        /// </summary>
        public enum ColorElementBGRA { Blue = 0, Green, Red, Alpha };

        private Bitmap _bmp = null;
        /// <summary>
        /// True from a LockImg that found a bitmap until the matching UnLockImg; GetPixel and
        /// SetPixel use it to choose between buffer access and Bitmap access.
        /// </summary>
        private bool _lockState = false;
        /// <summary>
        /// Set by LockImg and kept after UnLockImg, so the Stride-based helpers keep using the last
        /// lock's layout; before the first lock it is null and those helpers throw
        /// NullReferenceException.
        /// </summary>
        private BitmapData _lockData = null;
        /// <summary>
        /// Managed copy of the locked bits; edits to it reach the bitmap only through
        /// UnLockImg(true).
        /// </summary>
        private byte[] _buffer = null;
        private ImageLockMode _flags = ImageLockMode.ReadOnly;
        /// <summary>
        /// Number of bytes copied in and out, |Stride| * Height, which includes each row's padding.
        /// </summary>
        private int _byteLen = 0;

        public xImage(Bitmap source)
        {
            // Wraps the given bitmap itself; no pixels are copied, so changes made through this
            // object show up in the caller's Bitmap.
            _bmp = source;
        }

        public xImage(string file)
        {
            // The cast requires the loaded image to be a Bitmap.
            _bmp = (Bitmap)System.Drawing.Image.FromFile(file);
        }

        public Bitmap Image
        {
            get { return _bmp; }
        }

        public Rectangle Rectangle
        {
            get { return new Rectangle(0, 0, _bmp.Width, _bmp.Height); }
        }

        public bool IsLocked
        {
            get { return _lockState; }
        }

        public ImageLockMode LockFlags
        {
            get { return _flags; }
        }

        public BitmapData LockData
        {
            get { return _lockData; }
        }

        public byte[] RgbValues
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Calls made while already locked return the existing buffer and ignore the new flags.
        /// With no bitmap it returns the current buffer, which is null unless set earlier.
        /// </summary>
        public byte[] LockImg(ImageLockMode flags)
        {
            if (_lockState)
                return _buffer;

            if (_bmp != null)
            {
                _flags = flags;
                _lockData = _bmp.LockBits(this.Rectangle,
                    flags, _bmp.PixelFormat);

                _lockState = true;
                // Example: a 10 px wide 24bpp image with a Stride of 32 (30 pixel bytes plus 2
                // padding) and 5 rows gives 160 bytes; Math.Abs keeps the length positive when
                // Stride is negative.
                _byteLen = Math.Abs(_lockData.Stride * _lockData.Height);
                _buffer = new byte[_byteLen];

                // Copy the values into the array.
                IntPtr ptr = _lockData.Scan0;
                Marshal.Copy(ptr, _buffer, 0, _byteLen);
            }

            return _buffer;
        }
        /// <summary>
        /// Pass true to write buffer edits into the bitmap before unlocking; false discards them.
        /// Does nothing when not locked.
        /// </summary>
        public void UnLockImg(bool copyBack)
        {
            if (!_lockState)
                return;

            if (_bmp != null)
            {
                IntPtr ptr = _lockData.Scan0;

                // Copy the RGB values back to the bitmap
                if (copyBack)
                    Marshal.Copy(_buffer, 0, ptr, _byteLen);

                // Only after this can the Bitmap be used through its own methods again.
                _bmp.UnlockBits(_lockData);
                _lockState = false;
            }
        }

        /// <summary>
        /// Both conversions to GDI+ types hand out the wrapped bitmap itself.
        /// </summary>
        public static implicit operator Image(xImage img)
        {
            return img._bmp;
        }
        public static implicit operator Bitmap(xImage img)
        {
            return img._bmp;
        }
        /// <summary>
        /// Wraps the same Bitmap instance, as the constructor does.
        /// </summary>
        public static implicit operator xImage(Bitmap bmp)
        {
            return new xImage(bmp);
        }

        /// <summary>
        /// Unlocked, this defers to Bitmap.GetPixel. Locked, it reads the buffer, so it sees edits
        /// not yet copied back. Example: 24bpp with Stride 32, pixel (2,1) gives pos 2*3 + 32*1 =
        /// 38, so blue is at 38, green at 39 and red at 40.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (!_lockState)
                return _bmp.GetPixel(x, y);

            int bpp = 0, pos = 0;
            // 24bpp has no alpha byte, so those pixels come back fully opaque.
            int alpha = 255, red = 0, green = 0, blue = 0;

            switch (_bmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    {
                        bpp = 3;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        blue = _buffer[pos];
                        green = _buffer[pos + 1];
                        red = _buffer[pos + 2];
                    }
                    break;
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    {
                        bpp = 4;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        blue = _buffer[pos];
                        green = _buffer[pos + 1];
                        red = _buffer[pos + 2];
                        alpha = _buffer[pos + 3];
                    }
                    break;
                default:
                    throw new NotSupportedException("Invalid Pixel Format: " + _bmp.PixelFormat);
            }

            return Color.FromArgb(alpha, red, green, blue);
        }
        /// <summary>
        /// Writes 3-byte pixels into the buffer without checking lock state or pixel format, so
        /// LockImg must already have run on a 24bpp image.
        /// </summary>
        public void SetPixel24Bpp(int x, int y, Color color)
        {
            int red = color.R;
            int green = color.G;
            int blue = color.B;

            int bpp = 3;
            int pos = (x * bpp) + (_lockData.Stride * y);

            _buffer[pos] = (byte)blue;
            _buffer[pos + 1] = (byte)green;
            _buffer[pos + 2] = (byte)red;
        }
        /// <summary>
        /// Locked, this only changes the buffer, and UnLockImg(true) must follow for the bitmap to
        /// change. Formats other than the three handled write nothing.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (!_lockState)
            {
                _bmp.SetPixel(x, y, color);
                return;
            }

            int alpha = color.A;
            int red = color.R;
            int green = color.G;
            int blue = color.B;

            int bpp = 0, pos = 0;
            switch (_bmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    {
                        bpp = 3;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        _buffer[pos] = (byte)blue;
                        _buffer[pos + 1] = (byte)green;
                        _buffer[pos + 2] = (byte)red;
                    }
                    break;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    {
                        bpp = 4;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        _buffer[pos] = (byte)blue;
                        _buffer[pos + 1] = (byte)green;
                        _buffer[pos + 2] = (byte)red;
                        _buffer[pos + 3] = (byte)alpha;
                    }
                    break;
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    {
                        bpp = 4;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        _buffer[pos] = (byte)blue;
                        _buffer[pos + 1] = (byte)green;
                        _buffer[pos + 2] = (byte)red;
                        _buffer[pos + 3] = (byte)alpha;
                    }
                    break;
            }
        }

        /// <summary>
        /// Example with Stride 32: element 38 lies in row 38 / 32 = 1.
        /// </summary>
        public int GetYCoordinate(int elementNo)
        { return elementNo / _lockData.Stride; }

        /// <summary>
        /// Example with Stride 32 on 24bpp: element 38 is byte 6 within its row, and 6 / 3 gives
        /// pixel 2.
        /// </summary>
        public int GetXCoordinate(int elementNo)
        { return elementNo % _lockData.Stride / GetBytesPerPixel(); }

        /// <summary>
        /// Gives the channel a buffer byte belongs to under this image's layout; any other pixel
        /// format reports every byte as Alpha.
        /// </summary>
        public ColorElementBGRA GetElementColor(int elementNo)
        {
            switch (_bmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    {
                        //bytes past the last pixel of a row are padding, not a colour
                        if (GetXCoordinate(elementNo) >= _bmp.Width) return ColorElementBGRA.Alpha;
                        // The remainder is taken within the row first because a 24bpp Stride need
                        // not be a multiple of 3. With Stride 32, element 32 starts row 1 and must
                        // be Blue, while 32 % 3 alone would give Red.
                        return (ColorElementBGRA)(elementNo % _lockData.Stride % 3);

                    }
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    {
                        // For these formats the plain index modulo 4 gives the channel.
                        return (ColorElementBGRA)(elementNo % 4);
                    }
            }

            return ColorElementBGRA.Alpha;
        }
        /// <summary>
        /// Any format not listed counts as 3 bytes, so the index helpers treat it with the 24bpp
        /// layout.
        /// </summary>
        public int GetBytesPerPixel()
        {
            int bpp = 3;
            switch (_bmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    bpp = 4;
                    break;
            }
            return bpp;
        }
        /// <summary>
        /// Index of a pixel's first (blue) byte; needs LockData from an earlier LockImg.
        /// </summary>
        public int GetFirstIndex(int x, int y)
        {
            return GetFirstIndex(x, y, GetBytesPerPixel());
        }
        public int GetFirstIndex(int x, int y, int bpp)
        {
            return (x * bpp) + (_lockData.Stride * y);
        }

        /// <summary>
        /// For 24bpp an Alpha request returns the blue byte's index, since those pixels have no
        /// alpha byte.
        /// </summary>
        public int GetElementNumber(int x, int y, ColorElementBGRA color)
        {
            int bpp = 0, pos = 0;

            switch (_bmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    {
                        bpp = 3;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        switch (color)
                        {
                            case ColorElementBGRA.Blue: return pos;
                            case ColorElementBGRA.Green: return pos + 1;
                            case ColorElementBGRA.Red: return pos + 2;
                            default: return pos;
                        }
                    }
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    {
                        bpp = 4;
                        pos = (x * bpp) + (_lockData.Stride * y);

                        switch (color)
                        {
                            case ColorElementBGRA.Blue: return pos;
                            case ColorElementBGRA.Green: return pos + 1;
                            case ColorElementBGRA.Red: return pos + 2;
                            case ColorElementBGRA.Alpha: return pos + 3;
                            default: return pos;
                        }
                    }
                default:
                    throw new NotSupportedException("Invalid Pixel Format: " + _bmp.PixelFormat);
            }
        }

        #region static functions

        /// <summary>
        /// Blends two packed ARGB ints using only the new colour's alpha, and the result keeps
        /// newcolor's alpha byte. A newcolor alpha of 0 returns backcolor untouched.
        /// </summary>
        public static int CalculateAlphaBlend(int backcolor, int newcolor)
        {

            uint back = (uint)backcolor;
            uint n = (uint)newcolor;

            uint newAlpha = n >> 24;

            if (0u == newAlpha) return (int)back;
            // Red and blue are scaled in one multiply because their 16-bit spacing holds 255 * 255
            // without carrying into each other; masking and shifting right by 8 divides by 256.
            // Example: new 0x80FF0000 over back 0xFF0000FF gives red 0x7F and blue 0x7E, so the
            // result is 0x807F007E.
            uint rb = (((n & 0x00ff00ffu) * newAlpha + (back & 0x00ff00ffu) * (0xff - newAlpha)) & 0xff00ff00u) >> 8;
            uint g = (((n & 0x0000ff00u) * newAlpha + (back & 0x0000ff00u) * (0xff - newAlpha)) & 0x00ff0000u) >> 8;

            return ((int)n & unchecked((int)0xff000000)) | (int)(rb | g);
        }

        /// <summary>
        /// Works from the index modulo bpp with no Stride, so it agrees with the instance overload
        /// only when rows carry no padding.
        /// </summary>
        public static ColorElementBGRA GetElementColor(int elementNo, int bpp)
        {
            return (ColorElementBGRA)(elementNo % bpp);
        }
        /// <summary>
        /// Mean absolute byte difference, where imgB must be at least as long as imgA. With bpp 4
        /// every fourth (alpha) byte is skipped and the divisor is 0.75 of the length, so 8 bytes
        /// give 6 compared. An empty imgA gives 0/0, which is NaN.
        /// </summary>
        public static float GetAveragePixelDifference(byte[] imgA, byte[] imgB, int bpp)
        {
            float totalDif = 0;
            float pixelCount = imgA.Length;
            if (bpp == 4)
            {
                pixelCount *= 0.75f;
                for (int i = 0; i < imgA.Length; i++)
                {
                    if (i % 4 != 3)
                    {
                        totalDif += Math.Abs(imgA[i] - imgB[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < imgA.Length; i++)
                {
                    totalDif += Math.Abs(imgA[i] - imgB[i]);
                }
            }

            return totalDif / pixelCount;
        }

        /// <summary>
        /// Same mean taken over every byte, alpha and padding included.
        /// </summary>
        public static float GetAveragePixelDifference(byte[] imgA, byte[] imgB)
        {
            float totalDif = 0;
            float pixelCount = imgA.Length;

            for (int i = 0; i < imgA.Length; i++) totalDif += Math.Abs(imgA[i] - imgB[i]);

            return totalDif / pixelCount;
        }

        /// <summary>
        /// Compares every byte of the locked copies, padding and alpha included, and divides by the
        /// length of a's buffer, so both images should share size and format. An image the caller
        /// had already locked is read from its existing buffer and is unlocked here anyway.
        /// </summary>
        public static float GetAveragePixelDifference(xImage a, xImage b, out float totalDifference)
        {
            float totalDif = 0;
            float pixelCount = 1;
            try
            {
                var aImg = a.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);
                var bImg = b.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);

                pixelCount = aImg.Length;
                for (int i = 0; i < aImg.Length; i++)
                {
                    totalDif += Math.Abs(aImg[i] - bImg[i]);
                }
            }
            finally
            {
                // Runs even when LockImg throws; UnLockImg on an image that never got locked
                // simply returns.
                a.UnLockImg(false);
                b.UnLockImg(false);

                // Assigned in finally so the out parameter is set on every exit.
                totalDifference = totalDif;
            }

            return totalDif / pixelCount;
        }
        /// <summary>
        /// Skips bytes that a reports as Alpha, which for 24bpp also drops row padding, so the
        /// divisor counts only the colour bytes compared. If nothing is compared, 0/0 gives NaN.
        /// </summary>
        public static float GetAveragePixelDifference(xImage a, xImage b)
        {
            float totalDif = 0;
            float pixelCount = 1;
            try
            {
                var aImg = a.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);
                var bImg = b.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);

                pixelCount = 0f;
                for (int i = 0; i < aImg.Length; i++)
                {
                    if (a.GetElementColor(i) != ColorElementBGRA.Alpha)
                    {
                        totalDif += Math.Abs(aImg[i] - bImg[i]);
                        pixelCount++;
                    }
                }

            }
            finally
            {
                a.UnLockImg(false);
                b.UnLockImg(false);
            }

            return totalDif / pixelCount;
        }

        /// <summary>
        /// Averages only the bytes that a's layout assigns to colorFilter. b is indexed with a's
        /// layout, so both need the same format and size. Example: Red on 32bpp compares bytes 2,
        /// 6, 10 and so on.
        /// </summary>
        public static float GetAveragePixelDifference(xImage a, xImage b, ColorElementBGRA colorFilter, out float totalDifference)
        {
            float totalDif = 0;
            float pixelCount = 1;
            try
            {
                var aImg = a.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);
                var bImg = b.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);

                pixelCount = 0f;
                for (int i = 0; i < aImg.Length; i++)
                {
                    if (a.GetElementColor(i) == colorFilter)
                    {
                        totalDif += Math.Abs(aImg[i] - bImg[i]);
                        pixelCount++;
                    }
                }
            }
            finally
            {
                a.UnLockImg(false);
                b.UnLockImg(false);

                totalDifference = totalDif;
            }

            return totalDif / pixelCount;
        }
        /// <summary>
        /// Same channel filter, without reporting the total.
        /// </summary>
        public static float GetAveragePixelDifference(xImage a, xImage b, ColorElementBGRA colorFilter)
        {
            float totalDif = 0;
            float pixelCount = 1;
            try
            {
                var aImg = a.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);
                var bImg = b.LockImg(System.Drawing.Imaging.ImageLockMode.ReadOnly);

                pixelCount = 0f;
                for (int i = 0; i < aImg.Length; i++)
                {
                    if (a.GetElementColor(i) == colorFilter)
                    {
                        totalDif += Math.Abs(aImg[i] - bImg[i]);
                        pixelCount++;
                    }
                }
            }
            finally
            {
                a.UnLockImg(false);
                b.UnLockImg(false);
            }

            return totalDif / pixelCount;
        }
        #endregion
    }
}
