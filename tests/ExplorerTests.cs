/*
 * Drives the real explorer window through ExplorerHost and checks each user action by its picture.
 * After showing, choosing a palette, dragging a zoom, right-clicking, resizing and redrawing, or
 * toggling the filter, the picture box's bitmap must match byte for byte a series render from a
 * fresh generator with the same size, palette and zoom, or an earlier shot of the window. Saving
 * goes through the real file dialog, answered by a timer. Each test opens its own window and the
 * using block closes it even when an assertion fails.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConcurrentProcessingExample;
using Xunit;

namespace Tests
{
    public class ExplorerTests
    {
        /// <summary>
        /// On first show the window renders with GrayScaleCircular and no zoom, at exactly the
        /// picture box's size.
        /// </summary>
        [Fact]
        public void OnShow_RendersTheDefaultRangeAtThePictureBoxSize()
        {
            using (var host = new ExplorerHost())
            {
                // The box size is read on the UI thread, and the render must match it exactly.
                Size boxSize = host.Ui(() => host.Box.Size);
                Shot shown = host.Image();

                Assert.Equal(boxSize, shown.Size);
                // A plain gray fill has only two byte values, the gray level and alpha 255, so
                // more than two shows the picture has content.
                Assert.True(shown.Pixels.Distinct().Count() > 2, "the image is one colour");
                Assert.True(Shot.Expected(boxSize, Palette.GrayScaleCircular).Same(shown));
            }
        }

        [Fact]
        public void ChoosingAPalette_ShowsItsStripAndReRenders()
        {
            using (var host = new ExplorerHost())
            {
                // Seven entries, one for each static palette.
                var combo = host.Field<ToolStripComboBox>("paletteCombo");
                var strip = host.Field<Panel>("panelPalette");
                Assert.Equal(7, host.Ui(() => combo.Items.Count));

                // Setting SelectedItem raises the combo's selection-change handling just as a
                // user's choice would.
                host.Ui(() => combo.SelectedItem = Palette.Fire);

                // Assert.Same: the strip shows the very bitmap GetPaletteImage returns, which is
                // cached per palette.
                Assert.Same(Palette.Fire.GetPaletteImage(), host.Ui(() => strip.BackgroundImage));
                Shot shown = host.Image();
                Assert.True(Shot.Expected(shown.Size, Palette.Fire).Same(shown));
                // The old grayscale picture must be gone, which proves a re-render happened.
                Assert.False(Shot.Expected(shown.Size, Palette.GrayScaleCircular).Same(shown));
            }
        }

        [Fact]
        public void LeftDrag_ZoomsToTheNormalisedRectangle_AndRightClickResets()
        {
            using (var host = new ExplorerHost())
            {
                Shot start = host.Image();
                Rectangle? zoomed = null;
                // The handler runs on the UI thread; zoomed stays null unless Zoomed is raised.
                host.Ui(() => host.Box.Zoomed += (s, e) => zoomed = e.ZoomRectangle);

                // Press and release at one point: a zero-size drag must raise no Zoomed and leave
                // the image as it was.
                host.Ui(() =>
                {
                    host.Mouse("OnMouseDown", MouseButtons.Left, 50, 40);
                    host.Mouse("OnMouseUp", MouseButtons.Left, 50, 40);
                });
                Assert.Null(zoomed);
                Assert.True(start.Same(host.Image()));

                // Dragging up-left from (50,40) to (20,70) normalises to left = min(50,20) = 20,
                // top = min(40,70) = 40 and a 30 × 30 size; the move through (35,55) does not
                // affect the result.
                host.Ui(() =>
                {
                    host.Mouse("OnMouseDown", MouseButtons.Left, 50, 40);
                    host.Mouse("OnMouseMove", MouseButtons.Left, 35, 55);
                    host.Mouse("OnMouseMove", MouseButtons.Left, 20, 70);
                    host.Mouse("OnMouseUp", MouseButtons.Left, 20, 70);
                });
                Assert.Equal(new Rectangle(20, 40, 30, 30), zoomed);
                // The zoomed picture must equal a series render of that pixel rectangle over the
                // default range.
                Assert.True(Shot.Expected(start.Size, Palette.GrayScaleCircular, zoomed.Value).Same(host.Image()));

                // A right click restores the default range, so the picture equals the first one
                // again.
                host.Ui(() => host.Mouse("OnMouseClick", MouseButtons.Right, 10, 10));
                Assert.True(start.Same(host.Image()));
            }
        }

        [Fact]
        public void ReDraw_AfterAResize_RendersAtTheNewSize()
        {
            using (var host = new ExplorerHost())
            {
                Size before = host.Image().Size;
                // Growing the client area lays the picture box out larger.
                host.Ui(() => host.Form.ClientSize = new Size(700, 500));
                Size boxSize = host.Ui(() => host.Box.Size);
                // If the box size stayed the same, the check after the redraw would prove nothing.
                Assert.NotEqual(before, boxSize);

                // Only the Re Draw command is clicked, so the new size takes effect through it.
                host.Ui(() => host.Field<ToolStripMenuItem>("reDrawToolStripMenuItem").PerformClick());

                Assert.True(Shot.Expected(boxSize, Palette.GrayScaleCircular).Same(host.Image()));
            }
        }

        [Fact]
        public void AnisotropicFilter_FiltersWhileChecked_AndUncheckedGivesThePlainRender()
        {
            using (var host = new ExplorerHost())
            {
                Shot plain = host.Image();
                var filter = host.Field<ToolStripMenuItem>("anisotropicDiffusionFilterToolStripMenuItem");
                var reDraw = host.Field<ToolStripMenuItem>("reDrawToolStripMenuItem");

                // The click checks the item and re-renders with the filter.
                host.Ui(() => filter.PerformClick());
                Assert.True(host.Ui(() => filter.Checked));
                Shot filtered = host.Image();
                Assert.Equal(plain.Size, filtered.Size);
                Assert.False(plain.Same(filtered));

                // Redrawing while the item is checked gives the same filtered bytes, so the filter
                // repeats exactly.
                host.Ui(() => reDraw.PerformClick());
                Assert.True(filtered.Same(host.Image()));

                // Unchecking gives back the plain render, byte-equal to the first one.
                host.Ui(() => filter.PerformClick());
                Assert.False(host.Ui(() => filter.Checked));
                Assert.True(plain.Same(host.Image()));
            }
        }

        [Fact]
        public void SaveCurrentImage_WritesABmpOrAJpegByTheChosenFilter()
        {
            using (var host = new ExplorerHost())
            {
                Shot shown = host.Image();
                // Guid names keep runs from colliding; File.Delete in the finally block does not
                // throw for a file that was never written.
                string bmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp");
                string jpg = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
                try
                {
                    // The answer is armed before the click, because the click blocks in the modal
                    // dialog until the timer answers it; filter 1 gives BMP and filter 2 gives
                    // JPEG.
                    host.AnswerNextFileDialog(bmp, 1);
                    host.Ui(() => host.Field<ToolStripMenuItem>("saveCurrentImageToolStripMenuItem").PerformClick());
                    host.AnswerNextFileDialog(jpg, 2);
                    host.Ui(() => host.Field<ToolStripMenuItem>("saveCurrentImageToolStripMenuItem").PerformClick());

                    // A Bitmap opened from a file holds the file until it is disposed, so both
                    // using blocks end before the deletes.
                    using (var saved = new Bitmap(bmp))
                    {
                        Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
                        // BMP is lossless, so the saved pixels equal the shown ones.
                        Assert.True(shown.Same(new Shot(saved)));
                    }
                    using (var saved = new Bitmap(jpg))
                    {
                        Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                        // JPEG is lossy, so only the size is compared.
                        Assert.Equal(shown.Size, saved.Size);
                    }
                }
                finally
                {
                    File.Delete(bmp);
                    File.Delete(jpg);
                }
            }
        }
    }
}
