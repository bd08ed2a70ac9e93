/*
 * Builds PDF shading patterns (axial or radial gradients) and the PDF functions that map a
 * gradient parameter to colours. ReadEventsBody turns a colour blend into one function. That is an
 * exponential function for one or two stops, a sampled table for evenly spaced stops, or a
 * stitching function over exponential pieces otherwise. Each function is looked up in a
 * caller-owned list kept sorted by CompareTo, so equal functions share one instance and one object
 * number, which VisitElementAt assigns lazily. The shading writes its pattern object, paint
 * operators and resource entry, and InsertItemsAt writes each function object.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A shading pattern for one gradient. It is comparable so that shadings with equal type, flag,
	/// geometry, function and matrix compare as equal.
	/// </summary>
	internal class ReadEventsBody : DomainImplA, IComparable
	{
		#region Private Fields

		/// <summary>
		/// CliOwnerLists writes shading type 2 with rectangle coords; any other value writes type 3
		/// with a centre and a computed radius.
		/// </summary>
		private readonly XunitHelper ShadingType;
		/// <summary>
		/// When true, colours use only their red channel and the colour space is DeviceGray;
		/// otherwise they use three components and DeviceRGB. The same flag is the CompressCode
		/// passed to the function builders.
		/// </summary>
		private readonly bool FSmooth;
		[Borrower]
		private readonly GroupJoin FFunction;

		//shading type 2 and 3
		private readonly TUIRectangle FRect;

		//shading type 2
		private readonly TUIRectangle FCoords;

		//shading type 3
		private readonly TPointF FCoords23;

		/// <summary>
		/// Written as it stands under the Matrix key of the pattern dictionary.
		/// </summary>
		private readonly string FMatrix;
		#endregion

		#region Constructors

		public ReadEventsBody(int AShadingNumber, XunitHelper AShadingType, bool ASmooth, TUIColorBlend AColorBlend, TUIRectangle ARect, TPointF ACoords23, TUIRectangle ACoords, string AMatrix,
			List<GroupJoin> FunctionList, PdbFunction MapLocalFunctionsToPdf)
			:base(AShadingNumber, TPdfToken.GradientPrefix)
		{
			ShadingType = AShadingType;
			FSmooth = ASmooth;
			// The result may be an instance already in FunctionList, so several shadings can share
			// one function.
			FFunction = AddFunction(AColorBlend, FunctionList, MapLocalFunctionsToPdf, FSmooth);
			FCoords23 = ACoords23;
			FRect = ARect;
			FCoords = ACoords;
			FMatrix = AMatrix;
		}

		#endregion

		#region Private Methods
		private GroupJoin AddFunction(TUIColorBlend Blend, List<GroupJoin> FunctionList, PdbFunction MapLocalFunctionsToPdf, bool CompressCode)
		{
			// Building first may itself insert sub-functions into FunctionList before the composed
			// function is searched for.
			GroupJoin ret = CreateOptimizedFunction(Blend, FunctionList, CompressCode);

			// A null comparer makes BinarySearch use GroupJoin's IComparable ordering. This only
			// works while FunctionList stays sorted by that ordering, which the insert below
			// keeps.
			int AlreadyThere = FunctionList.BinarySearch(0, FunctionList.Count, ret, null);
			if (AlreadyThere < 0)
			{
				// The complement of a negative result is the insertion point that keeps the list
				// sorted.
				FunctionList.Insert(~AlreadyThere, ret);
			}
			else
			{
				// Reuses the equal existing instance so it keeps one object number for every user.
				ret = FunctionList[AlreadyThere];
			}
			if (MapLocalFunctionsToPdf != null)
			{
				MapLocalFunctionsToPdf.GetVars(ret);
			}
			return ret;
		}

		private GroupJoin CreateOptimizedFunction(TUIColorBlend Blend, List<GroupJoin> FunctionList, bool CompressCode)
		{
			// IsAligned, GetBounds and the stop order below all rely on positions ascending.
			Blend.SortAscending();

			//	Acrobat will generate a pretty smooth shading when we have 2 colors and an exponential function, and this is
			//	much better than what we can do with an sticthing function.

			if (Blend.Count == 1) //Should not happen, but just in case...
			{
				// With one stop both ends get the same colour, giving a flat fill.
				return new GotoDefault(new double[] { 0, 1 }, null, ConvertColor(Blend, 0, CompressCode), ConvertColor(Blend, 0, CompressCode), 1);
			}
			if (Blend.Count == 2)
			{
				// C0 takes the higher stop and C1 the lower one, so the parameter runs from the
				// last stop to the first. This matches the reversed order in GetVectors and
				// GetFunction.
				return new GotoDefault(new double[] { 0, 1 }, null, ConvertColor(Blend, 1, CompressCode), ConvertColor(Blend, 0, CompressCode), 1);
			}

			// Evenly spaced stops can be stored as a sampled table, whose samples are spread
			// evenly over the domain.
			if (IsAligned(Blend))
			{
                // Range holds one 0 1 pair per component. Eight bits per sample fits the 0 to 255
                // channel bytes, and Size is the stop count.
                return new ValueParser(new double[] { 0, 1 }, CompressCode ? new double[] { 0, 1 } : new double[] { 0, 1, 0, 1, 0, 1 }, GetVectors(Blend, CompressCode),
					8, new int[] { Blend.Count });
			}
			// Uneven stops need a stitching function with one exponential piece per gap, split at
			// Bounds.
			return new InputBehavior(new double[] { 0, 1 }, null, GetFunction(Blend, FunctionList, CompressCode),
				GetBounds(Blend),
				GetEncode(Blend));
		}

		private static GroupJoin[] GetFunction(TUIColorBlend WorkingBlend, List<GroupJoin> FunctionList, bool CompressCode)
		{
			// N stops give N-1 pieces, one for each pair of neighbours.
			int FunctionCount = WorkingBlend.Count - 1;
			GroupJoin[] ret = new GroupJoin[FunctionCount];

			for (int i = 1; i <= FunctionCount; i++)
			{
				// Each piece goes from stop i at parameter 0 to stop i-1 at parameter 1.
				GroupJoin Function = new GotoDefault(new double[] { 0, 1 }, null,
					ConvertColor(WorkingBlend, i, CompressCode), 
					ConvertColor(WorkingBlend, i - 1, CompressCode), 1);
				
				int AlreadyThere = FunctionList.BinarySearch(0, FunctionList.Count, Function, null);
				if (AlreadyThere < 0)
				{
					FunctionList.Insert(~AlreadyThere, Function);
				}
				else
				{
					Function = FunctionList[AlreadyThere];
				}

				// Pieces are stored back to front. With 3 stops, i=2 (stop 2 to stop 1) lands at
				// index 0 and i=1 (stop 1 to stop 0) at index 1, so the stitched parameter also
				// runs from the last stop to the first.
				ret[FunctionCount - i] = Function;
			}
			return ret;  
		}

		private static double[] GetBounds(TUIColorBlend Colors)
		{
			// k pieces need k-1 bounds, hence Count-2.
			double[] ret = new double[Colors.Count - 2];
			for (int i = Colors.Count - 2; i > 0; i--)
			{
				// Positions are mirrored to fit the reversed parameter. For stops at 0, 0.1, 0.5
				// and 1, i=2 gives ret[0]=0.5 and i=1 gives ret[1]=0.9, an ascending list.
				ret[ret.Length - i] = 1 - Colors[i].Position;
			}
			return ret;
		}

		private double[] GetEncode(TUIColorBlend Colors) 
		{
			int FunctionCount = Colors.Count - 1;
			double[] ret = new double[2*FunctionCount];

			// Every piece is encoded as 0 1, so 3 pieces give 0 1 0 1 0 1; the even slots stay 0
			// from array initialisation.
			for (int i = 1; i < ret.Length; i+= 2)
			{
				ret[i] = 1;
			}

			return ret;
		}

		private static bool IsAligned(TUIColorBlend Colors)
		{
			int Count = Colors.Count;

			// One or two stops always count as evenly spaced.
			if (Count <= 2) return true;

			double Delta = Colors[1].Position - Colors[0].Position;
			for (int i = 2; i < Count; i++)
			{
				double Delta2 = Colors[i].Position - Colors[i - 1].Position;
				// Every gap must match the first gap within the tolerance. Stops at 0, 0.5, 1
				// pass; stops at 0, 0.3, 1 fail because 0.3 and 0.7 differ.
				if (!IsAlmostEqual(Delta, Delta2)) return false;
			}

			return true;
		}

		private static byte[] GetVectors(TUIColorBlend Colors, bool CompressCode)
		{
			int Count = Colors.Count;
			int Increment = CompressCode ? 1 : 3;

			// Bytes are packed with no padding: one per stop in gray, three (R, G, B) in RGB.
			byte[] ret = new byte[Count * Increment];
			int i2 = 0;
			for (int i = 0; i < Count; i++)
			{
				// Stops are read from the last one backwards, so sample 0 is the highest position,
				// matching the reversed parameter.
				TUIColor C2 = Colors[Count - i - 1].Color;

				ret[i2] = C2.R;
				i2++;
				if (!CompressCode)
				{
					ret[i2] = C2.G;
					i2++;
					ret[i2] = C2.B;
					i2++;
				}
			}
			return ret;
		}
		
		private static double[] ConvertColor(TUIColorBlend Colors, int Position, bool CompressCode)
		{
			TUIColor C = Colors[Position].Color;
			// Channels are scaled from 0..255 to 0..1; gray mode keeps only red.
			if (CompressCode) return new double[] {C.R/255d};
			return new double[] {C.R/255d, C.G/255d, C.B/255d};
		}

		private static bool IsAlmostEqual(double A, double B)
		{
			// Gaps closer than 0.0005 are treated as equal.
			return Math.Abs(A-B) < 0.0005;
		}

		private string AddCoordsType2()
		{
			StringBuilder sb = new StringBuilder();
			// The four rectangle fields are written in Left, Top, Right, Bottom order as the
			// Coords array.
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(OtherDest.DoAsserts(FCoords.Left));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(FCoords.Top));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(FCoords.Right));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(FCoords.Bottom));
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}

		private string AddCoordsType3()
		{
			StringBuilder sb = new StringBuilder();
			double x0 = FCoords23.X;
			double y0 = FCoords23.Y;
			TPointF P = FRect.Location;

			// Picks the rectangle corner farthest from the centre on each axis. Starting from
			// Location, an edge is swapped for the opposite one when the centre lies nearer to it.
			if (Math.Abs(FCoords23.X - FRect.X) < Math.Abs(FCoords23.X - FRect.Right))
				P.X = FRect.Right;

			if (Math.Abs(FCoords23.Y - FRect.Y) < Math.Abs(FCoords23.Y - FRect.Bottom))
				P.Y = FRect.Bottom;
			
			// Example: with X 0..100, Y 0..50 and centre (20, 10), the corner is (100, 50). That
			// gives r = sqrt(80^2 + 40^2), about 89.44, so the outer circle covers the whole
			// rectangle.
			double r = Math.Sqrt(Math.Pow(P.X - FCoords23.X, 2) + Math.Pow(P.Y - FCoords23.Y, 2));

			// Both circles share the centre; the first has radius 0 and the second radius r.
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(OtherDest.DoAsserts(x0));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(y0));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(0d));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(x0));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(y0));
			sb.Append(' ');
			sb.Append(OtherDest.DoAsserts(r));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		private void AddShadingPatternDictionaryContents(ModuleWriter Writer, ActivityDay Context)
		{
			ListComparer.UpdateRelease(Writer, TPdfTokens.GetString(TPdfToken.ShadingName));
			DefaultSource.Invert(Writer);
			// Only CliOwnerLists yields type 2; every other value is written as type 3, and the
			// Coords below follow the same test.
			if (ShadingType == XunitHelper.CliOwnerLists) DefaultSource.InitResolver(Writer, TPdfToken.ShadingTypeName, "2");
			else DefaultSource.InitResolver(Writer, TPdfToken.ShadingTypeName, "3");

			if (FSmooth) DefaultSource.TestOneMinute(Writer, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			else DefaultSource.TestOneMinute(Writer, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

			// Extend is true at both ends, so the end colours continue past the coordinates.
			DefaultSource.InitResolver(Writer, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));
			if (ShadingType == XunitHelper.CliOwnerLists) DefaultSource.InitResolver(Writer, TPdfToken.CoordsName, AddCoordsType2());
			else DefaultSource.InitResolver(Writer, TPdfToken.CoordsName, AddCoordsType3());

			// Gives the function an object number before its reference is written.
			FFunction.VisitElementAt(Context);
			DefaultSource.InitResolver(Writer, TPdfToken.FunctionName, LogRecordType.RemoveBuffer2(FFunction.Annotation));
			DefaultSource.ProcessSend(Writer);
		}

		#endregion

		#region IObjectSource
		/// <summary>
		/// Writes the pattern object under ProfileFields, the number PeekPayload assigns when it is
		/// not yet positive. PatternType 2 marks a shading pattern, and the shading dictionary is
		/// nested inside.
		/// </summary>
		public void Decompile(ModuleWriter Writer, ActivityDay Context)
		{
			LogRecordType.InSearch1(Context, Writer, ProfileFields);
			DefaultSource.Invert(Writer);
			DefaultSource.TestOneMinute(Writer, TPdfToken.TypeName, TPdfToken.PatternName);

			DefaultSource.InitResolver(Writer, TPdfToken.PatternTypeName, "2");
			DefaultSource.InitResolver(Writer, TPdfToken.MatrixName, FMatrix);
			AddShadingPatternDictionaryContents(Writer, Context);
			DefaultSource.ProcessSend(Writer);
			LogRecordType.TestInt64RefId(Writer);
		}

		#endregion

		#region IPaintOp
		public void GetNumberToken(ModuleWriter Writer)
		{
			// Selects the Pattern colour space with cs, then selects this shading with scn by its
			// resource name, which is GradientPrefix followed by LocationEvent.
			ListComparer.UpdateRelease(Writer, TPdfTokens.GetString(TPdfToken.PatternName)
				+ ' ' + TPdfTokens.GetString(TPdfToken.Commandcs) + ' '
				+ TPdfTokens.GetString(TPdfToken.GradientPrefix) + LocationEvent.ToString(CultureInfo.InvariantCulture) + ' '
				+ TPdfTokens.GetString(TPdfToken.Commandscn));
		}

        /// <summary>
        /// Returns the same colour-selection text followed by FRect as a rectangle and a fill. It
        /// is paired with PeekPayload, which produces the resource entry for that name.
        /// </summary>
        internal RefSym PeekMessages()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(TPdfTokens.GetString(TPdfToken.PatternName));
            sb.Append(' ');
            sb.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
            sb.Append(' ');
            sb.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
            // Invariant culture keeps locale-specific digits and separators out of the resource
            // name.
            sb.Append(Convert.ToString(LocationEvent, CultureInfo.InvariantCulture));
            sb.Append(' ');
            sb.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
            sb.Append(' ');
            sb.Append(OtherDest.JsonBody(FRect, false));
            sb.Append(' ');
            sb.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
            sb.Append(' ');
            sb.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));

            return new RefSym(sb.ToString(), PeekPayload);
        }

        private string PeekPayload(ModuleWriter Writer, ActivityDay Context)
        {
            if (ProfileFields <= 0)
            {
                ProfileFields = Context.Redefine();
            }

            // Produces the Pattern key with a dictionary that maps the resource name to the object
            // number formatted by LogRecordType.RemoveBuffer2.
            return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary)
                + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(LocationEvent, CultureInfo.InvariantCulture) + ' '
                + LogRecordType.RemoveBuffer2(ProfileFields)
                + TPdfTokens.GetString(TPdfToken.EndDictionary);
        }

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			ReadEventsBody rt = obj as ReadEventsBody;
			// Any object that is not a ReadEventsBody, null included, makes this one sort first.
			if (rt == null) return -1;

			int ret;
			ret = ((int)ShadingType).CompareTo((int)rt.ShadingType); if (ret != 0) return ret;
			ret = FSmooth.CompareTo(rt.FSmooth); if (ret != 0) return ret;
			ret = CompareRectangles(FRect, rt.FRect); if (ret != 0) return ret;
			ret = CompareRectangles(FCoords, rt.FCoords); if (ret != 0) return ret;
			
			// The centre point is compared only for StepIn shadings.
			if (ShadingType == XunitHelper.StepIn)
			{
				ret = FCoords23.X.CompareTo(rt.FCoords23.X); if (ret != 0) return ret;
				ret = FCoords23.Y.CompareTo(rt.FCoords23.Y); if (ret != 0) return ret;
			}

			// Functions compare by value, so distinct but equal function instances do not separate
			// otherwise equal shadings.
			ret = FFunction.CompareTo(rt.FFunction); if (ret != 0) return ret;
			// Ordinal comparison keeps the order independent of culture.
			ret = string.Compare(FMatrix, rt.FMatrix, StringComparison.Ordinal); if (ret != 0) return ret;

			return 0;
		}

		private static int CompareRectangles(TUIRectangle Left, TUIRectangle Right)
		{
			int ret;
			ret = Left.Left.CompareTo(Right.Left); if (ret != 0) return ret;
			ret = Left.Top.CompareTo(Right.Top); if (ret != 0) return ret;
			ret = Left.Right.CompareTo(Right.Right); if (ret != 0) return ret;
			ret = Left.Bottom.CompareTo(Right.Bottom); if (ret != 0) return ret;
			return 0;
		}

		#endregion
	}

	/// <summary>
	/// Base class for PDF functions. FunctionType is 0 for ValueParser, 2 for GotoDefault and 3 for
	/// InputBehavior.
	/// </summary>
	internal abstract class GroupJoin : IComparable
	{
		#region Fields
		protected readonly int FunctionType;
		/// <summary>
		/// Object number of the function; 0 means not yet assigned, and VisitElementAt sets it
		/// once.
		/// </summary>
		public int Annotation;
		protected double[] Domain;
		protected double[] Range;
		#endregion

		#region Constructors
		protected GroupJoin(int AFunctionType, double[] ADomain, double[] ARange)
		{
			FunctionType = AFunctionType;
			Domain = ADomain;
			Range = ARange;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Orders by FunctionType, then Domain, then Range. Subclasses cast and compare their own
		/// fields only after this returns 0, and each FunctionType value here belongs to one
		/// subclass, so that cast finds the same type.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			GroupJoin rt = obj as GroupJoin;
			// Null and non-function objects sort before any function.
			if (rt == null) return 1;

			int ret;
			ret = FunctionType.CompareTo(rt.FunctionType); if (ret != 0) return ret;
			ret = FlxUtils.CompareArray(Domain, rt.Domain); if (ret != 0) return ret;
			ret = FlxUtils.CompareArray(Range, rt.Range); if (ret != 0) return ret;

			return 0;
		}

		/// <summary>
		/// Equality follows CompareTo, so it agrees with the ordering used by the binary searches.
		/// </summary>
		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}

		protected static int GetArrayHash(double[] Array)
		{
			if (Array == null) return 0;
			// The hash is seeded with the length, and each element is folded in as Result*31 plus
			// its hash, wrapping on overflow.
			int Result = Array.Length;
			foreach (double d in Array) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}

		public override int GetHashCode()
		{
			return Executor.CreateJToken(FunctionType.GetHashCode(), GetArrayHash(Domain), GetArrayHash(Range));
		}

		/// <summary>
		/// Assigns the number if needed, then writes the header, FunctionType, and Domain and Range
		/// when present. After that come the subclass keys, the dictionary close, the optional
		/// stream and the object end. DeferFunctionConv becomes the subclass's compress flag.
		/// </summary>
		public void InsertItemsAt(ModuleWriter Writer, ActivityDay Context, bool DeferFunctionConv)
		{
			VisitElementAt(Context);
			LogRecordType.InSearch1(Context, Writer, Annotation);

			DefaultSource.Invert(Writer);
			DefaultSource.CloneAndSet(Writer, TPdfToken.FunctionTypeName, FunctionType);
			if (Domain != null) DefaultSource.InitResolver(Writer, TPdfToken.DomainName, OtherDest.EndpointFor(Domain, true));
			if (Range != null) DefaultSource.InitResolver(Writer, TPdfToken.RangeName, OtherDest.EndpointFor(Range, true));
			
			// Subclass keys must come before ProcessSend so they land in the same dictionary as
			// the common keys.
			WriteExtraKeys(Writer, Context, DeferFunctionConv);
			DefaultSource.ProcessSend(Writer);
			// Stream data follows the dictionary; only ValueParser writes one.
			WriteStream(Writer, Context, DeferFunctionConv);
			LogRecordType.TestInt64RefId(Writer);
		}

		protected abstract void WriteExtraKeys(ModuleWriter AWriter, ActivityDay AContext, bool ACompress);
		protected virtual void WriteStream(ModuleWriter Writer, ActivityDay Context, bool Compress) {}

		#endregion

		internal void VisitElementAt(ActivityDay StllContext)
		{
			if (Annotation != 0) return;
			Annotation = StllContext.Redefine();
		}
	}

	internal class ValueParser : GroupJoin
	{
		#region Private Fields
		private readonly byte[] FCompleteProgram;
		private readonly byte[] FCompressedProgram;
		private readonly int FBitsPerSample;
		private readonly int[] FSizes;
		#endregion
		#region Constructors
		internal ValueParser(double[] ADomain, double[] ARange, byte[] AProgram, int ABitsPerSample, int[] ASizes) :
			base(0, ADomain, ARange)
		{
			FCompleteProgram = AProgram;
			// The alternate form is built once here, so each write only chooses between stored
			// arrays.
			FCompressedProgram = ModuleWriter.TrySubscribe(AProgram);
			FBitsPerSample = ABitsPerSample;
			FSizes = ASizes;
		}
		#endregion
		#region TPdfBaseType implementation

		public override int CompareTo(object obj)
		{
			int ret = base.CompareTo(obj);
			if (ret != 0) return ret;
			ValueParser sfb = obj as ValueParser;

			ret = FlxUtils.CompareArray(FCompleteProgram, sfb.FCompleteProgram); if (ret != 0) return ret;
			ret = FlxUtils.CompareArray(FSizes, sfb.FSizes); if (ret != 0) return ret;
			ret = FBitsPerSample.CompareTo(sfb.FBitsPerSample); if (ret != 0) return ret;

			return 0;
		}

		public override int GetHashCode()
		{
			// Hashes the program length rather than its bytes; equal programs have equal length,
			// so equal objects still hash alike.
			return Executor.MapIdField(FunctionType.GetHashCode(), GetArrayHash(Domain), GetArrayHash(Range), FCompleteProgram.Length, FBitsPerSample.GetHashCode());
		}

		#endregion
		private byte[] GetCode(bool ACompress)
		{
			if (ShouldCompressFunction(ACompress)) return FCompressedProgram;
			return FCompleteProgram; 
		}

		private bool ShouldCompressFunction(bool ACompress)
		{
			// The alternate form is used only when requested and when it saves more than 30 bytes.
			// For example, 100 against 60 qualifies (100 > 90), but 100 against 75 does not (100 >
			// 105 fails).
			return ACompress && FCompleteProgram.Length > FCompressedProgram.Length + 30;
		}

		protected override void WriteExtraKeys(ModuleWriter Writer, ActivityDay Context, bool ACompress)
		{
            // Length comes from the same GetCode choice that WriteStream uses, so the declared
            // length matches the bytes written.
            DefaultSource.InitResolver(Writer, TPdfToken.LengthName, GetCode(ACompress).Length.ToString(CultureInfo.InvariantCulture));
			// Guarded by the same test as GetCode, keeping this entry in step with the chosen
			// bytes.
			if (ShouldCompressFunction(ACompress)) CheckIdWindow.ToMongoCommit(Writer);
			DefaultSource.InitResolver(Writer, TPdfToken.SizeName, OtherDest.JobPaused(FSizes, true));
			DefaultSource.CloneAndSet(Writer, TPdfToken.BitsPerSampleName, FBitsPerSample);
		}

		protected override void WriteStream(ModuleWriter Writer, ActivityDay Context, bool ACompress)
		{
			CheckIdWindow.LastSearch2(Writer);
			Writer.TestSort(GetCode(ACompress));
			CheckIdWindow.CreateView(Writer);
		}
	}

	/// <summary>
	/// Exponential function with C0 at parameter 0, C1 at parameter 1 and exponent FN. Every use in
	/// this file passes 1, which gives a linear blend.
	/// </summary>
	internal class GotoDefault : GroupJoin
	{
		private readonly double[] FC0;
		private readonly double[] FC1;
		private readonly double FN;
		internal GotoDefault(double[] ADomain, double[] ARange, double[] AC0, double[] AC1, double AN)
			:base(2, ADomain, ARange)
		{
			FC0 = AC0;
			FC1 = AC1;
			FN = AN;
		}

		#region IPdfObject Members

		public override int CompareTo(object obj)
		{
			int ret = base.CompareTo(obj);
			if (ret != 0) return ret;
			GotoDefault ef = obj as GotoDefault;

			ret = FlxUtils.CompareArray(FC0, ef.FC0); if (ret != 0) return ret;
			ret = FlxUtils.CompareArray(FC1, ef.FC1); if (ret != 0) return ret;
			ret = FN.CompareTo(ef.FN); if (ret != 0) return ret;
			return 0;
		}

		public override int GetHashCode()
		{
			return Executor.PostPre(FunctionType, GetArrayHash(Domain), GetArrayHash(Range), GetArrayHash(FC0), GetArrayHash(FC1), FN.GetHashCode());
		}

		#endregion

		protected override void WriteExtraKeys(ModuleWriter Writer, ActivityDay Context, bool ACompress)
		{
			DefaultSource.InitResolver(Writer, TPdfToken.C0Name, OtherDest.EndpointFor(FC0, true));
			DefaultSource.InitResolver(Writer, TPdfToken.C1Name, OtherDest.EndpointFor(FC1, true));
            DefaultSource.InitResolver(Writer, TPdfToken.NName, OtherDest.OnPromptAsync(FN));
		}
	}

	internal class InputBehavior : GroupJoin
	{
		/// <summary>
		/// Pieces in parameter order, each also held in the shared function list.
		/// </summary>
		private readonly GroupJoin[] FFunctions;
		private readonly double[] FBounds;
		private readonly double[] FEncode;
		internal InputBehavior(double[] ADomain, double[] ARange, GroupJoin[] AFunctions, double[] ABounds, double[] AEncode)
			:base(3, ADomain, ARange)
		{
			FFunctions = AFunctions;
			FBounds = ABounds;
			FEncode = AEncode;
		}

		#region IPdfObject Members

		public override int CompareTo(object obj)
		{
			int ret = base.CompareTo(obj);
			if (ret != 0) return ret;
			InputBehavior stf = obj as InputBehavior;

			// Lengths are compared first, so the loop never indexes past either array.
			ret = FFunctions.Length.CompareTo(stf.FFunctions.Length); if (ret != 0) return ret;
			for (int i = 0; i < FFunctions.Length; i++)
			{
				ret = FFunctions[i].CompareTo(stf.FFunctions[i]); if (ret != 0) return ret;
			}
			ret = FlxUtils.CompareArray(FBounds, stf.FBounds); if (ret != 0) return ret;
			ret = FlxUtils.CompareArray(FEncode, stf.FEncode); if (ret != 0) return ret;

			return 0;
		}

		public override int GetHashCode()
		{
			// Only the piece count enters the hash, and equal objects have equal counts.
			return Executor.PostPre(FunctionType, GetArrayHash(Domain), GetArrayHash(Range),
				FFunctions.Length, GetArrayHash(FBounds), GetArrayHash(FEncode));
		}

		#endregion

		protected override void WriteExtraKeys(ModuleWriter Writer, ActivityDay Context, bool ACompress)
		{

			DefaultSource.InitResolver(Writer, TPdfToken.FunctionsName, 
				TPdfTokens.GetString(TPdfToken.OpenArray) + GetFunctions(Writer, Context) + TPdfTokens.GetString(TPdfToken.CloseArray));

			DefaultSource.InitResolver(Writer, TPdfToken.BoundsName, OtherDest.EndpointFor(FBounds, true));
			DefaultSource.InitResolver(Writer, TPdfToken.EncodeName, OtherDest.EndpointFor(FEncode, true));
		}

		/// <summary>
		/// Writes space-separated references to the pieces, numbering them here if needed so each
		/// shared piece keeps a single number.
		/// </summary>
		private string GetFunctions(ModuleWriter Writer, ActivityDay Context)
		{
			StringBuilder ret = new StringBuilder(FFunctions.Length * 10);
			foreach (GroupJoin f in FFunctions)
			{
				f.VisitElementAt(Context);
				ret.Append(LogRecordType.RemoveBuffer2(f.Annotation));
				ret.Append(' ');
			}
			return ret.ToString();
		}
	}
}
