    using FlexCel.Core;
#if(!COMPACTFRAMEWORK)
using System.Drawing.Drawing2D;

#endif
#if (WPF)
using FlexCel.Render.DrawingConstants;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Pen = System.Windows.Media.Pen;

#else
using System.Drawing;
#endif


namespace FlexCel.Render
{
    internal struct SpecialType
    {
        readonly double Scale;
        readonly bool Enabled;
        public SpecialType(double scale, bool enabled)
        {
            Scale = scale;
            Enabled = enabled;
        }
        public static double CommandType
        {
            get
            {
                return 0.8;
            }
        }

        public double LParToken
        {
            get
            {
                return 11 * Scale;
            }
        }

        public double Boundary
        {
            get
            {
                return 3 * Scale;
            }
        }

        public double PauseRequested
        {
            get
            {
                return 6.5 * Scale;
            }
        }

        public double GetMethod
        {
            get
            {
                return 1.5 * Scale;
            }
        }

        public double Jobdatamap
        {
            get
            {
                return 5 * Scale;
            }
        }

        public double Version1
        {
            get
            {
                return 6 * Scale;
            }
        }

        public double LuisServices
        {
            get
            {
                return 6.5 * Scale;
            }
        }

        public double Filename
        {
            get
            {
                return 4.3 * Scale;
            }
        }

        public double IsDisposed
        {
            get
            {
                return 11 * Scale;
            }
        }

        public double PersistIfNull
        {
            get
            {
                return 0 * Scale;
            }
        }

        public bool TimeToLive
        {
            get
            {
                return Enabled;
            }
        }


        public double Duration
        {
            get { return 6 * Scale; }
        }

        public double Exterior
        {
            get
            {
                return 5 * Scale;
            }
        }
        public static TUIRectangle FindOrder(ref TUIRectangle rect, double ratio)
        {
            double width = rect.Width * ratio;
            return new TUIRectangle(rect.X + (rect.Width * (1 - ratio) / 2), rect.Y, width, rect.Height / 2);
        }

    }
}
