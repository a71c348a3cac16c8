/*
 * Checks EscapeTimeFractalGenerator without a window, running each render on a pool task under a
 * timeout and comparing results as Shots. The parallel and series renders and the static
 * CreateMandelbrotSeries must draw the same bytes. The anisotropic filter must change the picture,
 * keep its top row and match GetBitmap with the same number of iterations. Pixel rectangles map
 * linearly into the complex range, and ZoomDefault and SetZoomRegion undo and redo a zoom.
 * SetPalette and SetImageSize clear and resize the bitmap. Palette gradients, names and strips,
 * and RectangleD's constructors and emptiness are checked too.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ConcurrentProcessingExample;
using Xunit;

namespace Tests
{
    public class GeneratorTests
    {
        /// <summary>
        /// Milliseconds one render may take before the test fails.
        /// </summary>
        private const int Timeout = 60000;
        /// <summary>
        /// Three gradient stops: black, through orange, to white.
        /// </summary>
        private static readonly Color[] Colours = { Color.Black, Color.Orange, Color.White };

        [Fact]
        public void Render_RenderInSeries_AndCreateMandelbrotSeries_DrawTheSamePicture()
        {
            // 70 × 40 pixels with a 256-step gradient through the three stops;
            // CreateMandelbrotSeries below receives the same stops and length.
            var generator = new EscapeTimeFractalGenerator(70, 40, Palette.CreateGradient(Colours, 256));

            // The method groups convert to Func<Bitmap>, so each render runs on a pool task.
            Shot parallel = Run(generator.Render);
            Shot series = Run(generator.RenderInSeries);
            Shot created = Run(() => EscapeTimeFractalGenerator.CreateMandelbrotSeries(70, 40, Colours, 256));

            Assert.Equal(new Size(70, 40), parallel.Size);
            Assert.True(parallel.Pixels.Distinct().Count() > 2, "the picture is one colour");
            Assert.True(parallel.Same(series));
            Assert.True(parallel.Same(created));
        }

        [Fact]
        public void AnisotropicFilter_InsideRender_AndThroughGetBitmap_FiltersThePicture()
        {
            var plain = new EscapeTimeFractalGenerator(70, 40, Palette.NegativeGreyScaleCircular);
            // The object initializer turns the filter on with 3 iterations after construction.
            var filtered = new EscapeTimeFractalGenerator(70, 40, Palette.NegativeGreyScaleCircular) { UseAnisotropicFilter = true, AnisotropicFilterIterations = 3 };

            Shot plainShot = Run(plain.Render);
            Shot filteredShot = Run(filtered.Render);

            Assert.False(plainShot.Same(filteredShot));
            // Shots are 32-bit, so the first 70 × 4 = 280 bytes are the whole top row of 70
            // pixels.
            Assert.True(plainShot.Pixels.Take(70 * 4).SequenceEqual(filteredShot.Pixels.Take(70 * 4)), "the filter changed the top row");
            // GetBitmap(0) on the plain generator returns its render unfiltered, and GetBitmap(3)
            // filters that same render to the bytes of a 3-iteration filtered Render.
            Assert.True(plainShot.Same(Run(() => plain.GetBitmap(0))));
            Assert.True(filteredShot.Same(Run(() => plain.GetBitmap(3))));
        }

        [Fact]
        public void Zoom_MapsAPixelRectangleIntoTheRange_AndZoomDefaultGoesBack()
        {
            // Range (−2.5, −1) of size 3.5 × 2 over 350 × 200 pixels is 0.01 per pixel on both
            // axes. Pixel rectangle (50,20,100,50) gives left −2.5 + 0.5 = −2.0, top −1 + 0.2 =
            // −0.8, right −2.5 + 1.5 = −1.0 and bottom −1 + 0.7 = −0.3, checked to 9 decimal
            // places.
            RectangleD range = EscapeTimeFractalGenerator.GetZoomToRectangle(new RectangleD(-2.5, -1, 3.5, 2), new Size(350, 200), new Rectangle(50, 20, 100, 50));
            Assert.Equal(-2.0, range.Left, 9);
            Assert.Equal(-0.8, range.Top, 9);
            Assert.Equal(-1.0, range.Right, 9);
            Assert.Equal(-0.3, range.Bottom, 9);
            // Linear: 50 of 100 lies halfway between −2 and −1, which is −1.5.
            Assert.Equal(-1.5, EscapeTimeFractalGenerator.Scale(50, 100, -2, -1));

            // The zoom asserts below agree with the range above only if this generator's default
            // range is (−2.5, −1, 3.5, 2).
            var generator = new EscapeTimeFractalGenerator(350, 200, Palette.GrayScaleCircular);
            Shot start = Run(generator.Render);
            generator.SetZoom(new Rectangle(50, 20, 100, 50));
            Assert.Equal(-2.0, generator.ScaleXPosition(0), 9);
            // Pixel row 200, the bottom edge, maps to the zoomed bottom −0.3.
            Assert.Equal(-0.3, generator.ScaleYPosition(200), 9);
            Shot zoomed = Run(generator.Render);
            Assert.False(start.Same(zoomed));

            // ZoomDefault must restore the starting picture exactly.
            generator.ZoomDefault();
            Assert.True(start.Same(Run(generator.Render)));
            // Setting the computed RectangleD directly must reproduce the pixel-rectangle zoom.
            generator.SetZoomRegion(range);
            Assert.True(zoomed.Same(Run(generator.Render)));
        }

        [Fact]
        public void SetPaletteAndSetImageSize_ClearTheBitmap_AndResizeIt()
        {
            var generator = new EscapeTimeFractalGenerator(70, 40, Palette.GrayScaleCircular);
            Run(generator.Render);

            // Changing the palette clears the bitmap to blue; the 24bpp blue fill converts through
            // Shot to the same 32-bit bytes.
            generator.SetPalette(Palette.BlueGreenYellow);
            Shot cleared = new Shot(generator.GetBitmap());
            Assert.True(cleared.Same(new Shot(Shot.Filled(70, 40, Color.Blue))));

            // The new size takes effect on the next Render.
            generator.SetImageSize(new Size(30, 20));
            Assert.Equal(new Size(30, 20), Run(generator.Render).Size);
            generator.SetImageSize(50, 10);
            // The int overload resizes the bitmap that GetBitmap returns without rendering again.
            Assert.Equal(new Size(50, 10), generator.GetBitmap().Size);
        }

        [Fact]
        public void Palettes_AreGradientsOfTheAskedLength_NamedAsInTheCombo()
        {
            // Eleven steps through three stops put the stops at indexes 0, 5 and 10. Index 1 is
            // one fifth of the way from black to (200,100,0), which is (40,20,0).
            Palette gradient = Palette.CreateGradient(new[] { Color.Black, Color.FromArgb(200, 100, 0), Color.White }, 11);

            Assert.Equal(11, gradient.Colours.Length);
            Assert.Equal(Color.Black.ToArgb(), gradient.Colours[0].ToArgb());
            Assert.Equal(Color.FromArgb(40, 20, 0).ToArgb(), gradient.Colours[1].ToArgb());
            Assert.Equal(Color.FromArgb(200, 100, 0).ToArgb(), gradient.Colours[5].ToArgb());
            Assert.Equal(Color.White.ToArgb(), gradient.Colours[10].ToArgb());

            // ToString gives the palette's name followed by its colour count in parentheses, the
            // text the combo lists.
            Assert.Equal(new[] { "Rainbow (1000)", "Fire (1024)", "Gray Scale (256)", "Grayscale Circular (512)", "Negative Grayscale Circular (512)", "Ice Blue (1024)", "Blue-Green-Yellow (1024)" },
                new[] { Palette.Rainbow, Palette.Fire, Palette.GrayScale, Palette.GrayScaleCircular, Palette.NegativeGreyScaleCircular, Palette.IceBlue, Palette.BlueGreenYellow }.Select(p => p.ToString()));

            Bitmap strip = Palette.Fire.GetPaletteImage();
            // The same instance comes back, so the strip is built once and cached.
            Assert.Same(strip, Palette.Fire.GetPaletteImage());
            Assert.Equal(new Size(200, 25), strip.Size);
            // Pixel (199,12) is in the last column, middle row, and shows the last colour.
            Assert.Equal(Palette.Fire.Colours.Last().ToArgb(), strip.GetPixel(199, 12).ToArgb());
        }

        [Fact]
        public void RectangleD_ConstructorsDescribeTheSameRectangle_AndOnlyEmptyIsEmpty()
        {
            // Right = 1 + 10 = 11 and Bottom = 2 + 20 = 22.
            var rectangle = new RectangleD(1d, 2d, 10d, 20d);

            Assert.Equal(11d, rectangle.Right);
            Assert.Equal(22d, rectangle.Bottom);
            Assert.True(rectangle.Equals(new RectangleD(new Point(1, 2), new Size(10, 20))));
            // For this to equal (1,2,10,20), the four ints are read as top 2, left 1, right 11,
            // bottom 22.
            Assert.True(rectangle.Equals(new RectangleD(2, 1, 11, 22)));
            // Corners given top-right then bottom-left still describe the same rectangle from
            // (1,2) to (11,22).
            Assert.True(rectangle.Equals(new RectangleD(new Point(11, 2), new Point(1, 22))));
            Assert.False(rectangle.IsEmpty());
            Assert.True(RectangleD.Empty.IsEmpty());
        }

        /// <summary>
        /// Runs the render on a pool task so a hang fails after Timeout, then copies the bitmap
        /// into a Shot.
        /// </summary>
        private static Shot Run(Func<Bitmap> render)
        {
            Task<Bitmap> run = Task.Run(render);
            Assert.True(run.Wait(Timeout), "the render did not end in time");
            return new Shot(run.Result);
        }
    }
}
