/*
 * Holds a group of chart settings: several numbers and flags, a chart font, two strings, axis
 * line, wall fill, tick and range options, three table queries, an object array and a data label.
 * The constructor assigns eight fields. All other fields keep their defaults (0, false or null)
 * until they are assigned directly.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
	internal class APersistentSet 
	{
        internal double HasValue;
		internal double SparseFile; 
        internal double Endpoints; 
		internal double ModeSwitch; 
		internal bool LastModified;
		internal bool RestParm;
        internal bool ImageWidth;
        internal double ForceEnv;
        internal double PreviewHeight;
		internal bool MonitoringBus;

        internal TFlxChartFont Version1MD5;

		internal string StateDisplay;

		internal string WriterType;

        internal TAxisLineOptions HttpRequest;
        internal ChartWallFillOptions SignedVersion;
        internal TAxisTickOptions Snapshots;
        internal TAxisRangeOptions UnknownBang;

        internal bool ProtectThunk;
        internal bool KnownTypeCode;
        internal bool RequestType;

        internal bool InlineR;

		internal BaseTableQuery Inherits;
		internal BaseTableQuery Chunk;
		internal BaseTableQuery DockObjects;

		internal bool TypeTable; 

		internal bool UsernameLabel;

		internal object[] HashLock;

        internal TDataLabel InEquality;

            /// <summary>
            /// Sets the four numbers and four of the flags. The parameter order puts imageWidth
            /// before restParm, unlike the field order.
            /// </summary>
            internal APersistentSet(double hasValue, double sparseFile, double endpoints, double modeSwitch, bool lastModified, bool imageWidth, bool restParm, bool usernameLabel)
            {
                this.HasValue = hasValue;
                this.SparseFile = sparseFile;
                this.Endpoints = endpoints;
                this.ModeSwitch = modeSwitch;
                this.LastModified = lastModified;
                this.ImageWidth = imageWidth;
                this.RestParm = restParm;
                this.UsernameLabel = usernameLabel;
            }
    }
}
