using System.Linq;
using System.Drawing;
using System.Threading;
using System.Drawing.Drawing2D;

namespace ConcurrentProcessingExample
{
    /// <summary>
    /// Builder type to contain functions which 'create' coloured palettes for us to 
    /// convert escape-times rendered images into coloured renderings.
    /// </summary>
    public class Palette
    {
		#region Members

		#region colours and name

		public Color[] Colours { get; private set; }
        public string Name { get; private set; }
		#endregion

		#region Bitmap of Palette (for diagramatic inspection)

		private Bitmap _bmp = null;
		#endregion

		#endregion

		#region Thread safety - Lock object
		private static object _locker = new object();
		#endregion

		#region static private Palette members

		#region private store members

		#region default rainbow 
		private static Palette _rainbow = null;
		#endregion

		#region gray scale 
		private static Palette _gray = null;
        #endregion

		#region Circular gray scale palette
		private static Palette _grayCircle = null;
		#endregion

		#region Circular negative gray
		private static Palette _grayCircleNeg = null;
		#endregion

		#region ice blue 
		private static Palette _iceBlue = null;
        #endregion

		#region fire 
		private static Palette _fire = null;
        #endregion

        #region blue-green-yellow
        private static Palette _blueGreenYellow = null;
		#endregion

		#endregion

		#region Public Properties

		/// <summary>
		/// Default rainbow Palette
		/// </summary>
		public static Palette Rainbow
        {
            get
            {
                lock (_locker)
                {
                    if (_rainbow == null)
                    {
                        _rainbow = CreateGradient(
                             new Color[]{ Color.Blue, 
                                           Color.Indigo, 
                                           Color.Violet, 
                                           Color.Red, 
                                           Color.Orange, 
                                           Color.Yellow, 
                                           Color.Green
                                        }, 1000);

                        _rainbow.Name = "Rainbow";
                    }
                }
    
                return _rainbow;
            }
        }

        /// <summary>
        /// Simple Gray scale from black - white gradient
        /// </summary>
        public static Palette GrayScale
        {
            get
            {
                lock (_locker)
                {
                    if (_gray == null)
                    {
                        _gray = CreateGradient(new Color[] { Color.Black, Color.White }, 256);
                        _gray.Name = "Gray Scale";
                    }
                }

                return _gray;
            }
        }

        /// <summary>
        /// Circular grayscale palette from Black-White-Black
        /// </summary>
        public static Palette GrayScaleCircular
        {
            get
            {
                lock (_locker)
                {
                    if (_grayCircle == null)
                    {
                        _grayCircle = CreateGradient(new Color[] { Color.Black, 
                                                                   Color.White, 
                                                                   Color.Black }, 512);
                        _grayCircle.Name = "Grayscale Circular";
                    }
                }

                return _grayCircle;
            }
        }

		/// <summary>
		/// Circular grayscale palette from White-Black-White
		/// </summary>
		public static Palette NegativeGreyScaleCircular
		{
			get
			{
				lock (_locker)
				{
					if (_grayCircleNeg == null)
					{
						_grayCircleNeg = CreateGradient(new Color[] { Color.White,
                                                                      Color.Black,
                                                                      Color.White}, 512);
						_grayCircleNeg.Name = "Negative Grayscale Circular";
					}
				}

				return _grayCircleNeg;
			}
		}

		/// <summary>
		/// Ice blue cirular Palette
		/// </summary>
		public static Palette IceBlue
        {
            get
            {
                lock (_locker)
                {
                    if (_iceBlue == null)
                    {
                        _iceBlue = CreateGradient(new Color[] { Color.Black, 
                                                                Color.Blue, 
                                                                Color.Cyan, 
                                                                Color.White, 
                                                                Color.Turquoise, 
                                                                Color.Blue, 
                                                                Color.DarkBlue
                                                              }, 1024);
                        _iceBlue.Name = "Ice Blue";
                    }
                }

                return _iceBlue;
            }
        }
        
