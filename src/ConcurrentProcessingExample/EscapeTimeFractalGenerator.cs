using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

using ThreadLib;
using System.Windows.Forms;

namespace ConcurrentProcessingExample
{
    /// <summary>
    /// Generates Mandelbrot Set visualisation
    /// </summary>
    public class EscapeTimeFractalGenerator
    {

		#region Nested Types

        private struct PixelColourRGB
        {
            public byte R;
            public byte G;
            public byte B;

            public int Index;

            public PixelColourRGB(byte[] image, int index)
            {
                Index = index;
                B = image[index];
                G = image[index + 1];
                R = image[index + 2];
            }
        
        }

        private struct Pixl3x3Mask
        {
            public PixelColourRGB N;
            public PixelColourRGB S;
            public PixelColourRGB E;
            public PixelColourRGB W;
            public PixelColourRGB C;

            public PixelColourRGB NE;
            public PixelColourRGB SE;
            public PixelColourRGB NW;
            public PixelColourRGB SW;

            public int X;
            public int Y;

            private static int GetIndex(int x, int y, int stride) 
            {
                return x * 3 + stride * y;
            }

            public Pixl3x3Mask(byte[] image, int stride, int x, int y) 
            {
                X = x;
                Y = y;

                C = new PixelColourRGB(image, GetIndex(x,y, stride));

                N = new PixelColourRGB(image, GetIndex(x,y-1, stride));
                S = new PixelColourRGB(image, GetIndex(x,y+1, stride));
                E = new PixelColourRGB(image, GetIndex(x+1,y, stride));
                W = new PixelColourRGB(image, GetIndex(x-1,y, stride));

                NE = new PixelColourRGB(image, GetIndex(x+1, y-1, stride));
                SE = new PixelColourRGB(image, GetIndex(x+1, y+1, stride));
                NW = new PixelColourRGB(image, GetIndex(x-1, y-1, stride));
                SW = new PixelColourRGB(image, GetIndex(x-1, y+1, stride));
            }        
        }
		#endregion

		#region Constants


		private const float kappa = 10.0f;
        private const float lambda = 0.2f;
		#region Default iteration horizon
		protected static int maxIterations = 1000;
		#endregion

		#endregion

		#region Members

		#region Graphics related

		protected Bitmap _bmp; //our bitmap we can lock and get data from

        #region range (mapped region of image)

        //we initialise the fractal range to point to the default mandelbot image 
        //for the -2.5,-1, 3.5, 2.0 rectangle
        protected RectangleD _range = new RectangleD(-2.5d, -1.0d, 3.5d, 2.0d);

        #endregion

        #region image dimension

        protected Size _imageSize = Size.Empty;

        #endregion

        #region escape-time value to colour mapping palette

        protected Palette _palette = Palette.CreateGradient(new Color[] { Color.DarkBlue, Color.Purple, Color.White, Color.DarkBlue }, 2048);

        #endregion

        #region _isCurrent (_bmp is currently rendered from current values in this object);

        protected bool _isCurrent = false;

        #endregion

        #region locked (for bitmap locking)

        private bool _lockState = false;
        protected BitmapData _lockData = null;
        protected byte[] _imageBuffer = null;
        protected ImageLockMode _flags = ImageLockMode.ReadOnly;
        protected int _byteLen = 0;

        #endregion

        #region anisotropic filter (used as added effect only to edges in image)

        protected bool _useAnisotropicFilter = false;
        protected int _anisotropicIterationCount = 5;
        #endregion

        #endregion

        #endregion

        #region Constructor

