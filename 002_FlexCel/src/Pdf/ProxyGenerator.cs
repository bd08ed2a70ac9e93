/*
 * Describes a gradient fill written to PDF as a shading pattern. The constructor turns the color
 * stops into a function, reusing an equal one from the shared sorted list, and keeps the kind,
 * rectangles, center and matrix. AutoFromLoMdHi and TypedInvoke emit commands that make the
 * pattern the fill, and AutoFromLoMdHi also fills SharedCache. EnumTest or OnRowDeleted emits the
 * resource entry and fixes the number in Opcast; FlipBit then writes the pattern object under that
 * number, so one of them runs before FlipBit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Drawing.Drawing2D;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ProxyGenerator : IsValidValues, IComparable
    {
        private DisposeHandler EventsCreate;
        private ConverterBase BatchSize;
        private TUIRectangle SharedCache;
        private TUIRectangle MaxBlockNumber;
        private TPointF PARTIAL;
        private string HasCancelled;

        public ProxyGenerator(int CompressedTextSize, DisposeHandler RemoveProperty, TUIColorBlend DataProperties, TUIRectangle InsertProperty, TPointF ValueInt, TUIRectangle KeyFile, string RightMost, List<ConverterBase> ActiveTextbase, CurvesData RotateZoom)
            : base(CompressedTextSize, TPdfToken.GradientPrefix)
        {

            EventsCreate = RemoveProperty;
            BatchSize = SetProcedures(DataProperties, ActiveTextbase, RotateZoom);
            PARTIAL = ValueInt;
            SharedCache = InsertProperty;
            MaxBlockNumber = KeyFile;
            HasCancelled = RightMost;

        }

        /// <summary>
        /// Keeps ConverterList sorted: BinarySearch with a null comparer uses the ConverterBase
        /// ordering. A miss returns the complement of the insertion point; a hit swaps in the
        /// existing instance, so equal functions are written once.
        /// </summary>
        private ConverterBase SetProcedures(TUIColorBlend ColorBlend, List<ConverterBase> ConverterList, CurvesData Curves)
        {
            ConverterBase F = MatchAny(ColorBlend, ConverterList);
            int Idx = ConverterList.BinarySearch(0, ConverterList.Count, F, null);
            if (Idx < 0)
                ConverterList.Insert(~Idx, F);
            else
                F = ConverterList[Idx];

            if (Curves != null)
                Curves.AddAction(F);

            return F;
        }

        /// <summary>
        /// Every function built here runs backwards: input 0 gives the last stop's color and input
        /// 1 gives the first stop's color.
        /// </summary>
        private ConverterBase MatchAny(TUIColorBlend ColorBlend, List<ConverterBase> functions)
        {
            //Theese are just optimized special cases.
            if (ColorBlend.Count == 1)
            {
                // A single stop gives a constant function, with both ends set to that color.
                return new JoinType(new double[] { 0, 1 }, null,
                    Duplicate(ColorBlend, 0), //R
                    Duplicate(ColorBlend, 0), //Q
                    1);
            }

            if (ColorBlend.Count == 2)
            {
                return new JoinType(new double[] { 0, 1 }, null,
                    Duplicate(ColorBlend, 1), //R
                    Duplicate(ColorBlend, 0), //Q
                    1);
            }

            // Evenly spaced stops get a DelayedEvents built from the stop colors as bytes, the
            // value 8 and the stop count; its range [0 1 0 1 0 1] spans three color channels.
            if (BuildBsonTrie(ColorBlend))
            {
                return new DelayedEvents(new double[] { 0, 1 }, new double[] { 0, 1, 0, 1, 0, 1 },
                    GetRange(ColorBlend), 8, new int[] { ColorBlend.Count });
            }

            //the rest will be type 3.
            return new AstBuilder(new double[] { 0, 1 }, null, SendPost(ColorBlend, functions), IdentityTest2(ColorBlend), AreCompatible(ColorBlend));
        }

        /// <summary>
        /// Builds one two-color function per neighbouring pair of stops, shared through AddMethod
        /// as in SetProcedures and stored back to front. Example: with 3 stops, Last = 2, the pair
        /// (c0, c1) goes to index 1 and the pair (c1, c2) to index 0, each running from the later
        /// color at 0 to the earlier color at 1.
        /// </summary>
        private static ConverterBase[] SendPost(TUIColorBlend CB, List<ConverterBase> AddMethod)
        {
            int Last = CB.Count - 1;
            ConverterBase[] result = new ConverterBase[Last];
            for (int i = 1; i <= Last; i++)
            {
                ConverterBase newconv = new JoinType(new double[] { 0, 1 }, null,
                                    Duplicate(CB, i), //R
                                    Duplicate(CB, i - 1), //Q
                                    1);

                int Idx = AddMethod.BinarySearch(0, AddMethod.Count, newconv, null);
                if (Idx < 0)
                    AddMethod.Insert(~Idx, newconv);
                else
                    newconv = AddMethod[Idx];

                result[Last - i] = newconv;
            }

            return result;
        }

        /// <summary>
        /// Inner stop positions, mirrored as 1 - position and reversed, become ascending split
        /// points; stops at 0, 0.2, 0.6, 1 give [0.4 0.8].
        /// </summary>
        private static double[] IdentityTest2(TUIColorBlend PdfBaseColorBlend)
        {
            double[] dData = new double[PdfBaseColorBlend.Count - 2];
            for (int i = PdfBaseColorBlend.Count - 2; i > 0; i--)
            {
                dData[dData.Length - i] = 1 - PdfBaseColorBlend[i].Position;
            }
            return dData;
        }

        /// <summary>
        /// Gives each segment the pair [0 1], so every sub-function receives its full input range;
        /// 3 stops give [0 1 0 1].
        /// </summary>
        private double[] AreCompatible(TUIColorBlend BlendConverter)
        {
            int Last = BlendConverter.Count - 1;
            double[] paramNone = new double[2 * Last];
            for (int i = 1; i < paramNone.Length; i += 2)
                paramNone[i] = 1;
            return paramNone;
        }

        /// <summary>
        /// True for at most two stops, or when every gap is within 0.0005 of the first gap; 0, 0.5,
        /// 1 passes and 0, 0.3, 1 fails.
        /// </summary>
        private static bool BuildBsonTrie(TUIColorBlend CB)
        {
            int NumSegments = CB.Count;
            if (NumSegments <= 2) return true;
            double BaseD = CB[1].Position - CB[0].Position;
            for (int i = 2; i < NumSegments; i++)
            {
                double D = CB[i].Position - CB[i - 1].Position;
                if (!GetInt(BaseD, D)) return false;
            }
            return true;
        }

        /// <summary>
        /// Packs stop colors as R, G, B bytes from the last stop to the first, 3 bytes per stop.
        /// </summary>
        private static byte[] GetRange(TUIColorBlend BlendConverter)
        {
            int NumSegments = BlendConverter.Count;
            byte[] bdata = new byte[NumSegments * 3];
            int offset = 0;
            for (int i = 0; i < NumSegments; i++)
            {
                TUIColor c = BlendConverter[NumSegments - i - 1].Color;
                bdata[offset] = c.R;
                offset++;
                bdata[offset] = c.G;
                offset++;
                bdata[offset] = c.B;
                offset++;
            }
            return bdata;
        }

       
        /// <summary>
        /// Scales 0-255 channels to 0..1: (255, 51, 0) becomes [1, 0.2, 0].
        /// </summary>
        private static double[] Duplicate(TUIColorBlend DocAccessor, int Index)
        {
            TUIColor C = DocAccessor[Index].Color;
            return new double[] { C.R / 255.0, C.G / 255.0, C.B / 255.0 };
        }

        private static bool GetInt(double a, double b)
        {
            return Math.Abs(a - b) < 0.0005;
        }

        /// <summary>
        /// Axial coordinates run from (Left, Top) to (Right, Bottom) of MaxBlockNumber.
        /// </summary>
        private string CallReset()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
            sb.Append(Direction.GetTreeHeight(MaxBlockNumber.Left)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(MaxBlockNumber.Top)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(MaxBlockNumber.Right)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(MaxBlockNumber.Bottom));
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Both circles are centered on PARTIAL, going from radius 0 to r2, the distance to the
        /// farthest corner of SharedCache, so the gradient reaches every corner. Example: a
        /// rectangle 0..100 by 0..50 with center (20, 10) picks corner (100, 50), and r2 = sqrt(80²
        /// + 40²) ≈ 89.44.
        /// </summary>
        private string GetExpires()
        {
            StringBuilder sb = new StringBuilder();
            double startX = PARTIAL.X;
            double startY = PARTIAL.Y;
            TPointF endCircle = SharedCache.Location;

            if (Math.Abs(PARTIAL.X - SharedCache.X) < Math.Abs(PARTIAL.X - SharedCache.Right))
                endCircle.X = SharedCache.Right;

            if (Math.Abs(PARTIAL.Y - SharedCache.Y) < Math.Abs(PARTIAL.Y - SharedCache.Bottom))
                endCircle.Y = SharedCache.Bottom;

            double r2 = Math.Sqrt(Math.Pow(endCircle.X - PARTIAL.X, 2) + Math.Pow(endCircle.Y - PARTIAL.Y, 2));

            sb.Append(IsExpression.EmitArrayNew(TPdfToken.OpenArray));
            sb.Append(Direction.GetTreeHeight(startX)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(startY)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(0)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(startX)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(startY)); sb.Append(" ");
            sb.Append(Direction.GetTreeHeight(r2)); sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Writes the inline Shading dictionary: type 2 (axial) for EventVal1, otherwise 3
        /// (radial), with Extend true on both ends so the end colors continue past the coordinates.
        /// </summary>
        private void ConstantType(SpinLock2 Ms, BlackBranchVal Ar)
        {
            Ms.IsString(IsExpression.EmitArrayNew(TPdfToken.ShadingName));
            Ms.AsText();

            if (EventsCreate == DisposeHandler.EventVal1)
                Ms.MakeShared(TPdfToken.ShadingTypeName, "2");
            else
                Ms.MakeShared(TPdfToken.ShadingTypeName, "3");

            Ms.SetUiManager(TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);
            Ms.MakeShared(TPdfToken.ExtendName,
                IsExpression.EmitArrayNew(TPdfToken.OpenArray) + "true true" + IsExpression.EmitArrayNew(TPdfToken.CloseArray));

            if (EventsCreate == DisposeHandler.EventVal1)
                Ms.MakeShared(TPdfToken.CoordsName, CallReset());
            else
                Ms.MakeShared(TPdfToken.CoordsName, GetExpires());

            // BatchSize.ToBase64String(Ar) runs before PasswordHash is read as the Function
            // reference.
            BatchSize.ToBase64String(Ar);
            Ms.MakeShared(TPdfToken.FunctionName, PdbLine.AcquireLease(BatchSize.PasswordHash));
            Ms.TestSkip();
        }

        /// <summary>
        /// Writes the pattern object under Opcast, with PatternType 2 (shading) and HasCancelled as
        /// Matrix; Opcast is still 0 unless OnRowDeleted or EnumTest has run.
        /// </summary>
        public void FlipBit(SpinLock2 Ms, BlackBranchVal CacheObjects)
        {
            CacheObjects.Exception2(Ms, Opcast);
            Ms.AsText();
            Ms.SetUiManager(TPdfToken.TypeName, TPdfToken.PatternName);
            Ms.MakeShared(TPdfToken.PatternTypeName, "2");
            Ms.MakeShared(TPdfToken.MatrixName, HasCancelled);
            ConstantType(Ms, CacheObjects);
            Ms.TestSkip();
            Ms.SetShouldRaise();
        }

        /// <summary>
        /// Emits "/Pattern cs /GradN scn", which selects this pattern as the fill; N is the number
        /// given to the constructor.
        /// </summary>
        public void TypedInvoke(SpinLock2 Ms)
        {
            Ms.IsString(IsExpression.EmitArrayNew(TPdfToken.PatternName) + " " +
                                IsExpression.EmitArrayNew(TPdfToken.Commandcs) + " " +
                                IsExpression.EmitArrayNew(TPdfToken.GradientPrefix) + Somethings.ToString(CultureInfo.InvariantCulture) + " " +
                                IsExpression.EmitArrayNew(TPdfToken.Commandscn));
        }

        /// <summary>
        /// Does the same selection as TypedInvoke, then fills SharedCache as a rectangle path; the
        /// returned LocationsBag carries EnumTest as the callback for the resource entry.
        /// </summary>
        internal LocationsBag AutoFromLoMdHi()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(IsExpression.EmitArrayNew(TPdfToken.PatternName));
            sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.Commandcs));
            sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.GradientPrefix));
            sb.Append(Convert.ToString(Somethings, CultureInfo.InvariantCulture));
            sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.Commandscn));
            sb.Append(" ");
            sb.Append(Direction.FromName(SharedCache, false));
            sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.CommandRectangle));
            sb.Append(" ");
            sb.Append(IsExpression.EmitArrayNew(TPdfToken.CommandFillPath));

            return new LocationsBag(sb.ToString(), EnumTest);
        }

        /// <summary>
        /// Returns the Pattern resource entry that maps GradN to the object reference, assigning
        /// Opcast by the same first-use rule as OnRowDeleted so both paths give the same number.
        /// </summary>
        private string EnumTest(SpinLock2 Ec, BlackBranchVal KnownDataTypes)
        {

            if (this.Opcast <= 0)
                this.Opcast = KnownDataTypes.KeyDown6();

            return IsExpression.EmitArrayNew(TPdfToken.PatternName) +
                   IsExpression.EmitArrayNew(TPdfToken.StartDictionary) +
                   IsExpression.EmitArrayNew(TPdfToken.GradientPrefix) +
                   Convert.ToString(Somethings, CultureInfo.InvariantCulture) + " " +
                   PdbLine.AcquireLease(Opcast) +
                   IsExpression.EmitArrayNew(TPdfToken.EndDictionary);
        }

        /// <summary>
        /// Returns -1 for anything that is not a ProxyGenerator, placing null last. The center is
        /// compared only for SourceStep, and the constructor's number is never compared, so
        /// gradients that differ only in it are equal.
        /// </summary>
        public int CompareTo(object FName)
        {
            ProxyGenerator b = FName as ProxyGenerator;
            if (b == null) return -1;

            int res = EventsCreate.CompareTo(b.EventsCreate);
            if (res != 0) return res;

            res = GetReadPoint(SharedCache, b.SharedCache);
            if (res != 0) return res;

            res = GetReadPoint(MaxBlockNumber, b.MaxBlockNumber);
            if (res != 0) return res;

            if (EventsCreate == DisposeHandler.SourceStep)
            {
                res = PARTIAL.X.CompareTo(b.PARTIAL.X);
                if (res != 0) return res;
                res = PARTIAL.Y.CompareTo(b.PARTIAL.Y);
                if (res != 0) return res;
            }

            res = BatchSize.CompareTo(b.BatchSize);
            if (res != 0) return res;

            res = String.CompareOrdinal(HasCancelled, b.HasCancelled);
            if (res != 0) return res;

            return 0;
        }

        /// <summary>
        /// Orders rectangles by Left, then Top, Right and Bottom.
        /// </summary>
        private static int GetReadPoint(TUIRectangle OldData, TUIRectangle NewData)
        {
            int res = OldData.Left.CompareTo(NewData.Left);
            if (res != 0) return res;
            res = OldData.Top.CompareTo(NewData.Top);
            if (res != 0) return res;
            res = OldData.Right.CompareTo(NewData.Right);
            if (res != 0) return res;
            res = OldData.Bottom.CompareTo(NewData.Bottom);
            if (res != 0) return res;
            return 0;
        }
    }
}
