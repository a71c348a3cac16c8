/*
 * Checks xImage, a wrapper that converts to and from Bitmap, against GDI+'s own pixel access.
 * Unlocked, GetPixel and SetPixel reach the bitmap directly; after LockImg they work on a byte
 * buffer that UnLockImg(true) writes back and UnLockImg(false) drops. The index helpers must agree
 * with the blue-green-red-alpha byte order and stride. The average-difference helpers count colour
 * channels and leave out row padding, and they skip alpha only for four bytes per pixel.
 * CalculateAlphaBlend is checked on a fully transparent colour and a half-transparent one.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CommonLib.Img;
using Xunit;
using Element = CommonLib.Img.xImage.ColorElementBGRA;

namespace Tests
{
    public class xImageTests
    {
        /// <summary>
        /// Opaque colour (R 200, G 50, B 10); Other is a second opaque colour to tell writes apart.
        /// </summary>
        private static readonly Color Set = Color.FromArgb(255, 200, 50, 10);
        private static readonly Color Other = Color.FromArgb(255, 30, 60, 90);

        /// <summary>
        /// One run each for a 3-byte format and two 4-byte formats.
        /// </summary>
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb)]
        [InlineData(PixelFormat.Format32bppArgb)]
        [InlineData(PixelFormat.Format32bppRgb)]
        public void Pixels_ReadAndWriteTheBitmapsColours_LockedOrNot(PixelFormat format)
        {
            var bmp = new Bitmap(4, 4, format);
            bmp.SetPixel(1, 2, Set);
            // Expected is whatever the bitmap itself stores for Set in this format.
            int expected = bmp.GetPixel(1, 2).ToArgb();
            xImage image = bmp;

            Assert.Equal(expected, image.GetPixel(1, 2).ToArgb());
            // Unlocked, the write shows up in the bitmap at once.
            image.SetPixel(0, 0, Other);
            Assert.Equal(Other.ToArgb(), bmp.GetPixel(0, 0).ToArgb());

            // Locked, reads and writes use the buffer; the bitmap sees the write only after
            // UnLockImg(true).
            image.LockImg(ImageLockMode.ReadWrite);
            Assert.Equal(expected, image.GetPixel(1, 2).ToArgb());
            image.SetPixel(2, 3, Other);
            Assert.Equal(Other.ToArgb(), image.GetPixel(2, 3).ToArgb());
            image.UnLockImg(true);
            Assert.Equal(Other.ToArgb(), bmp.GetPixel(2, 3).ToArgb());

            // UnLockImg(false) drops the write, so the pixel keeps Other.
            image.LockImg(ImageLockMode.ReadWrite);
            image.SetPixel(2, 3, Set);
            image.UnLockImg(false);
            Assert.Equal(Other.ToArgb(), ((Bitmap)image).GetPixel(2, 3).ToArgb());
        }

        [Fact]
        public void SetPixel24Bpp_And_AFileLoadedImage_AgreeWithTheBitmap()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            var bmp = new Bitmap(4, 4, PixelFormat.Format24bppRgb);
            xImage image = bmp;
            image.LockImg(ImageLockMode.ReadWrite);
            // SetPixel24Bpp writes straight into the locked 24bpp buffer.
            image.SetPixel24Bpp(3, 1, Set);
            image.UnLockImg(true);
            // PNG is lossless, so reloading must give Set back exactly.
            bmp.Save(file, ImageFormat.Png);
            try
            {
                var loaded = new xImage(file);
                loaded.LockImg(ImageLockMode.ReadOnly);
                Assert.Equal(Set.ToArgb(), loaded.GetPixel(3, 1).ToArgb());
                loaded.UnLockImg(false);
                // Disposing the loaded image lets the file be deleted.
                loaded.Image.Dispose();
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// bpp is the expected number of bytes per pixel for each format.
        /// </summary>
        [Theory]
        [InlineData(PixelFormat.Format24bppRgb, 3)]
        [InlineData(PixelFormat.Format32bppArgb, 4)]
        public void ElementHelpers_AgreeWithTheBlueGreenRedAlphaLayout(PixelFormat format, int bpp)
        {
            var bmp = new Bitmap(4, 4, format);
            bmp.SetPixel(2, 3, Set);
            var image = new xImage(bmp);
            // LockImg returns the locked bytes that the helpers below index into.
            byte[] bytes = image.LockImg(ImageLockMode.ReadOnly);
            int first = image.GetFirstIndex(2, 3);

            Assert.Equal(bpp, image.GetBytesPerPixel());
            // Index = x·bpp + y·stride: 24bpp, 4 wide, has stride 12, so 6 + 36 = 42; 32bpp has
            // stride 16, so 8 + 48 = 56.
            Assert.Equal(2 * bpp + 3 * image.LockData.Stride, first);
            Assert.Equal(first, image.GetFirstIndex(2, 3, bpp));
            // The coordinate helpers invert that index back to (2,3).
            Assert.Equal(2, image.GetXCoordinate(first));
            Assert.Equal(3, image.GetYCoordinate(first));
            // Bytes within a pixel run blue, green, red, then alpha.
            Assert.Equal(Set.B, bytes[image.GetElementNumber(2, 3, Element.Blue)]);
            Assert.Equal(Set.G, bytes[image.GetElementNumber(2, 3, Element.Green)]);
            Assert.Equal(Set.R, bytes[image.GetElementNumber(2, 3, Element.Red)]);
            foreach (Element element in new[] { Element.Blue, Element.Green, Element.Red })
            {
                // Each element's enum value is its byte offset from the pixel's first index, for
                // both the instance helper and the static one given bpp.
                Assert.Equal(element, image.GetElementColor(first + (int)element));
                Assert.Equal(element, xImage.GetElementColor(first + (int)element, bpp));
            }
            if (bpp == 4)
            {
                Assert.Equal(Set.A, bytes[image.GetElementNumber(2, 3, Element.Alpha)]);
                Assert.Equal(Element.Alpha, image.GetElementColor(first + 3));
                Assert.Equal(Element.Alpha, xImage.GetElementColor(first + 3, bpp));
            }
            image.UnLockImg(false);
        }

        [Fact]
        public void AveragePixelDifference_OfTwoImages_CountsEachColourChannel()
        {
            // Two 4 × 4 24bpp fills that differ only in red, by 100.
            xImage a = Shot.Filled(4, 4, Color.FromArgb(100, 50, 10));
            xImage b = Shot.Filled(4, 4, Color.FromArgb(200, 50, 10));
            float total;

            // Over all channels each pixel averages (100 + 0 + 0) / 3 ≈ 33.333; total is 100 per
            // pixel × 16 pixels = 1600.
            Assert.Equal(100f / 3, xImage.GetAveragePixelDifference(a, b), 3);
            Assert.Equal(100f / 3, xImage.GetAveragePixelDifference(a, b, out total), 3);
            Assert.Equal(100f * 16, total);
            Assert.Equal(100f, xImage.GetAveragePixelDifference(a, b, Element.Red));
            Assert.Equal(0f, xImage.GetAveragePixelDifference(a, b, Element.Blue));
            Assert.Equal(0f, xImage.GetAveragePixelDifference(a, b, Element.Green, out total));
            Assert.Equal(0f, total);
            // The helpers lock and unlock the images themselves and leave neither locked.
            Assert.False(a.IsLocked || b.IsLocked);

            // five 24-bit pixels a row: each row ends in a byte of padding
            xImage c = Shot.Filled(5, 2, Color.FromArgb(100, 50, 10));
            xImage d = Shot.Filled(5, 2, Color.FromArgb(100, 50, 110));
            // Blue differs by 100 across 5 pixels a row; counting the padding byte would give 500
            // / 16 = 31.25 a row instead of 100 / 3, so padding is left out.
            Assert.Equal(100f, xImage.GetAveragePixelDifference(c, d, Element.Blue));
            Assert.Equal(0f, xImage.GetAveragePixelDifference(c, d, Element.Red));
            Assert.Equal(100f / 3, xImage.GetAveragePixelDifference(c, d), 3);
        }

        [Fact]
        public void AveragePixelDifference_OfByteArrays_SkipsAlphaOnlyForFourBytesAPixel()
        {
            // Two 4-byte pixels: the 3s and 27 differ by 3, and the alpha bytes differ by 255.
            byte[] a = { 10, 20, 30, 0, 10, 20, 30, 0 };
            byte[] b = { 13, 20, 30, 255, 10, 20, 27, 255 };

            // With no size, or with 3, every byte counts: (3 + 255 + 3 + 255) / 8 = 64.5.
            Assert.Equal((3f + 255 + 3 + 255) / 8, xImage.GetAveragePixelDifference(a, b));
            Assert.Equal((3f + 255 + 3 + 255) / 8, xImage.GetAveragePixelDifference(a, b, 3));
            // With 4, bytes 3 and 7 are skipped as alpha, leaving 6 bytes whose differences sum to
            // 6.
            Assert.Equal(6f / 6, xImage.GetAveragePixelDifference(a, b, 4));
        }

        [Fact]
        public void CalculateAlphaBlend_KeepsTheBackForATransparentColour_AndMixesAHalfTransparentOne()
        {
            // Opaque blue: alpha FF, red 00, green 00, blue FF.
            int back = unchecked((int)0xFF0000FF);

            // A foreground with alpha 0 leaves the back colour unchanged.
            Assert.Equal(back, xImage.CalculateAlphaBlend(back, 0x00FF0000));
            // A red foreground with alpha 0x80 gives the foreground's alpha 0x80, red 0x7F and
            // blue 0x7E, each about half of 255.
            Assert.Equal(unchecked((int)0x807F007E), xImage.CalculateAlphaBlend(back, unchecked((int)0x80FF0000)));
        }
    }
}
