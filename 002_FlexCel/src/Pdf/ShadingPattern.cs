/*
 * Builds and writes PDF gradient fills. IndexBased turns a color blend into a shading pattern, and
 * TypePattern with its subclasses ListBuilder and BaseWrapper are the color functions that the
 * shading refers to. On construction, IndexBased builds a function for its blend and looks it up
 * in a caller-owned list kept sorted by CompareTo, reusing an equal entry so identical gradients
 * share one function object. Object numbers for patterns and functions are taken from the
 * ReadOnlySet only when they are first referenced or written. AsVector emits page content plus a
 * callback for the resource entry, MediaBubbling4 writes the pattern with its shading dictionary,
 * and ReadStringAt writes a function object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// CompareTo orders patterns by their drawing inputs only; the id passed to the base
	/// constructor plays no part, so two patterns with the same blend, geometry and matrix compare
	/// as equal.
	/// </summary>
	internal class IndexBased: HeartbeatInfo, IComparable
	{
		/// <summary>
		/// Gradient kind: the default value writes ShadingType 2 with four Coords taken from Thumb;
		/// any other value writes ShadingType 3 with radial Coords built from Separator and
		/// SourceId.
		/// </summary>
		private readonly DecimalLiteral EventKind;
		/// <summary>
		/// True for a gray gradient: only the R byte of each color is used and the color space is
		/// DeviceGray.
		/// </summary>
		private readonly bool Printer;
		[Borrower]
		private readonly TypePattern ExternalUrl;
		/// <summary>
		/// Area filled by AsVector; for the radial kind it is also the box whose farthest corner
		/// sets the outer radius.
		/// </summary>
		private readonly TUIRectangle SourceId;
		/// <summary>
		/// Axial Coords are written as Left Top Right Bottom, so the gradient runs from (Left, Top)
		/// to (Right, Bottom).
		/// </summary>
		private readonly TUIRectangle Thumb;
		private readonly TPointF Separator;
		/// <summary>
		/// Written verbatim as the pattern's Matrix value and compared ordinally.
		/// </summary>
		private readonly string OldNode;

		public IndexBased(int CreatesType, DecimalLiteral AllowsAmount, bool Coolness, TUIColorBlend Deletejob, 
			TUIRectangle IsOneInteger, TPointF DifferentProp, TUIRectangle ExtentHeight, string DesiredXPos,
			List<TypePattern> Contact, FluentAdapter AllHidden):
			base(CreatesType, TPdfToken.GradientPrefix)
		{
			EventKind = AllowsAmount;
			Printer = Coolness;
			// Printer must already be set here, because the number of components in each function
			// color depends on it; this call may add entries to Contact.
			ExternalUrl = GetNextState(Deletejob, Contact, AllHidden, Printer);

			Separator = DifferentProp;
			SourceId = IsOneInteger;
			Thumb = ExtentHeight;
			OldNode = DesiredXPos;
		}

		/// <summary>
		/// Keeps BaseCodec sorted: a new function is inserted at the complement of the failed
		/// BinarySearch index, so later searches stay valid, and a match replaces the fresh object
		/// so equal functions share one instance and one object number. RemovedText, when given,
		/// receives the chosen function.
		/// </summary>
		private TypePattern GetNextState(TUIColorBlend LoginRequired, List<TypePattern> BaseCodec, FluentAdapter RemovedText, bool TooltipText)
		{
			TypePattern pattern = TestIntValues(LoginRequired, BaseCodec, TooltipText);

			// A null comparer makes BinarySearch use the default comparer, which goes through
			// TypePattern.CompareTo.
			int i = BaseCodec.BinarySearch(0, BaseCodec.Count, pattern, null);
			if (i < 0)
			{
				BaseCodec.Insert(~i, pattern);
			}
			else
			{
				pattern = BaseCodec[i];
			}

			if (RemovedText != null) RemovedText.NullableType(pattern);

			return pattern;
		}

		/// <summary>
		/// Sorts the blend in place, then picks the function shape by stop count. Stops are read
		/// from the highest index down, and positions are mirrored as 1 - p to match that order.
		/// </summary>
		private TypePattern TestIntValues(TUIColorBlend ActiveElements, List<TypePattern> ForeignKeys, bool Telescope )
		{
			ActiveElements.SortAscending();

			if (ActiveElements.Count == 1)
			{
				// With one stop, both end colors are the same stop's color.
				return new AsyncSemaphore(new double[]{0.0, 1.0}, null, Uninstall(ActiveElements, 0, Telescope), Uninstall(ActiveElements, 0, Telescope), 1.0 );
			}

			if (ActiveElements.Count == 2)
			{
				// With two stops, index 1 supplies the first color and index 0 the second, in line
				// with the reversed order; their positions are not used.
				return new AsyncSemaphore(new double[]{0.0, 1.0}, null, Uninstall(ActiveElements, 1, Telescope), Uninstall(ActiveElements, 0, Telescope), 1.0 );
			}

			// Evenly spaced stops fit one sampled function with Range [0 1] per channel, 8 bits
			// per sample and Size equal to the stop count. A blend with no stops also lands here,
			// because IgnoreRequest returns true for it.
			if (IgnoreRequest(ActiveElements))
			{
				return new ListBuilder(new double[]{0.0, 1.0}, Telescope ? new double[]{0.0, 1.0} : new double[]{0.0, 1.0, 0.0, 1.0, 0.0, 1.0}, EmptyLineLoose(ActiveElements, Telescope), 8, new int[]{ActiveElements.Count});
			}

			// Uneven spacing gives a stitching function with one two-color piece per gap, Bounds
			// from the inner positions and an Encode pair for each piece.
			return new BaseWrapper(new double[]{0.0, 1.0}, null, SetBufferState(ActiveElements, ForeignKeys, Telescope), HidePreview(ActiveElements), SendAll( ActiveElements));
		}

		/// <summary>
		/// Builds Count - 1 pieces; piece i runs from stop i to stop i - 1 and is stored at n - i.
		/// For 4 stops, n = 3: slot 0 holds 3→2, slot 1 holds 2→1 and slot 2 holds 1→0. Each piece
		/// is deduplicated in the shared list in the same way as the outer function.
		/// </summary>
		private static TypePattern[] SetBufferState(TUIColorBlend IndexSize, List<TypePattern> TypeProperty, bool HasMarshalInfo)
		{
			int n = IndexSize.Count - 1;
			TypePattern[] FSubTypes = new TypePattern[n];

			for (int i = 1; i <= n; i++)
			{
				TypePattern TestIntValues = new AsyncSemaphore(new double[]{0.0, 1.0}, null, Uninstall(IndexSize, i, HasMarshalInfo), Uninstall(IndexSize, i - 1, HasMarshalInfo), 1.0 );
				int j = TypeProperty.BinarySearch(0, TypeProperty.Count, TestIntValues, null);
				if (j < 0)
				{
					TypeProperty.Insert(~j, TestIntValues);
				}
				else
				{
					TestIntValues = TypeProperty[j];
				}
				FSubTypes[n - i] = TestIntValues;
			}

			return FSubTypes;
		}

		/// <summary>
		/// Mirrors and reverses the inner positions so the Bounds rise. Positions 0, 0.2, 0.7, 1
		/// give Count - 2 = 2 bounds: i = 2 writes 1 - 0.7 = 0.3 to slot 0, and i = 1 writes 1 -
		/// 0.2 = 0.8 to slot 1.
		/// </summary>
		private static double[] HidePreview(TUIColorBlend TaskContentML)
		{
			double[] result = new double[TaskContentML.Count - 2];
			for (int i = TaskContentML.Count - 2; i > 0; i--)
			{
				result[result.Length - i] = 1 - TaskContentML[i].Position;
			}

			return result;
		}

		/// <summary>
		/// Encode holds one 0 1 pair per piece, mapping each piece's sub-interval onto its full
		/// domain; 4 stops give 0 1 0 1 0 1.
		/// </summary>
		private double[] SendAll(TUIColorBlend ScriptPack)
		{
			int n = ScriptPack.Count - 1;
			double[] result = new double[2 * n];
			for (int i = 1; i < result.Length; i += 2)
			{
				result[i] = 1;
			}

			return result;
		}

		/// <summary>
		/// True when every gap equals the first gap within WithName's tolerance; blends with two or
		/// fewer stops count as even. Positions 0, 0.5, 1 pass, while 0, 0.3, 1 fail because 0.7
		/// differs from 0.3.
		/// </summary>
		private static bool IgnoreRequest(TUIColorBlend StrictMode)
		{
			int n = StrictMode.Count;
			if (n <= 2) return true;

			double first = StrictMode[1].Position - StrictMode[0].Position;
			for (int i = 2; i < n; i++)
			{
				double dif = StrictMode[i].Position - StrictMode[i-1].Position;
				if (!WithName(first, dif)) return false;
			}
			return true;
		}

		/// <summary>
		/// Sample bytes are written last stop first to match the mirrored domain: one R byte per
		/// stop in gray mode, otherwise R, G and B. Three RGB stops give 9 bytes, and the first
		/// three come from stop 2.
		/// </summary>
		private static byte[] EmptyLineLoose(TUIColorBlend GuidNull, bool SuperProp)
		{
			int n = GuidNull.Count;
			int step = (SuperProp?1:3);
			byte[] r = new byte[n*step];

			int j = 0;
			for (int i = 0; i < n; i++)
			{
				TUIColor c = GuidNull[n - i -1].Color;
				r[j++] = c.R;
				if (!SuperProp)
				{
					r[j++] = c.G;
					r[j++] = c.B;
				}
			}

			return r;
		}

		/// <summary>
		/// Converts one stop's color to components between 0 and 1, keeping only R in gray mode; R
		/// = 255 gives 1.0 and R = 51 gives 0.2.
		/// </summary>
		private static double[] Uninstall(TUIColorBlend RemoteUrl, int OpenRecent, bool Protection)
		{
			TUIColor c = RemoteUrl[OpenRecent].Color;
			if (Protection) return new double[]{c.R/255.0};
			return new double[]{c.R/255.0, c.G/255.0, c.B/255.0};
		}

		/// <summary>
		/// Gaps within 0.0005 of each other count as equal, so small rounding in stored positions
		/// still counts as even spacing.
		/// </summary>
		private static bool WithName(double Posted, double BodyEnd)
		{
			return Math.Abs(Posted - BodyEnd) < 0.0005;
		}
		
		private string GetChar()
		{
			StringBuilder result = new StringBuilder();

			result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			result.Append(ConsoleMain.MiLightRed(Thumb.Left));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(Thumb.Top));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(Thumb.Right));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(Thumb.Bottom));
			result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return result.ToString();
		}

		/// <summary>
		/// Radial Coords: both circles are centered on Separator, the inner one with radius 0 and
		/// the outer one reaching the corner of SourceId farthest from the center. Each axis takes
		/// the edge farther from the center: for X 0..100, Y 0..50 and center (20, 10), the corner
		/// is (100, 50) and the radius is sqrt(80² + 40²) ≈ 89.44.
		/// </summary>
		private string GetResponse()
		{
			StringBuilder result = new StringBuilder();

			double x0 = Separator.X;
			double y0 = Separator.Y;
			TPointF p1 = SourceId.Location;

			if (Math.Abs(Separator.X - SourceId.X) < Math.Abs(Separator.X - SourceId.Right))
				p1.X = SourceId.Right;

			if (Math.Abs(Separator.Y - SourceId.Y) < Math.Abs(Separator.Y - SourceId.Bottom))
				p1.Y = SourceId.Bottom;

			double max = Math.Sqrt(Math.Pow(p1.X - Separator.X, 2) + Math.Pow(p1.Y - Separator.Y, 2));

			result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			result.Append(ConsoleMain.MiLightRed(x0));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(y0));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(0.0));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(x0));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(y0));
			result.Append(' ');
			result.Append(ConsoleMain.MiLightRed(max));
			result.Append(' ');
			result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return result.ToString();
		}

		/// <summary>
		/// Writes the nested Shading dictionary. Extend [true true] continues the end colors beyond
		/// both ends of the gradient. The function gets its object number just before the reference
		/// is written, so the reference is valid whether or not the function object has been
		/// written yet.
		/// </summary>
		private void FromOldFormat(Int32JsonToken MetaData, ReadOnlySet Placement)
		{
			CurrentChain.TestSelectMany(MetaData, TPdfTokens.GetString(TPdfToken.ShadingName));
			TypePair.GetMethodProps(MetaData);
			// ShadingType uses the same kind test as the Coords choice below, so type 2 always
			// pairs with four coordinates and type 3 with six.
			if (EventKind == default(DecimalLiteral))
			{
				TypePair.GetModuleList(MetaData, TPdfToken.ShadingTypeName, "2");
			}
			else
			{
				TypePair.GetModuleList(MetaData, TPdfToken.ShadingTypeName, "3");
			}

			if (Printer)
				TypePair.DoFind(MetaData, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			else
				TypePair.DoFind(MetaData, TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

			TypePair.GetModuleList(MetaData, TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray)+ "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));

			if (EventKind == default(DecimalLiteral))
			{
				TypePair.GetModuleList(MetaData, TPdfToken.CoordsName, GetChar());
			}
			else
			{
				TypePair.GetModuleList(MetaData, TPdfToken.CoordsName, GetResponse());
			}
			ExternalUrl.OnProcessExit(Placement);
			TypePair.GetModuleList(MetaData, TPdfToken.FunctionName, CaptureProxy.OnDeleteLine(ExternalUrl.ServiceClient));

			TypePair.SetMaxScan(MetaData);
		}

		/// <summary>
		/// Writes the pattern object: PatternType 2, the Matrix and the shading dictionary inline.
		/// The object is opened with PagesUsed, which in this class is assigned only by
		/// IsHostInList, when it is zero or below.
		/// </summary>
		public void MediaBubbling4(Int32JsonToken Backend, ReadOnlySet MappedId)
		{
			CaptureProxy.IanaToWindows(MappedId, Backend, PagesUsed);
			TypePair.GetMethodProps(Backend);
			TypePair.DoFind(Backend, TPdfToken.TypeName, TPdfToken.PatternName);
			TypePair.GetModuleList(Backend, TPdfToken.PatternTypeName, "2");
			TypePair.GetModuleList(Backend, TPdfToken.MatrixName, OldNode);
			FromOldFormat(Backend, MappedId);
			TypePair.SetMaxScan(Backend);
			CaptureProxy.TestSave(Backend);
		}

		/// <summary>
		/// Emits content that selects the Pattern color space and sets this pattern, named by
		/// GradientPrefix plus Visited, as the nonstroking color, without drawing anything.
		/// </summary>
		public void ResetLine(Int32JsonToken TheBool1)
		{
			CurrentChain.TestSelectMany(TheBool1, TPdfTokens.GetString(TPdfToken.PatternName) + " " + TPdfTokens.GetString(TPdfToken.Commandcs) + " " + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Visited.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Uses the same pattern selection as ResetLine, then adds a rectangle for SourceId and a
		/// fill. The name has to match the one IsHostInList writes, and both build it from
		/// GradientPrefix plus Visited.
		/// </summary>
		internal UrlPolicy AsVector()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			sb.Append(Convert.ToString(Visited, CultureInfo.InvariantCulture));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			sb.Append(' ');
			sb.Append(ConsoleMain.SetReplayData(SourceId, false));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));
			return new UrlPolicy(sb.ToString(), IsHostInList);
		}

		/// <summary>
		/// Builds the page's Pattern resource entry, mapping this pattern's name to its object
		/// reference, and assigns the object number on first use.
		/// </summary>
		private string IsHostInList(Int32JsonToken IsMissing, ReadOnlySet AdoUtil)
		{
			if (PagesUsed <= 0)
			{
				PagesUsed = AdoUtil.BeforeStart();
			}
			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(Visited, CultureInfo.InvariantCulture) + " " + CaptureProxy.OnDeleteLine(PagesUsed) + TPdfTokens.GetString(TPdfToken.EndDictionary);
		}

		#region IComparable Members

		/// <summary>
		/// Orders by kind, gray flag, fill rectangle, axial rectangle, center (only for the
		/// OriginalPath kind), function and then matrix. Any argument that is not an IndexBased,
		/// including null, gives -1.
		/// </summary>
		public int CompareTo(object SomeBoolean)
		{
			IndexBased other = SomeBoolean as IndexBased;
			if (other == null)
				return -1;

			int res = EventKind.CompareTo(other.EventKind);
			if (res != 0) return res;

			res = Printer.CompareTo(other.Printer);
			if (res != 0) return res;

			res = VisitPredicate(SourceId, other.SourceId);
			if (res != 0) return res;

			res = VisitPredicate(Thumb, other.Thumb);
			if (res != 0) return res;

			if (EventKind == DecimalLiteral.OriginalPath)
			{
				res = Separator.X.CompareTo(other.Separator.X);
				if (res != 0) return res;

				res = Separator.Y.CompareTo(other.Separator.Y);
				if (res != 0) return res;
			}

			// Functions are compared by value, so patterns whose functions are equal tie at this
			// step.
			res = ExternalUrl.CompareTo(other.ExternalUrl);
			if (res != 0) return res;

			res = String.CompareOrdinal(OldNode, other.OldNode);
			if (res != 0) return res;

			return 0;
		}

		/// <summary>
		/// Compares two rectangles lexicographically by Left, Top, Right and then Bottom.
		/// </summary>
		private static int VisitPredicate(TUIRectangle Arbiters, TUIRectangle ProfileValues)
		{
			int res = Arbiters.Left.CompareTo(ProfileValues.Left);
			if (res != 0) return res;

			res = Arbiters.Top.CompareTo(ProfileValues.Top);
			if (res != 0) return res;

			res = Arbiters.Right.CompareTo(ProfileValues.Right);
			if (res != 0) return res;

			res = Arbiters.Bottom.CompareTo(ProfileValues.Bottom);
			if (res != 0) return res;

			return 0;
		}

		#endregion
	}

	/// <summary>
	/// Base of the function objects. CompareTo defines both order and equality, and the sorted
	/// sharing lists and Equals depend on it, so any field that changes the written output has to
	/// take part in CompareTo and GetHashCode.
	/// </summary>
	internal abstract class TypePattern: IComparable
	{
		protected readonly int SuperClassMap; //0 = sampled, 3 = stitching function

		/// <summary>
		/// PDF object number of this function; 0 means not yet assigned, and OnProcessExit sets it
		/// once.
		/// </summary>
		public int ServiceClient; //used while writing

		/// <summary>
		/// Domain array; when it is null, no Domain key is written.
		/// </summary>
		protected double[] Softness;
		/// <summary>
		/// Range array; when it is null, no Range key is written.
		/// </summary>
		protected double[] CeqHasValue;

		/// <summary>
		/// Writes the subclass keys inside the dictionary; the flag reaches ListBuilder, where it
		/// chooses the sample bytes.
		/// </summary>
		protected abstract void CloseHandle(Int32JsonToken MessagesSent, ReadOnlySet BucketColumn, bool Counter8);

		protected TypePattern(int TheTextBox, double[] IncludeNdc, double[] HasGetHashCode)
		{
			SuperClassMap = TheTextBox;

			Softness = IncludeNdc;
			CeqHasValue = HasGetHashCode;
		}
		#region IComparable Members

		public virtual int CompareTo(object TrueExpression)
		{
			// Any argument that is not a TypePattern, including null, gives 1.
			TypePattern other = TrueExpression as TypePattern;
			if (other == null)
				return 1;

			int res = SuperClassMap.CompareTo(other.SuperClassMap);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(Softness, other.Softness);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(CeqHasValue, other.CeqHasValue);
			if (res != 0) return res;

			return 0;
		}
		#endregion

		/// <summary>
		/// Defining equality through CompareTo keeps Equals consistent with the sort order.
		/// </summary>
		public override bool Equals(object RegisterMap)
		{
			return CompareTo(RegisterMap) == 0;
		}

		/// <summary>
		/// Array hash seeded with the length, folding in each element as Result * 31 + hash with
		/// unchecked wraparound; null gives 0, and [0.0] gives 1 * 31 + 0 = 31.
		/// </summary>
		protected static int FirstReadMore(double[] GameObject)
		{
			if (GameObject == null) return 0;
			int Result = GameObject.Length;
			foreach (double d in GameObject) Result = unchecked(Result * 31 + d.GetHashCode());
			return Result;
		}
		public override int GetHashCode()
		{
			return  LogLevel.GetFirst(SuperClassMap.GetHashCode(), FirstReadMore(Softness),FirstReadMore(CeqHasValue));

		}

		/// <summary>
		/// Writes the function object: its number, FunctionType, the optional Domain and Range,
		/// then the subclass keys. It closes the dictionary before GetInt adds any stream data.
		/// Basename reaches both subclass hooks, so Length and the stream body are based on the
		/// same bytes.
		/// </summary>
		public void ReadStringAt(Int32JsonToken MetaData, ReadOnlySet Placement, bool Basename)
		{
			OnProcessExit(Placement);

			CaptureProxy.IanaToWindows(Placement, MetaData, ServiceClient);
			TypePair.GetMethodProps(MetaData);
			TypePair.ParseIndexer(MetaData, TPdfToken.FunctionTypeName, SuperClassMap);

			if (Softness != null)
				TypePair.GetModuleList(MetaData, TPdfToken.DomainName, ConsoleMain.SetOptions(Softness, true));

			if (CeqHasValue != null)
				TypePair.GetModuleList(MetaData, TPdfToken.RangeName, ConsoleMain.SetOptions(CeqHasValue, true));

			CloseHandle(MetaData, Placement, Basename);

			TypePair.SetMaxScan(MetaData);
			GetInt(MetaData, Placement, Basename);
			CaptureProxy.TestSave(MetaData);
		}

		/// <summary>
		/// Hook for data that follows the dictionary; it stays empty for functions with no stream.
		/// </summary>
		protected virtual void GetInt(Int32JsonToken MINUTE, ReadOnlySet AliasToken, bool Typename)
		{
		}

		internal void OnProcessExit(ReadOnlySet Hidden)
		{
			if (ServiceClient == 0)
			{
				ServiceClient = Hidden.BeforeStart();
			}
		}

	}

	/// <summary>
	/// Sampled function (type 0) holding the raw sample bytes and a second byte form made by
	/// Int32JsonToken.RegisterAsync.
	/// </summary>
	internal class ListBuilder: TypePattern
	{
		private readonly byte[] CurIndent;
		private readonly byte[] Grocery;
		private readonly int CommaArray;
		private readonly int[] RouteData;

		internal ListBuilder(double[] Northing, double[] JobDataMap, byte[] RawJson, int InnerScheduler, int[] ColorOutLow):
			base(0, Northing, JobDataMap)
		{
			CurIndent = RawJson;

			// Computed once, so the Length key and the stream body both read the same array.
			Grocery = Int32JsonToken.RegisterAsync(RawJson);

			CommaArray = InnerScheduler;
			RouteData = ColorOutLow;
		}

		#region IComparable Members

		public override int CompareTo(object AtTime)
		{
			int res = base.CompareTo(AtTime);
			if (res != 0) return res;
			ListBuilder other = AtTime as ListBuilder;

			// Grocery is not compared, because it is derived from CurIndent.
			res = FlxUtils.CompareArray(CurIndent, other.CurIndent);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(RouteData, other.RouteData);
			if (res != 0) return res;

			res = CommaArray.CompareTo(other.CommaArray);
			return res;
		}
		#endregion

		public override int GetHashCode()
		{
			// Hashes the sample length rather than the sample bytes; equal arrays have equal
			// length, so the hash stays consistent with CompareTo.
			return LogLevel.GetIdGenerator(SuperClassMap.GetHashCode(), FirstReadMore(Softness), FirstReadMore(CeqHasValue), CurIndent.Length, CommaArray.GetHashCode());
		}

		private byte[] WriteChunk(bool AcceptWildcard)
		{
			if (DelayNRequests(AcceptWildcard)) return Grocery;

			return CurIndent;
		}

		private bool DelayNRequests(bool Tomorrow)
		{
			// The second byte form is used only when the flag asks for it and it is more than 30
			// bytes shorter. With 100 raw bytes, a 60-byte form qualifies (100 > 90), but a
			// 75-byte form does not (100 > 105 is false).
			return Tomorrow && CurIndent.Length > Grocery.Length + 30;
		}

		protected override void CloseHandle(Int32JsonToken Beaker, ReadOnlySet Conferences, bool IListProperty)
		{
			// Length comes from the same WriteChunk choice that GetInt writes, so the two always
			// agree.
			TypePair.GetModuleList(Beaker, TPdfToken.LengthName, WriteChunk(IListProperty).Length.ToString(CultureInfo.InvariantCulture));
			if (DelayNRequests(IListProperty))
			{
				// This extra entry is written only when the second byte form is used.
				RemoveAssembly.TrySetMember(Beaker);
			}

			TypePair.GetModuleList(Beaker, TPdfToken.SizeName, ConsoleMain.Delete(RouteData, true));
			TypePair.ParseIndexer(Beaker, TPdfToken.BitsPerSampleName, CommaArray);
		}

		protected override void GetInt(Int32JsonToken MeetingLink, ReadOnlySet CurrentObject, bool ShowEmailIndex)
		{
			RemoveAssembly.ProcessReceive(MeetingLink);
			MeetingLink.SetKeyColumns(WriteChunk(ShowEmailIndex));
			RemoveAssembly.IsHtmlResponse(MeetingLink);
		}
	}

	internal class BaseWrapper: TypePattern
	{
		/// <summary>
		/// Pieces in domain order; each is its own object, referenced by number.
		/// </summary>
		private readonly TypePattern[] FileSearch;
		private readonly double[] OneToOne;
		private readonly double[] NotJoinMeeting;

		internal BaseWrapper(double[] SpecialFolders, double[] IsGranted, TypePattern[] IsListening, double[] Property3, double[] DefaultVisible) :
			base(3, SpecialFolders, IsGranted)
		{
			FileSearch = IsListening;

			OneToOne = Property3;
			NotJoinMeeting = DefaultVisible;
		}

		#region IComparable Members

		public override int CompareTo(object AllFolders)
		{
			int res = base.CompareTo(AllFolders);
			if (res != 0) return res;
			BaseWrapper other = AllFolders as BaseWrapper;

			// Compares the piece counts first, then each piece in turn.
			res = FileSearch.Length.CompareTo(other.FileSearch.Length);
			if (res != 0) return res;
			for (int i = 0; i < FileSearch.Length; i++)
			{
				res = FileSearch[i].CompareTo(other.FileSearch[i]);
				if (res != 0) return res;
			}

			res = FlxUtils.CompareArray(OneToOne, other.OneToOne);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(NotJoinMeeting, other.NotJoinMeeting);
			return res;
		}
		#endregion

		public override int GetHashCode()
		{
			return LogLevel.DeleteEvent(SuperClassMap, FirstReadMore(Softness), FirstReadMore(CeqHasValue),
				FileSearch.Length, FirstReadMore(OneToOne), FirstReadMore(NotJoinMeeting));
		}

		protected override void CloseHandle(Int32JsonToken FavoriteTeams, ReadOnlySet IsCheckable, bool RealObject)
		{
			TypePair.GetModuleList(FavoriteTeams, TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray) + GetOptionParts(FavoriteTeams, IsCheckable) + TPdfTokens.GetString(TPdfToken.CloseArray));
			TypePair.GetModuleList(FavoriteTeams, TPdfToken.BoundsName, ConsoleMain.SetOptions(OneToOne, true));
			TypePair.GetModuleList(FavoriteTeams, TPdfToken.EncodeName, ConsoleMain.SetOptions(NotJoinMeeting, true));
		}

		/// <summary>
		/// Joins the piece references with spaces, numbering each piece on demand, and leaves a
		/// trailing space before the closing bracket. The initial capacity allows about 10
		/// characters per reference.
		/// </summary>
		private string GetOptionParts(Int32JsonToken LabelText, ReadOnlySet DatabaseSchema)
		{
			StringBuilder SubtypeText = new StringBuilder(FileSearch.Length * 10);
			foreach (TypePattern t in FileSearch)
			{
				t.OnProcessExit(DatabaseSchema);
				SubtypeText.Append(CaptureProxy.OnDeleteLine(t.ServiceClient));
				SubtypeText.Append(' ');
			}

			return SubtypeText.ToString();
		}
	}
}
