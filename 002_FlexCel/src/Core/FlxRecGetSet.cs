/*
 * Holds per-function metadata for worksheet formulas and maps argument positions to their expected
 * kind through a compact type string. It also defines fixed-size byte-buffer records whose
 * properties read and write integers at fixed offsets through ByteArrayOps. Arrow helpers for
 * drawn lines turn a pen's head and tail arrow settings into triangle, stealth, diamond, open or
 * oval shapes at a line's ends. A companion routine pulls the line's end points inward so the
 * stroke stops under a Normal or Stealth arrow. The remaining enums, structs and interfaces only
 * declare constants and members.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Permissions;

namespace FlexCel.Core
{
    /// <summary>
    /// Immutable core data (id, name, argument bounds, return type, parameter type string) is set
    /// once by the first constructor; every other constructor chains to it and then sets one or
    /// more of the optional extras.
    /// </summary>
    internal class TWorksheetFunctionInfo
    {
        private readonly int fId;
        private readonly string fName;
        private readonly int fMinArgs;
        private readonly int fMaxArgs;
        /// <summary>
        /// Stored as the negation of the constructor's bValue argument, so passing true makes
        /// AbsolutePath report false.
        /// </summary>
        private readonly bool fHasArgs;
        private readonly TFmReturnType fReturnType;
        /// <summary>
        /// One character per argument, read by SetupProcess; an optional '(' opens a repeating
        /// group that ends with the string's last character.
        /// </summary>
        private readonly string fParamTypes;
        private readonly bool fIsMacroFunc;
        /// <summary>
        /// Readonly, so only the two constructors that take a GetGuidFunc can give it a value other
        /// than its default.
        /// </summary>
        public readonly GetGuidFunc AsyncWaitEvent;
        /// <summary>
        /// These three public flags are mutable after construction; IsVirtual reads RefCount and
        /// AddressOf to choose a name prefix.
        /// </summary>
        public bool RefCount;
        public bool FnDo14;
        public bool AddressOf;

        public TWorksheetFunctionInfo(int lfOrder, string aName, int table, int m_pLockInfo, bool bValue, TFmReturnType fctType, string aMetaData)
        {
            // Only the name is checked for null; aMetaData is stored as given and is dereferenced
            // later by SetupProcess.
            if (aName == null) throw new ArgumentNullException("aName");

            fId = lfOrder;
            fName = aName;
            this.fMinArgs = table;
            fMaxArgs = m_pLockInfo;
            fHasArgs = !bValue;
            fReturnType = fctType;
            fParamTypes = aMetaData;
        }

        public TWorksheetFunctionInfo(int lfOrder, string aName, int flags, int status, bool bValue, TFmReturnType fctType, string aMetaData, bool b)
            : this(lfOrder, aName, flags, status, bValue, fctType, aMetaData)
        {
            fIsMacroFunc = b;
        }

        public TWorksheetFunctionInfo(int lfOrder, string aName, int flags, int status, bool bValue, TFmReturnType fctType, string aMetaData, bool b, GetGuidFunc value)
            : this(lfOrder, aName, flags, status, bValue, fctType, aMetaData, b)
        {
            AsyncWaitEvent = value;
        }

        /// <summary>
        /// Sets RefCount and FnDo14 and leaves AddressOf false; use the overload below to set
        /// AddressOf as well.
        /// </summary>
        public TWorksheetFunctionInfo(int lfOrder, string aName, int i, int status, bool b, TFmReturnType returnType, string aMetaData, bool refCount, bool fnDo14)
            : this(lfOrder, aName, i, status, b, returnType, aMetaData)
        {
            this.RefCount = refCount;
            this.FnDo14 = fnDo14;
            this.AddressOf = false;
        }

        public TWorksheetFunctionInfo(int lfOrder, string aName, int i, int status, bool b, TFmReturnType returnType, string aMetaData, bool refCount, bool fnDo14, bool addressOf)
            : this(lfOrder, aName, i, status, b, returnType, aMetaData)
        {
            this.RefCount = refCount;
            this.FnDo14 = fnDo14;
            this.AddressOf = addressOf;
        }

        public TWorksheetFunctionInfo(int lfOrder, string aName, int table, int status, bool b, TFmReturnType returnType, string aMetaData, GetGuidFunc value)
            : this(lfOrder, aName, table, status, b, returnType, aMetaData)
        {
            AsyncWaitEvent = value;
        }

        public int Counter6 {get {return fId;}}
        public string ResourceFiles {get {return fName;}}
        public int DequeueCount {get {return fMinArgs;}}
        /// <summary>
        /// When FlxConsts.Ambdata is v97_2003, the upper bound is capped at 30, so a stored 255
        /// reads as 30; other versions see the stored value.
        /// </summary>
        public int SavePalette {get 
		{
			if (FlxConsts.Ambdata == TExcelVersion.v97_2003 && this.fMaxArgs > 30)
				return 30; 

			return fMaxArgs;
		}}

        public bool AbsolutePath {get {return fHasArgs;}}

        public bool HasContent {get 
		{
			return fIsMacroFunc;
		}}

        public TFmReturnType LibraryVersion {get {return fReturnType;}}
        public string RemoveAccessor {get {return fParamTypes;}}

        /// <summary>
        /// Maps a zero-based argument index to the kind its character in fParamTypes stands for, so
        /// callers can ask for indexes past the string's end. With "AV(RV)", '(' is at 2: index 0
        /// gives 'A', index 2 shifts to 3 ('R'), index 3 shifts to 4 ('V'), and index 4 shifts to
        /// 5, which is past the shortened end 4, so it wraps to 3 + (2 % 2) = 3 ('R'). The group
        /// "RV" then keeps cycling. Without '(', any index past the end reads the last character.
        /// </summary>
        public TFmReturnType SetupProcess(int i)
        {
            // fParamTypes is read one character per argument, and an optional '(' marks where a
            // repeating group begins.
            int par = fParamTypes.IndexOf("(", System.StringComparison.Ordinal);


            // mLen is the last index that can be read; when a group exists it shrinks by one so
            // the closing ')' is never read.
            int mLen = fParamTypes.Length - 1;
            if (par >= 0 && (i >= par)) 
            {
                // Skips over the '(' character itself, since it is a marker and not an argument.
                i++;
                mLen--;
            }

            if (i > mLen)
            {
                if (par < 0)
                {
                    i = fParamTypes.Length - 1;
                }
                else
                {
                    // parLen is the count of characters strictly between '(' and the final ')',
                    // and the modulo makes the index cycle within that span.
                    int parLen = fParamTypes.Length - par - 2;
                    i = par + 1 + ((i - par - 1) % parLen);
                }
            }

            switch (fParamTypes[i])
            {
                case 'A':
                    return TFmReturnType.Array;
                case 'R':
                    return TFmReturnType.Ref;
                case 'V':
                    return TFmReturnType.Value;
                case '-':
                    return TFmReturnType.Value;
                default:
                    // Any character other than A, R, V or '-' is treated as an internal error.
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return TFmReturnType.Value; //not reached.
            }
        }

		public string IsVirtual
		{
			get
			{
				// AddressOf takes precedence over RefCount; when neither flag is set the result is
				// null, meaning the name gets no prefix.
				if (this.AddressOf) return "_xlfn._xlws." + this.ResourceFiles;
				if (!RefCount) return null;
				return "_xlfn." + this.ResourceFiles;
			}
		}
    }


    /// <summary>
    /// Fixed 6-byte record: a uint at fName 0 and a UInt16 at fName 4.
    /// </summary>
    internal struct LRUCache
    {
	  public Byte[] FontSelector;
	  public const int Castclass = 6;

	  /// <summary>
	  /// A default LRUCache has a null FontSelector; this factory gives it a zeroed buffer of
	  /// Castclass bytes for the accessors below to work on.
	  /// </summary>
	  public static LRUCache AddUndefine()
	  {
		  return new LRUCache{FontSelector = new byte[LRUCache.Castclass]};
	  }

        #region properties
        public uint TokenPosition { get { return (uint)ByteArrayOps.GetUInt32(FontSelector, 0); } set { ByteArrayOps.SetUInt32(FontSelector, 0, value); } }
        public UInt16 TypeToValidate { get { return (UInt16) ByteArrayOps.GetUInt16(FontSelector, 4); } set { ByteArrayOps.SetUInt16(FontSelector, 4, (UInt16)value); } }
        #endregion
    }
	
	internal struct HtmlHelpers
    {
	  public Byte[] DataCapture;
	  public const int ChainConfigs = 4;
	
	  /// <summary>
	  /// Creates the 4-byte buffer that the single uint accessor at offset 0 fills exactly.
	  /// </summary>
	  public static HtmlHelpers CollectTitle()
	  {
		  return new HtmlHelpers{DataCapture = new byte[ChainConfigs]};
	  }
	
        #region properties
        public uint Extrainfo { get { return (uint)ByteArrayOps.GetUInt32(DataCapture, 0); } set { ByteArrayOps.SetUInt32(DataCapture, 0, value); } }
        #endregion
    }
	
	internal struct OpenIdSelector
    {
	  public Byte[] LeftOperand;
	  /// <summary>
	  /// 14 bytes are three UInt16 values at offsets 0, 2 and 4 (6 bytes) followed by two uint
	  /// values at 6 and 10, which end exactly at byte 14.
	  /// </summary>
	  public const int PngOptimizer = 14;
	
	  public static OpenIdSelector WhenOther()
	  {
		  return new OpenIdSelector{LeftOperand = new byte[PngOptimizer]};
	  }
	
        #region properties
        public UInt16 CustomState { get { return (UInt16) ByteArrayOps.GetUInt16(LeftOperand, 0); } set { ByteArrayOps.SetUInt16(LeftOperand, 0, (UInt16)value); } }
        public UInt16 FirstExtent { get { return (UInt16) ByteArrayOps.GetUInt16(LeftOperand, 2); } set { ByteArrayOps.SetUInt16(LeftOperand, 2, (UInt16)value); } }
        public UInt16 AggregateId { get { return (UInt16) ByteArrayOps.GetUInt16(LeftOperand, 4); } set { ByteArrayOps.SetUInt16(LeftOperand, 4, (UInt16)value); } }
        public uint NewMember { get { return (uint)ByteArrayOps.GetUInt32(LeftOperand, 6); } set { ByteArrayOps.SetUInt32(LeftOperand, 6, value); } }
        public uint NodeType { get { return (uint)ByteArrayOps.GetUInt32(LeftOperand, 10); } set { ByteArrayOps.SetUInt32(LeftOperand, 10, value); } }
        #endregion
    }
	
	internal struct DiscardReader
    {
	  public Byte[] EventXml;
	  /// <summary>
	  /// 20 bytes are two uint values at 0 and 4, an Int64 at 8 that takes 8 bytes, and a uint at
	  /// 16 that ends at byte 20.
	  /// </summary>
	  public const int OwningRuntime = 20;
	
	  public static DiscardReader RouteExecuting()
	  {
		  return new DiscardReader{EventXml = new byte[OwningRuntime]};
	  }
	
        #region properties
        public uint StartKey { get { return (uint)ByteArrayOps.GetUInt32(EventXml, 0); } set { ByteArrayOps.SetUInt32(EventXml, 0, value); } }
        public uint AnotherId { get { return (uint)ByteArrayOps.GetUInt32(EventXml, 4); } set { ByteArrayOps.SetUInt32(EventXml, 4, value); } }
        public long Streamable { get { return (long) ByteArrayOps.GetInt64(EventXml, 8); } set { ByteArrayOps.SetInt64(EventXml, 8, value); } }
        public uint Facebook { get { return (uint)ByteArrayOps.GetUInt32(EventXml, 16); } set { ByteArrayOps.SetUInt32(EventXml, 16, value); } }
        #endregion
    }
	
    internal static class MockGetRequest
    {
        /// <summary>
        /// Multiplier for the arrow length: Small 2, Large 5, and 3 for any other value; UpsertData
        /// scales it by the pen size, while MouseUp uses it unscaled.
        /// </summary>
        static double DrawHead(TArrowLen len)
        {
            switch (len)
            {
                case TArrowLen.Small: return 2.0;
                case TArrowLen.Large: return 5.0;
                default: return 3.0;
            }
        }

        /// <summary>
        /// Same 2, 3 or 5 multiplier scheme as DrawHead, applied to the arrow width.
        /// </summary>
        static double DrawTail(TArrowWidth width)
        {
            switch (width)
            {
                case TArrowWidth.Small: return 2.0;
                case TArrowWidth.Large: return 5.0;
                default: return 3.0;
            }
        }

        /// <summary>
        /// Treats (x, y) and (penWidth, penHeight) as the two ends of one straight segment: through
        /// UpsertData, the head arrow gets its tip at (x, y) and the tail arrow gets its tip at
        /// (penWidth, penHeight).
        /// </summary>
        internal static void Mutate(IFlxGraphics g, TUIPen pen, double x, double y, double penWidth, double penHeight,
             TClippingStyle clipMode)
        {
            UpsertData(g, pen, x, y, penWidth, penHeight, penWidth, penHeight, x, y, clipMode);
        }

        /// <summary>
        /// For a polyline, each arrow's direction is taken from the nearest point that differs from
        /// its end point, so repeated end points do not yield a zero-length direction. The head tip
        /// is points[0], and the tail tip is the last point.
        /// </summary>
        internal static void AddHtml(IFlxGraphics g, TUIPen pen, TPointF[] points, TClippingStyle clipMode)
        {
            int toCheckIdx;
            int toIgnoreIdx;
            int toIgnoreIdxEnd;

            if (!TrimLeft(points, out toCheckIdx, out toIgnoreIdx, out toIgnoreIdxEnd)) return;

            UpsertData(g, pen, points[toIgnoreIdxEnd].X, points[toIgnoreIdxEnd].Y, points[toCheckIdx-1].X, points[toCheckIdx-1].Y,
                points[toIgnoreIdx].X, points[toIgnoreIdx].Y, points[0].X, points[0].Y, clipMode);
        }

        /// <summary>
        /// For A, A, B, C, C this yields toCheckIdx 5, toIgnoreIdx 2 (the first point not equal to
        /// A) and toIgnoreIdxEnd 2 (the last point not equal to C). If every point is equal,
        /// toIgnoreIdx stops at Length-1 and toIgnoreIdxEnd reaches 0. Fewer than two points
        /// returns false, and callers then skip arrow work.
        /// </summary>
        private static bool TrimLeft(TPointF[] points, out int toCheckIdx, out int toIgnoreIdx, out int toIgnoreIdxEnd)
        {
            toCheckIdx = points.Length;
            if (toCheckIdx < 2)
            {
                toCheckIdx = 0;
                toIgnoreIdx = 0;
                toIgnoreIdxEnd = 0;
                return false;
            }

            //Exclude all the points equal to the first one at the start and the end points.
            for (toIgnoreIdx = 1; toIgnoreIdx < toCheckIdx - 1; toIgnoreIdx++)
            {
                if (points[toIgnoreIdx] != points[0]) break;
            }

            toIgnoreIdxEnd = toCheckIdx - 1;
            while (toIgnoreIdxEnd > 0)
            {
                if (points[toIgnoreIdxEnd] != points[toCheckIdx - 1]) break;
                toIgnoreIdxEnd--;
            }
            return true;
        }

        /// <summary>
        /// Argument order matters: the head arrow is drawn from (x3, y3) toward its tip at (x4,
        /// y4), and the tail arrow from (x2, y2) toward its tip at (x1, y1). A null pen draws
        /// nothing.
        /// </summary>
        internal static void UpsertData(IFlxGraphics g, TUIPen pen, double x2, double y2, double x1, double y1, double x3, double y3, 
            double x4, double y4, TClippingStyle clipMode)
        {
	        if (pen == null) return;

            //dx and dy are the arrow dimensions.
            //We don't calculate using exact dimensions, but what matters to the arrow head,
            //which is half the pen width.
            double dx = Math.Max(pen.Zoom100, pen.Width/2.0);
            // With Width 6 and a Zoom100 of at most 3, dx is 3, so a Medium arrow gets l = 9 and w
            // = 9, and a triangle reaches 2 * l = 18 back from its tip.
            double dy = dx;
            
            TArrowStyle type = pen.HeadArrow.Style;
            if (type != TArrowStyle.None)
            {
                double l = DrawHead(pen.HeadArrow.Len) * dx;
                double w = DrawTail(pen.HeadArrow.Width) * dy;
                DrawArrow(g, pen, x3, y3, x4, y4, type, l, w, clipMode);
            }

            type = pen.TailArrow.Style;
            if (type != TArrowStyle.None)
            {
                double l = DrawHead(pen.TailArrow.Len) * dx;
                double w = DrawTail(pen.TailArrow.Width) * dy;
                DrawArrow(g, pen, x2, y2, x1, y1, type, l, w, clipMode);
            }
        }

        /// <summary>
        /// The tip is (x2, y2), and the unit direction from (x1, y1) to it is (rmw, lmw); (lmw,
        /// -rmw) is the perpendicular used for the arrow's half-width w.
        /// </summary>
        static void DrawArrow(IFlxGraphics g, TUIPen pen, double x1, double y1, double x2, double y2, TArrowStyle type, double l, double w,
            TClippingStyle clipMode)
        {
            if (type == TArrowStyle.None || pen == null) return;

            double lmw, rmw;
            ShowMailList(x1, y1, x2, y2, out rmw, out lmw);

            // The oval ignores the line direction, since only the tip, l and w are passed to
            // BezierUtil.GetOval.
            if (type == TArrowStyle.Oval)
            {
                DrawEllipse(g, pen, x2, y2, l, w);
                return;
            }

            //first find out the points for the triangle
            //P0 is the base point
            //P1 is the right point
            //P2 is the left point
            //P3 is the optional middle point of the arrow.
            
            int len = 3;
            if (type == TArrowStyle.Stealth || type == TArrowStyle.Diamond) len = 4;
            TPointF[] points = new TPointF[len];

            if (type == TArrowStyle.Diamond)
            {
                // The diamond is centred on the tip and reaches l forward and back along the line
                // and w to each side.
                points[0] = new TPointF(x2 + w * lmw, y2 - w * rmw);
                points[1] = new TPointF(x2 + l * rmw, y2 + l * lmw);
                points[2] = new TPointF(x2 - w * lmw, y2 + w * rmw);
                points[3] = new TPointF(x2 - l * rmw, y2 - l * lmw);
            }
            else
            {
                // Triangle corners lie 2 * l behind the tip and w either side of the line, with
                // the tip itself in the middle of the array so the polygon runs base, tip, base.
                points[0] = new TPointF(x2 - 2 * l * rmw + w * lmw, y2 - 2 * l * lmw - w * rmw);
                points[1] = new TPointF(x2, y2);
                points[2] = new TPointF(x2 - 2 * l * rmw - w * lmw, y2 - 2 * l * lmw + w * rmw);
            }

            if (type == TArrowStyle.Stealth)
            {
                // The fourth point is a notch (4/3) * l behind the tip, inside the 2 * l base,
                // which gives the stealth shape its cut-in back. The polygon closes from it to
                // points[0].
                points[3] = new TPointF(x2 - 2*2.0/3.0*l * rmw, y2 - 2*2.0/3.0*l * lmw);
            }

            if (type == TArrowStyle.Open)
            {
                // Open arrows are drawn only when no clipping is requested, as an unfilled
                // polyline with a fresh round-capped pen of the same color and width. Either way
                // they return before the fill below.
                if (clipMode == TClippingStyle.None)
                {
                    using (TUIPen p = TUIPen.Create(pen.Color, pen.Width))
                    {
                        if (p != null)
                        {
                            p.LineCap = TLineCap.Round;
                            g.DrawLinesWithoutArrows(p, points);
                        }
                    }
                }
                return;
            }

            using (TUIBrush b = TUISolidBrush.Create(pen.Color))
            {
                // Filled with a solid brush of the pen's color and a null pen, so the shape has no
                // separate outline.
                g.DrawAndFillPolygon(null, b, points);
            }
        }

        /// <summary>
        /// Returns the distance and the unit direction from (x2, y2) to (x1, y1): from (0,0) to
        /// (3,4) gives h 5, cosT 0.6 and sinT 0.8. A component is computed only when its
        /// coordinates differ, so coincident points leave both at 0 instead of dividing 0 by 0.
        /// </summary>
        private static double ShowMailList(double x2, double y2, double x1, double y1, out double cosT, out double sinT)
        {
            double h = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
            cosT = 0.0;
            if (x1 != x2)
                cosT = (x1 - x2) / h;
            sinT = 0;
            if (y1 != y2)
                sinT = (y1 - y2) / h;
            return h;
        }

        private static void DrawEllipse(IFlxGraphics g, TUIPen pen, double x2, double y2, double l, double w)
        {
            TPointF[] points = BezierUtil.GetOval(x2 - l, y2 - w, l, w);

            if (pen != null)
            {
                using (TUIBrush b = TUISolidBrush.Create(pen.Color))
                {
                    g.DrawAndFillBeziersWithoutArrows(null, b, new TPointF[][]{ points }, new bool[]{true}, TClippingStyle.None);
                }
            }
        }

        /// <summary>
        /// Returns a new array of the same length in which the leading run equal to the first point
        /// becomes the pulled-in head and the trailing run equal to the last point becomes the
        /// pulled-in tail. For A, A, B, C, C that gives head, head, B, tail, tail. With no arrows
        /// or fewer than two points, the input array itself is returned.
        /// </summary>
        internal static TPointF[] OnSeatAssigned(TUIPen line, TPointF[] points)
        {
            if (line == null || (line.HeadArrow.Style == TArrowStyle.None && line.TailArrow.Style == TArrowStyle.None)) return points;

            int toCheckIdx;
            int toIgnoreIdx;
            int toIgnoreIdxEnd;
            if (!TrimLeft(points, out toCheckIdx, out toIgnoreIdx, out toIgnoreIdxEnd)) return points;

            TPointF head;
            TPointF tail;
            MouseUp(line, points[0].X, points[0].Y, points[toIgnoreIdx].X, points[toIgnoreIdx].Y,
                points[toIgnoreIdxEnd].X, points[toIgnoreIdxEnd].Y, points[toCheckIdx - 1].X, points[toCheckIdx - 1].Y, out head, out tail);

            TPointF[] results = new TPointF[points.Length];

            for (int i = 0; i < toIgnoreIdx; i++ )
                results[i] = head;

            for (int i = toIgnoreIdx; i <= toIgnoreIdxEnd; i++)
                results[i] = points[i];

            for (int i = toIgnoreIdxEnd + 1; i < results.Length; i++)
                results[i] = tail;

            return results;
        }

        /// <summary>
        /// Moves each end inward by the length a Normal or Stealth arrow covers, so the line stops
        /// under the arrow instead of poking past its tip. Unlike UpsertData, dx is the full pen
        /// width and l and w stay unscaled multipliers.
        /// </summary>
        public static void MouseUp(TUIPen line, double x, double y, double x2, double y2, double x3, double y3, double x4, double y4, out TPointF head, out TPointF tail)
        {
            if (line == null || (line.HeadArrow.Style == TArrowStyle.None && line.TailArrow.Style == TArrowStyle.None))
            {
                head = new TPointF(x, y);
                tail = new TPointF(x4, y4);
                return;
            }

            double dx = line.Width;
            double w = DrawTail(line.HeadArrow.Width);
            double l = DrawHead(line.HeadArrow.Len);

            double tx = x;
            double ty = y;
            double cosT;
            double sinT;
            // The direction points from the head end toward the next distinct point, that is, into
            // the line.
            ShowMailList(x, y, x2, y2, out cosT, out sinT);
            MeasureArrow(line.HeadArrow.Style, ref tx, ref ty, l, dx, w, cosT, sinT);

            w = DrawTail(line.TailArrow.Width);
            l = DrawHead(line.TailArrow.Len);

            double tx2 = x4;
            double ty2 = y4;
            ShowMailList(x3, y3, x4, y4, out cosT, out sinT);
            // The tail direction runs toward the tail end, so it is negated to move the tail point
            // back into the line.
            MeasureArrow(line.TailArrow.Style, ref tx2, ref ty2, l, dx, w, -cosT, -sinT);

            head = new TPointF(tx, ty);
            tail = new TPointF(tx2, ty2);
        }

        /// <summary>
        /// Only Normal and Stealth move the point; other styles leave it unchanged. With l 3, w 3
        /// and dx 2, Normal moves it by 3 * 2 * 4 / 6 = 4, and Stealth moves it by 3 * 2 * 9 / 18 =
        /// 3.
        /// </summary>
        private static void MeasureArrow(TArrowStyle type, ref double tx, ref double ty, double l, double dx, double w, double cosT, 
            double sinT)
        {
            switch (type)
            {
                case TArrowStyle.Normal:
                    {
                        double f = l * dx * (1 + w) / (2 * w);
                        tx += f * cosT;
                        ty += f * sinT;
                    }
                    break;
                case TArrowStyle.Stealth:
                    {
                        double f = l * dx * (2 * w + 3) / (6 * w);
                        tx += f * cosT;
                        ty += f * sinT;
                    }
                    break;
            }
        }
    }
	
internal enum BindingConfig : int
{
	ByNameLookup,
	AddReplica,
	Narrowing
}
internal enum BlobBehaviors : int
{
	SystemTime,
	RetryContent,
	NtlmHeader,
	SecureConfig,
	KeyboardId,
	GetPointer,
	Fexpr
}
internal interface LayoutRenderer
{
	void PutBlockAsync(string WhileToken, TFlxFont MaximumAge);
}
internal struct BuilderKey
{
	internal int LineString;
	internal int StartY;
	internal TStructRefSection Level2;
	internal string FieldLayout;
	internal string SystemAssembly;
	internal bool AllPluginTypes;
	internal bool BorderFrame;
}
internal enum ChainPredicate : int
{
	NullResult,
	HttpMethods,
	OidGenerator,
	Color,
	TaskContentML,
	Atypes,
	SignedVersion
}
internal enum FieldTreeNode : int
{
	/// <summary>
	/// Starting at -1 makes LiteralSingle 0 and each following member one higher, up to
	/// HandlePackage at 7.
	/// </summary>
	TextLayer = -1,
	LiteralSingle,
	AssignmentsId,
	ByteArray,
	HashLock,
	Scales,
	TypeConverter,
	Nothing,
	HandlePackage
}
internal enum FeatureData : int
{
	SnException,
	CheckSum,
	StateDef,
	DefAttribute,
	UnquotedString,
	Response
}
internal struct Direction
{
	public string Encoders;
	public string CheckpointBuf;
	public string GroupCommon;
	public Person AddRole;
}
internal interface NodeSubsystems
{
	int GetObject(string KeyFile, int IsAlive, bool GeneratedCss);
	void ValidateCookie();
}
/// <summary>
/// Two values, 0 and 1; this is the type of TWorksheetFunctionInfo.AsyncWaitEvent.
/// </summary>
internal enum GetGuidFunc : int
{
	MethCallConv,
	DraggingState
}
internal enum GuidList : int
{
	IndexHint,
	CookieName,
	Improved,
	FileExtension,
	IsAccessor,
	CallvirtGetter,
	SafeSettlement
}
internal enum MemberGetter : int
{
	LogicNot,
	LoadStore,
	RightRole,
	ResponseStream,
	HaveName,
	Constructed,
	ReadDuration
}
internal enum MyModel : int
{
	UlOffset,
	DbPath,
	ContentLength,
	Newtable,
	FileBlobType,
	RootScope
}
internal enum NanoContainer : int
{
	NullableOfT,
	ConstantScope,
	RetryLimit
}
internal enum QiskitDriver : int
{
	SourceId,
	WordBorder,
	NewKeywordRole
}
internal enum RelationType : int
{
	NumLoBounds,
	Other,
	StateNoItems,
	Visuals,
	Positions,
	NamespaceID
}
internal enum Script : int
{
	UrlElement,
	UnknownFailure,
	Precision
}
internal enum Snippet : int
{
	RightWidth,
	SubSub,
	UseHttpPath,
	InvalidAmount,
	ServiceHandle,
	ReadIndex,
	BeforeResponse,
	SameAccess
}
/// <summary>
/// Numbering starts at 1 and runs consecutively to Cnested at 23. ShowHelpEnv restarts it at 25, so
/// 24 has no member. ForwardTimeout's explicit 47 matches the running count. TextWithId jumps to
/// 57, leaving 48 to 56 empty. The last five members take negative values from -1 to -5.
/// </summary>
internal enum SortHelpers : int
{
	ValidTypes = 1,
	Calltype,
	GoogleBase,
	EventMessage,
	Field0,
	RouteData,
	DefaultMod,
	Handler2Mock,
	FrozenBit,
	INTERR,
	InequalityRole,
	ResponseFlags,
	ObjectCache,
	PendingEvents,
	Configs,
	CausedByTag,
	SelfId,
	FalseBlock,
	ReplaceWith,
	CopyIdMismatch,
	MaxIterCnt,
	Milestone,
	Cnested,
	ShowHelpEnv = 25,
	AllEvents,
	IndentString,
	HandlePadding,
	EofHandler,
	IsDropped,
	OriginalAssets,
	Project,
	Func,
	MasterColumn,
	GotoStatements,
	Indent,
	InTransit,
	WuQuantizer,
	FilterMethod,
	ReadKey,
	LockObject,
	SetterCache,
	BufferIndex,
	TimezoneEvent,
	IsDBNullMethod,
	LastFlushSize,
	ForwardTimeout = 47,
	TextWithId = 57,
	Navigator,
	NoEdit,
	HeapList,
	DataSet,
	Address = -1,
	Cancelled = -2,
	Processing = -3,
	TextLoader = -4,
	FStatement = -5
}
internal enum SpinFunction : int
{
	SpanStack,
	LiteralString,
	CommandText,
	LabelInputHist,
	Newval,
	MessageTypes
}
}
