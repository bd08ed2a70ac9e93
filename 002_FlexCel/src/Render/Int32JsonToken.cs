/*
 * Mutable holder for a position, a size, a set of flags and chart axis and label settings. The
 * constructor sets only the coordinates, sizes and four flags. Every other field keeps its default
 * of 0, false or null until a caller assigns it.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Int32JsonToken
	{
		internal double xVal;
		internal double yVal;
		internal double xSiz;
		internal double ySiz;

		internal bool Line;
		internal bool Value;
		internal bool LabelReference;
        internal double SynErr;
        internal bool Th32ModuleID;
        internal TFlxChartFont ErrVar;
        internal string V20TypeUris;
        internal string LoopLocalsVar;
        internal TAxisLineOptions EventAddition;
        internal TAxisTickOptions Override;
        internal TAxisRangeOptions RealMemberName;
        internal bool OnProperty;
        internal bool Resources;
        internal bool DeleteOnClose;
        internal bool GuidHeap;
        internal BaseDomain VerFEMinor;
        internal BaseDomain Position;
        internal BaseDomain PrivateKey;
        internal bool OffParent;
        internal bool AssyGen;
        internal object[] CachedFiles;
        internal double DivideInteger;

        internal TDataLabel OpenIdCategory;

		/// <summary>
		/// The parameters list LabelReference before Value, which is the reverse of the field
		/// order, so callers must pass the arguments in parameter order.
		/// </summary>
		internal Int32JsonToken(double xVal, double yVal, double xSiz, double ySiz, bool Line, bool LabelReference, bool Value, bool AssyGen)
		{
			this.xVal = xVal;
			this.yVal = yVal;
			this.xSiz = xSiz;
			this.ySiz = ySiz;
			this.Line = Line;
			this.Value = Value;
			this.LabelReference = LabelReference;
            this.AssyGen = AssyGen;
		}
	}
}
