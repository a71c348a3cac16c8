/*
 * Drives the Mandelbrot view through one EscapeTimeFractalGenerator, mb, which keeps palette, size
 * and zoom between calls. Palette choice, drag-zoom, right-click reset and Re-Draw each update mb
 * and then call RenderFractal, which renders and puts the bitmap in the picture box. The first
 * render waits for OnShown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace ConcurrentProcessingExample
{
    public partial class MandelbrotExplorer : Form
    {

        private EscapeTimeFractalGenerator mb = null;

        public MandelbrotExplorer()
        {
            InitializeComponent();
            mb = new EscapeTimeFractalGenerator(zoomPictureBox1.Width, zoomPictureBox1.Height, Palette.GrayScaleCircular);
            zoomPictureBox1.Zoomed += new EventHandler<ZoomEventArgs>(zoomPictureBox1_Zoomed);

            paletteCombo.Items.Add(Palette.Rainbow);
            paletteCombo.Items.Add(Palette.Fire);
            paletteCombo.Items.Add(Palette.GrayScale);
            paletteCombo.Items.Add(Palette.GrayScaleCircular);
            paletteCombo.Items.Add(Palette.NegativeGreyScaleCircular);
            paletteCombo.Items.Add(Palette.IceBlue);
            paletteCombo.Items.Add(Palette.BlueGreenYellow);

            // The default is selected before the handler is attached below, so it does not trigger
            // a render while the form is still being built.
            paletteCombo.SelectedItem = Palette.GrayScaleCircular;
            panelPalette.BackgroundImage = Palette.GrayScaleCircular.GetPaletteImage();
            panelPalette.BackgroundImageLayout = ImageLayout.Stretch;

            paletteCombo.SelectedIndexChanged += new EventHandler(paletteCombo_SelectedIndexChanged);

        }

        void paletteCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (paletteCombo.SelectedItem != null)
            {
                panelPalette.BackgroundImage = ((Palette)paletteCombo.SelectedItem).GetPaletteImage();
                panelPalette.BackgroundImageLayout = ImageLayout.Stretch;

                // The palette is set on mb before rendering so the new image uses it; the panel
                // above shows the same palette stretched to its width.
                mb.SetPalette((Palette)paletteCombo.SelectedItem);
                RenderFractal();
            }

        }

        protected override void OnShown(EventArgs e)
        {
            RenderFractal();
            base.OnShown(e);
        }

        private void RenderFractal()
        {
            // UseWaitCursor doubles as a busy flag: a call made while it is set returns without
            // rendering, and it is cleared only after the new image is assigned.
            if (!UseWaitCursor)
            {
                UseWaitCursor = true;
                // Reads the control size on every render, so after the window is resized the next
                // render matches the new size.
                mb.SetImageSize(zoomPictureBox1.Size);
                mb.Render();
                if (anisotropicDiffusionFilterToolStripMenuItem.Checked)
                    zoomPictureBox1.Image = mb.GetBitmap(5);
                else
                    zoomPictureBox1.Image = mb.GetBitmap();
                UseWaitCursor = false;
            }
        }

        private void zoomPictureBox1_Zoomed(object sender, ZoomEventArgs e)
        {
            mb.SetZoom(e.ZoomRectangle);
            RenderFractal();
        }

        private void zoomPictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the right button resets, and ZoomPictureBox tracks left presses only, so a
            // right click never starts a zoom rectangle.
            if (e.Button == MouseButtons.Right)
            {
                mb.ZoomDefault();
                RenderFractal();
            }
        }

        // Save the current image to file
        private void saveCurrentImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var f = new SaveFileDialog() { Title = "Save Image As",
                                           Filter = "Bitmap Image (*.bmp)|*.bmp|JPEG Image (*.jpg)|*.jpg",
                                           InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
            };
            var d = f.ShowDialog();
            if (d == DialogResult.OK)
            {
                try
                {
                    // FilterIndex is 1-based and follows the order in Filter, so 1 is BMP and 2 is
                    // JPEG; the format comes from the chosen filter, not the typed extension.
                    switch (f.FilterIndex)
                    {
                        case 1:
                            zoomPictureBox1.Image.Save(f.FileName, ImageFormat.Bmp);
                            break;
                        case 2:
                            zoomPictureBox1.Image.Save(f.FileName, ImageFormat.Jpeg);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }                        
            }
        }

        private void reDrawToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RenderFractal();
        }

        private void anisotropicDiffusionFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles the check mark by hand and swaps the shown image at once without calling
            // RenderFractal, so mb's size and zoom are not reapplied.
            anisotropicDiffusionFilterToolStripMenuItem.Checked = !anisotropicDiffusionFilterToolStripMenuItem.Checked;
            if (anisotropicDiffusionFilterToolStripMenuItem.Checked)
                zoomPictureBox1.Image = mb.GetBitmap(5);
            else
                zoomPictureBox1.Image = mb.Render();
        }



    }
}