        public EscapeTimeFractalGenerator(int width, int height)
        {
            _imageSize = new Size(width, height);

            _bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// Intialises fractal renderer with image dimensions, palette base and palette length
        /// </summary>
        /// <param name="width">size of rendered fractal image width</param>
        /// <param name="height">size of rendered fractal image height</param>
        /// <param name="paletteBase">palette colours</param>
        /// <param name="paletteLength">number of gradient added colours between palette colours</param>
        public EscapeTimeFractalGenerator(int width, int height, Color[] paletteBase, int paletteLength)
        {
            _imageSize = new Size(width, height);

            _palette = Palette.CreateGradient(paletteBase, paletteLength);
     
            _bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
      
        }

        /// <summary>
        /// Intialises fractal renderer with image dimensions and palette
        /// </summary>
        /// <param name="width">size of rendered fractal image width</param>
        /// <param name="height">size of rendered fractal image height</param>
        /// <param name="palette">palette used to colour escape times</param>
        public EscapeTimeFractalGenerator(int width, int height, Palette palette)
        {
            _imageSize = new Size(width, height);

            _palette = palette;

            _bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        }

        #endregion

        #region Bitmap Locking (pixel manipulation functions)

        /// <summary>
        /// Locks all the bits in the image associated with the fractal generator, and 
        /// converts the bitmap to a byte array.
        /// This is done in order to achive the fastest path to pixel manipulation, creation, or filter
        /// </summary>
        /// <param name="flags">Locking Flags</param>
        protected void LockImg(ImageLockMode flags)
        {
            if (!_lockState)
            {
                if (_bmp != null)
                {
                    _flags = flags;

                    //get lock bits on bitmap
                    _lockData = _bmp.LockBits(new Rectangle(0, 0, _bmp.Width, _bmp.Height), flags, _bmp.PixelFormat);

                    //copy locked bits to proper buffer
                    _lockState = true;
                    _byteLen = Math.Abs(_lockData.Stride * _lockData.Height);
                    _imageBuffer = new byte[_byteLen];

                    IntPtr Scan0 = _lockData.Scan0;
                    Marshal.Copy(Scan0, _imageBuffer, 0, _byteLen);
                }
            }
        }

        /// <summary>
        /// Unlocks the bitmap, optionally copying the buffer back into it
        /// </summary>
        /// <param name="copyBack">whether the buffer is written back to the bitmap</param>
        protected void UnLockImg(bool copyBack)
        {
            if (_lockState)
            {
                if (_bmp != null)
                {
                    IntPtr Scan0 = _lockData.Scan0;

                    if(copyBack)
                        Marshal.Copy(_imageBuffer, 0, Scan0, _byteLen);

                    _bmp.UnlockBits(_lockData);

                    _lockState = false;
                }
                
            }
        }
        /// <summary>
        /// Sets a pixel to a colour in the locked bitmap buffer
        /// </summary>
        /// <param name="x">x coord.</param>
        /// <param name="y">y coord.</param>
        /// <param name="color">colour</param>
        protected void SetPixel24Bpp(int x, int y, Color color)
        {
            if (_lockState == true)
            {
                int pixelByteSize = 3;
                int i_val = (x*pixelByteSize) + (_lockData.Stride * y);

                _imageBuffer[i_val] = color.B;
                _imageBuffer[i_val + 1] = color.G;
                _imageBuffer[i_val + 2] = color.R;
            }
        }

        protected int GetFirstPixelIndex(int x, int y) 
        {
            return x * 3 + _lockData.Stride * y;
        }
        
		#endregion

		#region Anisotropic smoothing

		/// <summary>
        /// 
        /// Typical halflife: 2 no. of pixles to public cululate centre pixel diffusion value
        /// http://www.hydrogeology.arizona.edu/wiki/images/a/ae/Anisotropic_diffusion.pdf
        /// </summary>
        protected void AnisotropicFilter(int iteration_count)
        {
            if (!_lockState)
                return;

            for (int i = 0; i < iteration_count; i++)
            {
                byte[] nextBuffer = (byte[])_imageBuffer.Clone();

                //slide mask across image rows
                for (int x = 1; x < _imageSize.Width - 1; x++)
                {
                    for (int y = 1; y < _imageSize.Height - 1; y++)
                    {
                        Pixl3x3Mask mask = new Pixl3x3Mask(_imageBuffer, _lockData.Stride, x, y);

                        // Calc diffusion value for each colour channel
                        float n = (mask.N.R / 255f);
                        float e = (mask.E.R / 255f);
                        float s = (mask.S.R / 255f);
                        float w = (mask.W.R / 255f);
                        float c = (mask.C.R / 255f);

                        float rDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c);

                        n = (mask.N.G / 255f);
                        e = (mask.E.G / 255f);
                        s = (mask.S.G / 255f);
                        w = (mask.W.G / 255f);
                        c = (mask.C.G / 255f);

                        float gDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c);

                        n = (mask.N.B / 255f);
                        e = (mask.E.B / 255f);
                        s = (mask.S.B / 255f);
                        w = (mask.W.B / 255f);
                        c = (mask.C.B / 255f);

                        float bDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c);

                        // Write to next image first to score with 
                        // simulatanous diffusion calcs on next alterations, used for viewing
                        nextBuffer[mask.C.Index] = (byte)(bDiffusion * 255);
                        nextBuffer[mask.C.Index + 1] = (byte)(gDiffusion * 255);
                        nextBuffer[mask.C.Index + 2] = (byte)(rDiffusion * 255);
                    }
                }
                _imageBuffer = nextBuffer;
            }
        }

        protected void AnisotropicFilterParallel(int iteration_count)
        {
            if (!_lockState)
                return;

            for (int i = 0; i < iteration_count; i++)
            {
                byte[] nextBuffer = (byte[])_imageBuffer.Clone();

                List<Argument<int,byte[]>> arguments = new List<Argument<int,byte[]>>();

                //slide mask across image rows
                for (int y = 1; y < _imageSize.Height - 1; y++)
                {
                    arguments.Add(new Argument<int, byte[]>(y, nextBuffer));
                }

                WaitableTaskList tasks = TaskFactory.Create<int, byte[]>(AnisotropicFilterRow, arguments.ToArray());
                tasks.BeginAll();
                
                if(tasks.WaitComplete(Application.DoEvents))
                    _imageBuffer = nextBuffer;
            }
        }

        /// <summary>
        /// thread friendly version of anisotropic filter which 
        /// writes directly to image 
        /// </summary>
        /// <param name="y">row coordinate</param>
        /// <param name="buffer">buffer the filtered row is written to</param>
        protected void AnisotropicFilterRow(int y, byte[] buffer)
        {
            if (!_lockState)
                return;

            //slide mask across image rows
            for (int x = 1; x < _imageSize.Width - 1; x++)
            {
                Pixl3x3Mask mask = new Pixl3x3Mask(_imageBuffer, _lockData.Stride, x, y);

                // Calc diffusion value for each colour channel
                float n = (mask.N.R / 255f);
                float e = (mask.E.R / 255f);
                float s = (mask.S.R / 255f);
                float w = (mask.W.R / 255f);
                float c = (mask.C.R / 255f);

                float rDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c);

                n = (mask.N.G / 255f);
                e = (mask.E.G / 255f);
                s = (mask.S.G / 255f);
                w = (mask.W.G / 255f);
                c = (mask.C.G / 255f);

                float gDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c);

                n = (mask.N.B / 255f);
                e = (mask.E.B / 255f);
                s = (mask.S.B / 255f);
                w = (mask.W.B / 255f);
                c = (mask.C.B / 255f);

                float bDiffusion = CalculateChannelAnisotropicDiffusionValue(n, e, s, w, c );

                try 
                {
                    buffer[mask.C.Index] = (byte)(bDiffusion * 255);
                    buffer[mask.C.Index + 1] = (byte)(gDiffusion * 255);
                    buffer[mask.C.Index + 2] = (byte)(rDiffusion * 255);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private static float CalculateChannelAnisotropicDiffusionValue(float n, float e, float s, float w, float c)
        {
            float nr = n - c;
            float sr = s - c;
            float er = e - c;
            float wr = w - c;

            float cn = 1.0f / (1.0f + nr * kappa * (nr * kappa));
            float ce = 1.0f / (1.0f + er * kappa * (er * kappa));
            float cw = 1.0f / (1.0f + wr * kappa * (wr * kappa));
            float cs = 1.0f / (1.0f + sr * kappa * (sr * kappa));

            float value = c + lambda * (cn * nr + cs * sr + ce * er + cw * wr);
            return value;
        }
		#endregion

		#region anti-alias filter

		/// <summary>
        /// 2 byte neighbourhood filter to provide anti-aliasing effect
        /// </summary>
        /// <param name="threshold"></param>
        protected void AntiAlias(int threshold)
        {
            if (!_lockState)
                return;

            byte[] copyBuffer = (byte[])_imageBuffer.Clone();

            for (int x = 1; x < _imageSize.Width - 1; x++)
            {
                for (int y = 1; y < _imageSize.Height - 1; y++)
                {
                    //calculate mask average
                    int blue = 0;
                    int green = 0;
                    int red = 0;
                    int n = 0;
                    int baseIndex = GetFirstPixelIndex(x, y);

                    for (int maskX = -1; maskX < 2; maskX++)
                    {
                        for (int maskY = -1; maskY < 2; maskY++)
                        {
                            int index = GetFirstPixelIndex(x + maskX, y + maskY);
                            red += _imageBuffer[index];
                            green += _imageBuffer[index + 1];
                            blue += _imageBuffer[index + 2];
                            n++;
                        }
                    }

                    int avgBlue = (int)((float)blue / (float)n);
                    int avgGreen = (int)((float)green / (float)n);
                    int avgRed = (int)((float)red / (float)n);

                    AAPixelCalc(baseIndex, avgRed, avgBlue, avgGreen, threshold, copyBuffer, 1.5f);
                }
            }

            _imageBuffer = copyBuffer;
        }

        private void AAPixelCalc(int index, int ra, int ba, int ga, int threshold, byte[] buffer, float avgMidPoint) 
        {
            float r = _imageBuffer[index];
            float b = _imageBuffer[index + 1];
            float g = _imageBuffer[index + 2];

            float pS = r * r + g * g + b * b;
            float avS = ba * ba + ra * ra + ga * ga;
            float shift = Math.Abs(pS - avS);
            float midPoint;
            byte ab;
            byte ag;
            byte ar;

            if (shift > threshold*threshold) 
            {

                if (pS > avS)
                    midPoint = avS + shift / avgMidPoint;
                else
                    midPoint = avS - shift / avgMidPoint;

                 double scale = Math.Sqrt(midPoint / pS);
                 ar = (byte)Math.Min(255, r * scale);
                 ab = (byte)Math.Min(255, b * scale);
                 ag = (byte)Math.Min(255, g * scale);


                buffer[index] = ar;
                buffer[index + 1] = ab;
                buffer[index + 2] = ag;

            }
            else 
            {
                buffer[index] = _imageBuffer[index];
                buffer[index + 1] = _imageBuffer[index + 1];
                buffer[index + 2] = _imageBuffer[index + 2];
            }
        
        }

        private void CalculateAAShift(int index, int average, int threshold, byte[] copyBuffer)
        {
            int originalVal = _imageBuffer[index];
            int shift = 0;

            if (originalVal > average)
            {
                shift = originalVal - average;

                if (shift > threshold)
                {
                    copyBuffer[index] = (byte)(originalVal + (int)(shift/2f));
                }
                else
                    copyBuffer[index] = (byte)originalVal;
            }
            else
            {
                shift = average - originalVal;

                if (shift > threshold)
                {
                    copyBuffer[index] = (byte)(originalVal - (int)(shift / 2f));
                }
                else
                {
                    copyBuffer[index] = (byte)originalVal;
                }
            }
        }

		#endregion

		#region Image filter property settings
		public bool UseAnisotropicFilter
        {
            get { return _useAnisotropicFilter; }
            set 
            {
                if (_useAnisotropicFilter != value)
                    _isCurrent = false;

                _useAnisotropicFilter = value;
            }
        }

        /// <summary>
        /// iterations for added anistropic filter for seamless effect
        /// </summary>
        public int AnisotropicFilterIterations
        {
            get { return _anisotropicIterationCount; }
            set { _anisotropicIterationCount = value; }
        }

        #endregion

		#region Fractal config. / Image state management
		/// <summary>
        /// Sets new palette colours for bitmap (clears current image)
        /// </summary>
        public void SetPalette(Palette p) 
        {
            _palette = p;

            InitBmp();
        }

        public void SetImageSize(Size s)
        {
            _imageSize = s;

            InitBmp();
        }

        public void SetImageSize(int width, int height)
        {
            _imageSize = new Size(width, height);

            InitBmp(); 
        }

        public Bitmap GetBitmap()
        {
            //This method now clones our precious bitmpap ~!!!!! WASTEfull !!!!!
            return _bmp.Clone() as Bitmap;
        }

        public Bitmap GetBitmap(int anisotropicFilterCount)
        {
            if (anisotropicFilterCount > 0)
            {
                LockImg(ImageLockMode.ReadWrite);
                AnisotropicFilterParallel(anisotropicFilterCount);
                UnLockImg(true);
            }

            return GetBitmap();
        }

		#endregion

		#region Zoom / ScaleRange

        /// <summary>
        /// given a screen rectangle, and the range of where in the plane you may have been
        /// and the anticipated size of the bitmap, determines the new region in the plane you have selected
        /// useful for zooming, and setting new map screen rectangle to project that region on
        /// 
        /// to set the range of the fractal rendering, and prepare it for a 'ReRun' with that 
        /// new range.
        /// </summary>
        /// <param name="zoomArea"></param>
        public void SetZoom(Rectangle zoomArea)
        {
            _range = GetZoomToRectangle(_range, _imageSize, zoomArea);

            _isCurrent = false;
        }

        public void SetZoomRegion(RectangleD rectangle) 
        {
            _range = rectangle;

            _isCurrent = false;
        }

        public void ZoomDefault() 
        {
            _range = new RectangleD(-2.5d, -1.0d, 3.5d, 2.0d);

            _isCurrent = false;
        }

		#endregion

		#region Maths functions

		/// <summary>
        /// Scale Pixel X position to cartesian x (real)
        /// </summary>
        /// <param name="x">screen position to convert cartesian x</param>
        /// <returns>screen position <see cref="x"/> semi-converted to cartesian plane X</returns>
        public double ScaleXPosition(int x)
        {
            return Scale(x, _imageSize.Width, _range.Left, _range.Right);
        }

        /// <summary>
        /// Scale Pixel Y position to cartesian y (imaginary)
        /// </summary>
        /// <param name="y"></param>
        /// <returns>screen position <see cref="y"/> semi-converted to cartesian plane Y</returns>
        public double ScaleYPosition(int y)
        {
            return Scale(y, _imageSize.Height, _range.Top, _range.Bottom);
        }

		#endregion

		#region transient functions

		/// <summary>
        /// Calculates a column of fractal points for a 24bit depth per pixel image 
        /// colours the pixels according to the 'escape-time' returned.
        /// For y = 0 -> height
        /// </summary>
        /// <param name="x">column coordinate</param>
        public void CalculateMandelbrotColumn(int x)
        {
            double x0 = ScaleXPosition(x);

            for (int y = 0; y < _imageSize.Height; y++)
            {
                SetPixel24Bpp(x, y, CalculateMandelbrotPoint(x0, ScaleYPosition(y), _palette));
            }
        }

        /// <summary>
        /// Calculates a row of fractal points for a 24bit depth per pixel image 
        /// colours the pixels according to the 'escape-time' returned.
        /// For x = 0 -> width
        ///via LockData
        /// </summary>
        /// <param name="y">row coordinate</param>
        public void CalculateMandelbrotRow(int y)
        {
            double y0 = ScaleYPosition(y);

            for (int x = 0; x < _imageSize.Width; x++)
            {
                SetPixel24Bpp(x, y, CalculateMandelbrotPoint(ScaleXPosition(x), y0, _palette));
            }
        }

        /// <summary>
        /// Fastest version of pixel colouring in row of image
        /// writes to locked bitmap buffer of bytes
        /// each colour channel is a byte + padding for sizing (byte)
        /// 
        /// usually 
        /// 
        /// blue = y * (_lockData.Stride * i)
        /// green = y * (_lockData.Stride * i+1)
        /// red = y * (_lockData.Stride * i+2)
        /// </summary>
        /// <param name="y"></param>
        public void CalculateMandelbrotRowFaster(int y)
        {
            double y0 = ScaleYPosition(y);
            int startIndex = _lockData.Stride * y ;

            for (int x = 0; x < _imageSize.Width; x++)
            {
                Color c = CalculateMandelbrotPoint(ScaleXPosition(x), y0, _palette);
                _imageBuffer[startIndex] = c.B;
                _imageBuffer[startIndex + 1] = c.G;
                _imageBuffer[startIndex + 2] = c.R;
          
                //increments 3 to access colour channel for each pixel
                startIndex += 3;
            }
       
        }



		#endregion

		#region Rendering

		/// <summary>
        /// Clears bitmap and resizes bitmap if required
        /// </summary>
        protected void InitBmp()
        {
            _bmp = new Bitmap(_imageSize.Width, _imageSize.Height, PixelFormat.Format24bppRgb);

            //clear image
            using (Graphics gfx = Graphics.FromImage(_bmp))
                gfx.Clear(_palette.Colours[0]);
            _isCurrent = false;
        }

        /// <summary>
        /// Renders an image of the fractal set within the range provided by the _range
        /// rectangle in the CArtesian plane (number system to pixels). The image is a bitmap
        /// </summary>
        /// <returns>an image of the fractal in the range and size as provided by the fractal 
        /// obj and the image size obj</returns>
        public Bitmap Render()
        {
            //make list of args
            List<Argument<int>> args = new List<Argument<int>>();

            //build task args
            for (int y = 0; y < _imageSize.Height; y++)
            {
                args.Add(new Argument<int>(y));
            }

            LockImg(ImageLockMode.ReadWrite);

            WaitableTaskList taskList = TaskFactory.Create<int>(CalculateMandelbrotRowFaster, args.ToArray());

            try
            {
                taskList.BeginAll();

                // wait for Mandelbrot rows to be calculated
                taskList.WaitComplete(Application.DoEvents);

                if (_useAnisotropicFilter)
                    AnisotropicFilterParallel(_anisotropicIterationCount);
            }
            finally 
            {
                UnLockImg(true);
                _isCurrent = true;
            }


            return GetBitmap();
        }

        /// <summary>
        /// non-animated rendering//looks cool when using the escape value as iteration in drawing
        /// can get some cool emerging fractals
        /// </summary>
        public Bitmap RenderInSeries() 
        {
            LockImg(ImageLockMode.ReadWrite);

            for (int x = 0; x < _imageSize.Width; x++)
            {
                double x0 = ScaleXPosition(x);
                for (int y = 0; y < _imageSize.Height; y++)
                {
                    double y0 = ScaleYPosition(y);
                    SetPixel24Bpp(x, y, CalculateMandelbrotPoint(x0, y0, _palette));
                }
            }

            UnLockImg(true);

            return GetBitmap();
        }

		#endregion

		#region static fractal functions

		/// <summary>
        /// Calculates the mandelbrot set at the point provided
        /// It uses the escape-time algorithm and uses the escape time as a
        /// color value to colour a 2D rendering. The escape-time cut-off
        /// it defined by the length of the Palette obj
        /// </summary>
        /// <param name="x0">Set iteration term using [ (Xn*Xn - Yn*Yn) + x0 where Xn = 0; x0 is set ]</param>
        /// <param name="y0">Set iteration terms using [2*Xn*Yn + y0]</param>
        /// <returns>a colour from the degree_color_range corresponding as the return for 
        /// the 'escape time' resolved for the point at an iteration limit cut-off of degree_color_range</returns>
        public static Color CalculateMandelbrotPoint(double x0, double y0, Palette p)
        {
            // heart of the fractal is here:
            double xi = 0;
            double yi = 0;

            int i = 0;
            while (xi * xi + yi * yi < 4 && i < p.Colours.Length)
            {
                double tmp = xi * xi - yi * yi + x0;
                yi = 2 * xi * yi + y0;
                xi = tmp;

                i++;
            }

            return p.Colours[i-1];
        }

        /// <summary>
        /// calculates a 'zoomed' range given the argument parameters
        /// translates the current _range field obj based on the _imgSize obj 
        /// sizing to calculate a new range that effectively zooms by using the 
        /// zoomRegion.
        /// </summary>
        /// <param name="currentRange">a rectangle
        /// in the cartesian plane to use as context for zoomRegion (which is in image coordinates) </param>
        /// <param name="imageSize">size of current image the zoomRegion coordinates reference </param>
        /// <param name="zoomRegion">rectangle obj in image coodinates to relate points in the currentRange to </param>
        /// <returns>a new rectangle obj representing a rescaling of the currentRange (using the image size obj and converting
        /// the zoomRegion rectangle obj to that range)</returns>
        public static RectangleD GetZoomToRectangle(RectangleD currentRange, Size imageSize, Rectangle zoomRegion)
        {
            // determine size of region within the original 'screen' or image plane s.t. we can
            // progress our computations with a given Mandelbrot fn. for each y and x
            double scaleWidth = currentRange.Width / imageSize.Width;
            double scaleHeight = currentRange.Height / imageSize.Height;

            //to calculate the new zoom region we take the current range parameter and scale it down (reduce it)
            // using our screen dimensions to move it from pixels - to cartesian coords.
            //
            // => we take the new zoomRegion rectangle from the screen/image and map it to this new space to give
            //    a more detailed reading of our iteration function	          

            double fractalLeft = scaleWidth * zoomRegion.Left + currentRange.Left;
            double fractalWidth = scaleWidth * zoomRegion.Width;

            double fractalTop = scaleHeight * zoomRegion.Top + currentRange.Top;
            double fractalHeight = scaleHeight * zoomRegion.Height;

            //return our new rectangle representing the new section of teh cartesian plane to map to the screen
            return new RectangleD(fractalLeft, fractalTop, fractalWidth, fractalHeight);
        }

        /// <summary>
        /// given a number <see cref="value"/> between zero and <see cref="max"/>
        /// finds the number in the range of <see cref="scaleMin"/> to <see cref="scaleMax"/>
        /// proportional to the value of <see cref="value"/> in 0..<see cref="max"/>
        /// </summary>
        public static double Scale(int value, int max, double scaleMin, double scaleMax)
        {
            return ((double)value / (double)max) * (scaleMax - scaleMin) + scaleMin;
        }

        /// <summary>
        /// Initialises and draws a Mandelbrot (escape time) rendering 
        /// We then return the rendering as a Bitmap
        /// </summary>
        /// <param name="width">width of the rendered image</param>
        /// <param name="height">height of the rendered image</param>
        /// <returns>a Bitmap constructed using an escape-time algorithm to calculate 'Mandelbrot' point colours</returns>
        public static Bitmap CreateMandelbrotSeries(int width, int height, Color[] colorPoints, int paletteLength)
        {
            //dummy generator for static function
            EscapeTimeFractalGenerator generator = new EscapeTimeFractalGenerator(width, height, colorPoints, paletteLength);
            generator.LockImg(ImageLockMode.ReadWrite);

            for (int x = 0; x < width; x++)
            {
                double x0 = generator.ScaleXPosition(x);

                for (int i = 0; i < height; i++)
                {
                    double y0 = generator.ScaleYPosition(i);

                    Color c = CalculateMandelbrotPoint(x0, y0, generator._palette);
                    generator.SetPixel24Bpp(x, i, c);
                }

                Console.WriteLine("Complete: " + ((float)x / (float)width) * 100f);
            }

            generator.UnLockImg(true);

            return generator._bmp;
        }
		#endregion

    }
}
