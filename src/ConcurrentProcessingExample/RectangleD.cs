/*
 * A double-precision rectangle that stores both the edge form and the position/size form of the
 * same box. It can be built from doubles, from Point and Size, from int edges or from two corner
 * points, and it is compared by value on X, Y, Width and Height.
 */
using System;
using System.Drawing;

namespace ConcurrentProcessingExample
{
    public struct RectangleD
    {
        /// <summary>
        /// The fields are public and independent. The constructors keep Left == X, Top == Y, Right
        /// == X + Width and Bottom == Y + Height, but assigning one later does not update the
        /// others.
        /// </summary>
        public double Left;
        public double Top;
        public double Width;
        public double Height;
        public double Right;
        public double Bottom;
        public double X;
        public double Y;

        public static RectangleD Empty
        {
            get
            {
                return empty;
            }
        }
        /// <summary>
        /// All four values are -1, so Right and Bottom come out as -2; IsEmpty matches only this
        /// exact position and size.
        /// </summary>
        private static RectangleD empty = new RectangleD(-1d, -1d, -1d, -1d);

        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Top = y;
            Left = x;
            Right = x + width;
            Bottom = y + height;
        }

        /// <summary>
        /// Casting p.X to double makes overload resolution pick the x, y, width, height
        /// constructor; with all-int arguments the int edge constructor would be chosen instead.
        /// </summary>
        public RectangleD(Point p, Size s)
            : this((double)p.X, p.Y, s.Width, s.Height)
        {
        }

        /// <summary>
        /// Takes edges in the order top, left, right, bottom, and any call with four int values
        /// lands here: (10, 20, 50, 40) gives X 20, Y 10, Width 30, Height 30.
        /// </summary>
        public RectangleD(int top, int left, int right, int bottom)
        {
            X = left;
            Y = top;
            Width = right - left;
            Height = bottom - top;
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        /// <summary>
        /// Orders each axis so the corners may be given either way round; equal coordinates give
        /// zero width or height.
        /// </summary>
        public RectangleD(Point a, Point b)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            if (a.X < b.X)
            {
                left = a.X;
                right = b.X;
            }
            else
            {
                left = b.X;
                right = a.X;
            }
            if (a.Y < b.Y)
            {
                top = a.Y;
                bottom = b.Y;
            }
            else
            {
                top = b.Y;
                bottom = a.Y;
            }

            X = left;
            Y = top;
            Top = top;
            Bottom = bottom;
            Left = left;
            Right = right;
            Width = right - left;
            Height = bottom - top;

        }

        /// <summary>
        /// Right, Bottom, Left and Top are not compared.
        /// </summary>
        public bool Equals(RectangleD rect)
        {
            return rect.X == X && rect.Y == Y && rect.Width == Width && rect.Height == Height;
        }

        public override bool Equals(object obj)
        {
            if (obj is RectangleD)
                return Equals((RectangleD)obj);
            else return base.Equals(obj);
        }

        public bool IsEmpty()
        {
            return Equals(empty);
        }
    }
}