        public static Palette Fire
        {
            get
            {
                lock (_locker)
                {
                    if (_fire == null)
                    {
                        _fire = CreateGradient(new Color[]{ Color.Black, 
                                                            Color.Red, 
                                                            Color.Orange, 
                                                            Color.Yellow, 
                                                            Color.Gray, 
                                                            Color.White }, 1024);
                        _fire.Name = "Fire";
                    }
                }

                return _fire;
            }
        }
        
        public static Palette BlueGreenYellow
        {
            get
            {
                lock (_locker)
                {
                    if (_blueGreenYellow == null)
                    {
                        _blueGreenYellow = CreateGradient(new Color[] { Color.Blue,
                                                                        Color.Green,
                                                                        Color.LightGreen,
                                                                        Color.Yellow}, 1024);
                        _blueGreenYellow.Name = "Blue-Green-Yellow";
                    }
                }

                return _blueGreenYellow;
            }
        
        }

		#endregion

		#endregion

		/// <summary>
		/// Returns a bitmap of the palette gradient
		/// </summary>
		public Bitmap GetPaletteImage()
        {
            lock (_locker)
            {
                if (_bmp == null)
                {
                    int imgWidth = 200;
                    int imgHeight = 25;

                    _bmp = new Bitmap(imgWidth,imgHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    
                    Graphics gfx = Graphics.FromImage(_bmp);
                    
                    //the scale of the palette colours
                    float scaleHorizontal = (float)imgWidth / (float)Colours.Length;
                    
                    for (int i = 0; i < Colours.Length; i++)
                    {
                        int pos = (int)(i * scaleHorizontal);
                        
                        using (Pen pen = new Pen(Colours[i]))
                            gfx.DrawLine(pen, new Point(pos, 0), new Point(pos, imgHeight));
                    }
                    gfx.Dispose();
                }
            }

            return _bmp;
        }

        public override string ToString()
        {
            return Name + " (" + Colours.Length + ")";
        }

        /// <summary>
        /// Creates a gradient by calculating linear colour increment from first colour to second colour
        /// </summary>
        /// <param name="colourPoints">array of colours for Palette</param>
        /// <param name="length">number of colour values in the gradient returned</param>
        /// <returns>a palette with colours which increment from initial colour to second colour (of length=length)</returns>
        public static Palette CreateGradient(Color[] colourPoints, int length)
        {
            int range = length / (colourPoints.Length - 1);

            int index = 0;

            Palette gradient = new Palette() { Colours = new Color[length] };
            

            Color? previous = null;

            //foreach pair of Colours in the gradient points we scale it to a range determined by the length we want
            foreach (Color c in colourPoints)
            {
                if (previous != null)
                {
                    //the range of colours between the gradient pairs
                    int rValRange = (c.R - previous.Value.R);
                    int gValRange = (c.G - previous.Value.G);
                    int bValRange = (c.B - previous.Value.B);

                    //the change in the colours between gradient pairs
                    float rDelta = (float)rValRange / (float)range;
                    float gDelta = (float)gValRange / (float)range;
                    float bDelta = (float)bValRange / (float)range;

                    for (int i = 0; i < range; i++)
                    {
                        //we do some range checking
                        int rResult = (int)(previous.Value.R + (rDelta * i));
                        if (rResult > 255)
                            rResult = 255;
                        if (rResult < 0)
                            rResult = 0;

                        int gResult = (int)(previous.Value.G + (gDelta * i));
                        if (gResult > 255)
                            gResult = 255;
                        if (gResult < 0)
                            gResult = 0;

                        int bResult = (int)(previous.Value.B + (bDelta * i));
                        if (bResult > 255)
                            bResult = 255;
                        if (bResult < 0)
                            bResult = 0;

                        //we add a new colour based on the range delta from each original paired colour
                        gradient.Colours[index] = Color.FromArgb(rResult, gResult, bResult);
                        index++;
                    }
                }

                previous = c;
            }

            //If less colours in gradient points than palette length i.e. still nulls
            // we finish the gradient colours with the last pair in the gradienet points
            while (index < gradient.Colours.Length)
            {
                //the increment operator adds by 1 at the end of the operation
                gradient.Colours[index++] = previous.Value;
            }

            return gradient;
        }
   
    }
}
