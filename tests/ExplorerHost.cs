/*
 * Hosts the explorer window on its own STA thread with a running message loop, and gives tests a
 * way in: Ui marshals a step onto that thread and waits for it, Field and Private read private
 * fields by reflection, and Mouse calls the picture box's protected handlers. Shot copies a bitmap
 * into 32-bit ARGB bytes, so images of any pixel format compare byte for byte, and it can also
 * build the expected series render. The assembly-level attribute turns off parallel test runs, so
 * only one test in the assembly runs at a time.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ConcurrentProcessingExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs a MandelbrotExplorer as Program.Main does, on a UI thread of its own; every step waits with a timeout.</summary>
    sealed class ExplorerHost : IDisposable
    {
        /// <summary>
        /// Milliseconds each wait on the window allows before the test fails.
        /// </summary>
        public const int Timeout = 60000;

        /// <summary>
        /// Set on the UI thread; the constructor returns only after Shown fires, so callers always
        /// see it set.
        /// </summary>
        public MandelbrotExplorer Form { get; private set; }
        /// <summary>
        /// The thread that owns the form and runs its message loop until the form closes.
        /// </summary>
        private readonly Thread _ui;

        public ExplorerHost()
        {
            // Signalled by the Shown handler; the constructor blocks on it.
            var shown = new ManualResetEvent(false);
            _ui = new Thread(() =>
            {
                // Created on the UI thread so its window belongs to the thread that pumps its
                // messages, which BeginInvoke relies on.
                Form = new MandelbrotExplorer();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            // Windows Forms, and the common file dialogs in particular, expect a single-threaded
            // apartment thread.
            _ui.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive if the window never closes.
            _ui.IsBackground = true;
            _ui.Start();
            Assert.True(shown.WaitOne(Timeout), "the window did not show");
        }

        /// <summary>
        /// Reads a private field of the form by name, such as a designer-generated control.
        /// </summary>
        public T Field<T>(string name)
        {
            return Private<T>(Form, name);
        }

        public ZoomPictureBox Box { get { return Field<ZoomPictureBox>("zoomPictureBox1"); } }

        /// <summary>
        /// BeginInvoke queues the step on the UI thread; this thread then waits up to Timeout for
        /// it and casts EndInvoke's result back to T.
        /// </summary>
        public T Ui<T>(Func<T> step)
        {
            IAsyncResult call = Form.BeginInvoke(step);
            Assert.True(call.AsyncWaitHandle.WaitOne(Timeout), "the window did not answer in time");
            return (T)Form.EndInvoke(call);
        }

        /// <summary>
        /// Wraps the action in a function that returns 0, so it reuses the same wait and timeout.
        /// </summary>
        public void Ui(Action step)
        {
            Ui(() => { step(); return 0; });
        }

        /// <summary>The picture box's image, as its size and pixels.</summary>
        public Shot Image()
        {
            // Reads Box.Image on the UI thread and copies it into a Shot there.
            return Ui(() => new Shot((Bitmap)Box.Image));
        }

        /// <summary>
        /// Looks up the handler by name as a non-public instance method and invokes it with a
        /// one-click event at (x, y), so no real mouse input is needed. Callers wrap it in Ui so it
        /// runs on the form's thread.
        /// </summary>
        public void Mouse(string handler, MouseButtons button, int x, int y)
        {
            typeof(ZoomPictureBox).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Box, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        /// <summary>Answers the next file dialog the window opens as a user would: picks the filter, types the name, clicks Save.</summary>
        public void AnswerNextFileDialog(string fileName, int filterIndex)
        {
            // The timer is created on the UI thread, so a Windows Forms timer ticks through that
            // thread's message loop. It keeps ticking inside the modal loop the dialog runs, and
            // this call must come before the step that opens the dialog.
            Ui(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The dialog appears as an open form other than the explorer; until it does,
                    // the tick simply returns and the timer polls again.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form);
                    if (dialog == null)
                        return;
                    // Stopped before answering, so each call answers one dialog only.
                    timer.Stop();
                    // The dialog's form keeps the object that owns the filter combo, the name
                    // combo and the Save button in its private field "owner".
                    object file = Private<object>(dialog, "owner");
                    // filterIndex counts from 1, as FileDialog.FilterIndex does, while the combo's
                    // SelectedIndex counts from 0.
                    Private<ComboBox>(file, "fileTypeComboBox").SelectedIndex = filterIndex - 1;
                    Private<ComboBox>(file, "fileNameComboBox").Text = fileName;
                    // Clicking Save closes the dialog, so the menu click that opened it can return
                    // and the waiting Ui call completes.
                    Private<Button>(file, "openSaveButton").PerformClick();
                };
                timer.Start();
            });
        }

        /// <summary>
        /// Walks from the runtime type up through its base types, because DeclaredOnly with
        /// NonPublic finds private fields only on the type that declares them; it throws
        /// MissingFieldException when no type has the field.
        /// </summary>
        private static T Private<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Closing the form ends Application.Run, so the UI thread can exit; Join waits at most
        /// Timeout and its result is not checked.
        /// </summary>
        public void Dispose()
        {
            Ui(() => Form.Close());
            _ui.Join(Timeout);
        }
    }

    /// <summary>A bitmap's size and its pixels as 32-bit ARGB bytes.</summary>
    sealed class Shot
    {
        /// <summary>
        /// Pixel size of the copied bitmap.
        /// </summary>
        public Size Size;
        /// <summary>
        /// Stride × height bytes, four per pixel in B, G, R, A order.
        /// </summary>
        public byte[] Pixels;

        public Shot(Bitmap bmp)
        {
            Size = bmp.Size;
            // Asking LockBits for Format32bppArgb converts any source format, so a 24bpp bitmap
            // and a 32bpp one of the same colours give equal bytes.
            BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Pixels = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, Pixels, 0, Pixels.Length);
            bmp.UnlockBits(data);
        }

        /// <summary>What the generator draws, in series, for this size, palette and zoom.</summary>
        public static Shot Expected(Size size, Palette palette, Rectangle zoom = default(Rectangle))
        {
            // A fresh generator rendered in series gives a reference that depends on size, palette
            // and zoom alone, not on the window's state.
            var generator = new EscapeTimeFractalGenerator(size.Width, size.Height, palette);
            // default(Rectangle) is empty, so leaving zoom out keeps the generator's default
            // range.
            if (!zoom.IsEmpty)
                generator.SetZoom(zoom);
            return new Shot(generator.RenderInSeries());
        }

        /// <summary>A 24bpp bitmap of one colour.</summary>
        public static Bitmap Filled(int width, int height, Color color)
        {
            // Rows of 24bpp pixels are padded to a multiple of 4 bytes; the xImage tests rely on
            // this.
            var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        public bool Same(Shot other)
        {
            // Sizes are compared first, so equal byte arrays from differently shaped images can't
            // match.
            return Size == other.Size && Pixels.SequenceEqual(other.Pixels);
        }
    }
}
