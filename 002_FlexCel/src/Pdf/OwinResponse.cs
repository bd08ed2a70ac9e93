/*
 * Builds a PDF gradient fill as a shading pattern: an axial or radial shading whose colour
 * function comes from a colour blend, in gray or RGB. The constructor turns the blend into one
 * function and shares it through a sorted list owned by the caller, so equal functions become one
 * instance. FromJson returns content that selects the pattern and fills its rectangle, and
 * OnDeleteLine supplies the matching resource entry while assigning Version1MD5. AtomNonDigits
 * writes the pattern dictionary with its shading nested inside, under the number held in
 * Version1MD5.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region TPdfFunction
	class OwinResponse: HelperResult, IComparable
	{
		#region Private Members
		//Shading type
		readonly ManyTypRef PRIME3;

		/// <summary>
		/// True for gray. The function then outputs one component taken from each colour's red
		/// channel, and the shading uses DeviceGray.
		/// </summary>
		readonly bool RegexCache;

		/// <summary>
		/// Shared with other gradients through the list passed to the constructor, so equal
		/// functions are one instance.
		/// </summary>
		[Borrower]
		readonly MvxCoordinates ResultEmitter;

		/// <summary>
		/// The area the pattern fills. For radial gradients it also sets the radius.
		/// </summary>
		readonly TUIRectangle DeleteRoles;
		/// <summary>
		/// Start and end points of an axial gradient, written as its Coords.
		/// </summary>
		readonly TUIRectangle NestedScope;
		/// <summary>
		/// Centre of a radial gradient.
		/// </summary>
		readonly TPointF Modifiers;
		readonly string LongPrimitive;
		#endregion


		public OwinResponse(int Flatten, ManyTypRef ExtraParam, bool TestCollection, TUIColorBlend FastDecode, TUIRectangle ILRanges, TPointF SpaDuration, TUIRectangle GenerationId, string LongCaption, List<MvxCoordinates> IsInValidState, XmlContentType ContentVisible) : base(Flatten, TPdfToken.GradientPrefix)
		{
			PRIME3 = ExtraParam;
			RegexCache = TestCollection;
			// Must run after RegexCache is set, because the flag picks gray or RGB functions.
			ResultEmitter = GetInterface(FastDecode, IsInValidState, ContentVisible, RegexCache);
			Modifiers = SpaDuration;
			DeleteRoles = ILRanges;
			NestedScope = GenerationId;
			LongPrimitive = LongCaption;
		}

		MvxCoordinates GetInterface(TUIColorBlend ApiRequest, List<MvxCoordinates> ThreadCount, XmlContentType BusinessPhones, bool InnerFormat)
		{
			MvxCoordinates res = MovePointRight(ApiRequest, ThreadCount, InnerFormat);

			// A null comparer falls back to Comparer.Default and so to the functions' CompareTo.
			// Inserting at the complement of a miss keeps the list sorted, and an equal function
			// already in the list replaces the new one.
			var index = ThreadCount.BinarySearch(0, ThreadCount.Count, res, null);
			if (index < 0)
				ThreadCount.Insert(~index, res);
			else
				res = ThreadCount[index];

			if (BusinessPhones != null) BusinessPhones.CastAs(res);
			return res;
		}

		/// <summary>
		/// Sorts the stops by position, then picks a function. One stop gives an exponential with
		/// that colour at both ends, and two stops give an exponential from the second colour to
		/// the first. Evenly spaced stops give a sampled function with 8 bits per sample and one
		/// sample per stop. Anything else gives a stitching function with one exponential per gap.
		/// In every case the last stop sits at 0 and the first at 1.
		/// </summary>
		MvxCoordinates MovePointRight(TUIColorBlend EventPublisher, List<MvxCoordinates> Services, bool HasBeenFlushed)
		{
			EventPublisher.SortAscending();

			if (EventPublisher.Count == 1) return new UrlResolver(new[] { 0, 1.0 }, null, TestFalseTrue(EventPublisher, 0, HasBeenFlushed), TestFalseTrue(EventPublisher, 0, HasBeenFlushed), 1.0);
			if (EventPublisher.Count == 2) return new UrlResolver(new[] { 0, 1.0 }, null, TestFalseTrue(EventPublisher, 1, HasBeenFlushed), TestFalseTrue(EventPublisher, 0, HasBeenFlushed), 1.0);
			if (MakeByteBlob(EventPublisher))
			{
				// Range is one 0..1 pair for gray or three pairs for RGB; Size is the stop count.
				return new DtoObject(new[] { 0, 1.0 }, HasBeenFlushed ? new[] { 0, 1.0 } : new[] { 0, 1.0, 0, 1.0, 0, 1.0 }, TryGetResult(EventPublisher, HasBeenFlushed), 8, new[] { EventPublisher.Count });
			}
			return new GsaslContext(new[] { 0, 1.0 }, null, ForbiddenIfNot(EventPublisher, Services, HasBeenFlushed), PlusEq(EventPublisher), ClearNextWrite(EventPublisher));
		}

		/// <summary>
		/// Builds one exponential per gap between neighbouring stops, each deduplicated through the
		/// shared list. They are stored in reverse so the first sub-function covers the last gap.
		/// With 4 stops, count is 3: i = 1 (stops 1 to 0) goes to slot 2, and i = 3 (stops 3 to 2)
		/// goes to slot 0.
		/// </summary>
		static MvxCoordinates[] ForbiddenIfNot(TUIColorBlend ForeachToken, List<MvxCoordinates> IsOrganizer, bool RouteUrl)
		{
			int count = ForeachToken.Count - 1;
			var res = new MvxCoordinates[count];
			for (int i = 1; i <= count; i++)
			{
				// C0 is the later stop's colour and C1 the earlier one's, matching the reversed
				// order.
				MvxCoordinates f = new UrlResolver(new[] { 0, 1.0 }, null, TestFalseTrue(ForeachToken, i, RouteUrl), TestFalseTrue(ForeachToken, i - 1, RouteUrl), 1.0);
				int index = IsOrganizer.BinarySearch(0, IsOrganizer.Count, f, null);
				if (index < 0)
					IsOrganizer.Insert(~index, f);
				else
					f = IsOrganizer[index];
				res[count - i] = f;
			}

			return res;
		}

		/// <summary>
		/// Inner bounds of the stitching domain, mirrored as 1 - position and stored in ascending
		/// order. With positions 0, 0.25, 0.6, 1 there are 2 entries: i = 2 gives 1 - 0.6 = 0.4 in
		/// slot 0, and i = 1 gives 1 - 0.25 = 0.75 in slot 1. The first and last stops are skipped
		/// because they are the domain ends.
		/// </summary>
		static double[] PlusEq(TUIColorBlend TextViewState)
		{
			double[] bounds = new double[TextViewState.Count - 2];
			for (int i = TextViewState.Count - 2; i > 0; i--)
				bounds[bounds.Length - i] = 1.0 - TextViewState[i].Position;

			return bounds;
		}

		/// <summary>
		/// Maps each sub-domain onto the full 0..1 of its sub-function, one "0 1" pair per gap.
		/// Only the odd slots are set; the even ones keep their default 0.
		/// </summary>
		double[] ClearNextWrite(TUIColorBlend CacheEnabled)
		{
			int count = CacheEnabled.Count - 1;
			double[] encode = new double[2 * count];
			for (int i = 1; i < encode.Length; i += 2)
				encode[i] = 1.0;

			return encode;
		}

		/// <summary>
		/// True when there are at most two stops, or when every gap matches the first gap within
		/// 0.0005. Each gap is compared with the first, so small differences do not add up.
		/// Positions 0, 0.5, 1 give gaps of 0.5 and 0.5 and pass.
		/// </summary>
		static bool MakeByteBlob(TUIColorBlend DateWithAllDay)
		{
			int count = DateWithAllDay.Count;
			if (count <= 2) return true;

			double lastChange = DateWithAllDay[1].Position - DateWithAllDay[0].Position;
			for (int i = 2; i < count; i++)
			{
				double thisChange = DateWithAllDay[i].Position - DateWithAllDay[i - 1].Position;
				if (!AddGlobalValue(lastChange, thisChange)) return false;
			}

			return true;
		}

		/// <summary>
		/// Packs one byte per component per stop, last stop first to match the reversed domain.
		/// Three RGB stops give 9 bytes and three gray stops give 3, with gray using only the red
		/// channel.
		/// </summary>
		static byte[] TryGetResult(TUIColorBlend BoundType, bool RawOptions)
		{
			int count = BoundType.Count;
			int nColors = RawOptions ? 1 : 3;

			byte[] res = new byte[count * nColors];
			int j = 0;
			for (int i = 0; i < count; ++i)
			{
				TUIColor c = BoundType[count - i - 1].Color;
				res[j] = c.R; ++j;
				if (!RawOptions)
				{
					res[j] = c.G; ++j;
					res[j] = c.B; ++j;
				}
			}
			return res;
		}

		/// <summary>
		/// Returns a colour as 0..1 components: red alone for gray, otherwise red, green and blue.
		/// For example, red 255 becomes 1.0.
		/// </summary>
		static double[] TestFalseTrue(TUIColorBlend ImplAttributes, int IsAutoLayout, bool DialogType)
		{
			TUIColor c = ImplAttributes[IsAutoLayout].Color;
			if (DialogType)
				return new[] { c.R / 255.0 };
			return new[] { c.R / 255.0, c.G / 255.0, c.B / 255.0 };
		}

		static bool AddGlobalValue(double Attendance, double ExpirationTime)
		{
			return Math.Abs(Attendance - ExpirationTime) < 0.0005;
		}

		/// <summary>
		/// Axial Coords as [x0 y0 x1 y1], taken from the NestedScope edges.
		/// </summary>
		string HasParameters()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(LeafSkip.IfUrlContains(NestedScope.Left));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(NestedScope.Top));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(NestedScope.Right));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(NestedScope.Bottom));
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Radial Coords as two circles sharing one centre: radius 0, and a radius reaching the
		/// corner of DeleteRoles farthest from the centre. For a rectangle spanning 0..100 by 0..50
		/// with centre (10, 10), the far corner is (100, 50) and r = sqrt(90² + 40²) ≈ 98.49.
		/// </summary>
		string MakePhoneCall()
		{
			StringBuilder sb = new StringBuilder();
			double x1 = Modifiers.X;
			double y1 = Modifiers.Y;
			TPointF p = DeleteRoles.Location;
			// Each axis takes the rectangle edge farther from the centre; on a tie the Location
			// value stays.
			if (Math.Abs(Modifiers.X - DeleteRoles.X) < Math.Abs(Modifiers.X - DeleteRoles.Right)) p.X = DeleteRoles.Right;
			if (Math.Abs(Modifiers.Y - DeleteRoles.Y) < Math.Abs(Modifiers.Y - DeleteRoles.Bottom)) p.Y = DeleteRoles.Bottom;

			double r = Math.Sqrt(Math.Pow(p.X - Modifiers.X, 2) + Math.Pow(p.Y - Modifiers.Y, 2));
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			sb.Append(LeafSkip.IfUrlContains(x1));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(y1));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(0.0));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(x1));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(y1));
			sb.Append(' ');
			sb.Append(LeafSkip.IfUrlContains(r));
			sb.Append(' ');
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}

		/// <summary>
		/// Writes the shading dictionary nested in the pattern. ShadingType is 2 (axial) when
		/// PRIME3 is its default and 3 (radial) otherwise, and the same test picks the Coords form.
		/// Extend true true carries the end colours past both ends.
		/// </summary>
		void GetCollection(Widget1 SubJoinQuery, DifferentItem2 CursorID)
		{
			SubJoinQuery.VisitChoice(TPdfTokens.GetString(TPdfToken.ShadingName));

			SubJoinQuery.UpdatePosition();

			if (PRIME3 == default(ManyTypRef))
				SubJoinQuery.EditSeat(TPdfToken.ShadingTypeName, "2");
			else
				SubJoinQuery.EditSeat(TPdfToken.ShadingTypeName, "3");

			if (RegexCache)
				SubJoinQuery.LoadSettings(TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
			else
				SubJoinQuery.LoadSettings(TPdfToken.ColorSpaceName, TPdfToken.DeviceRGBName);

			SubJoinQuery.EditSeat(TPdfToken.ExtendName, TPdfTokens.GetString(TPdfToken.OpenArray) + "true true" + TPdfTokens.GetString(TPdfToken.CloseArray));
			if (PRIME3 == default(ManyTypRef))
				SubJoinQuery.EditSeat(TPdfToken.CoordsName, HasParameters());
			else
				SubJoinQuery.EditSeat(TPdfToken.CoordsName, MakePhoneCall());

			// FromInt64 must run before RepeatCount is read for the Function reference.
			ResultEmitter.FromInt64(CursorID);
			SubJoinQuery.EditSeat(TPdfToken.FunctionName, IconCache.MapWithRemap2(ResultEmitter.RepeatCount));
			SubJoinQuery.ShiftByte();
		}

		/// <summary>
		/// Writes the pattern under the number in Version1MD5. It contains a PatternType 2
		/// dictionary with the stored Matrix, followed by the nested shading dictionary.
		/// </summary>
		public void AtomNonDigits(Widget1 HalfAnHour, DifferentItem2 SourceBarValue)
		{
			IconCache.GoNext(SourceBarValue, HalfAnHour, Version1MD5);

			HalfAnHour.UpdatePosition();
			HalfAnHour.LoadSettings(TPdfToken.TypeName, TPdfToken.PatternName);
			HalfAnHour.EditSeat(TPdfToken.PatternTypeName, "2");
			HalfAnHour.EditSeat(TPdfToken.MatrixName, LongPrimitive);
			GetCollection(HalfAnHour, SourceBarValue);
			HalfAnHour.ShiftByte();
			HalfAnHour.TestFalse();
		}

		public void VerifyNotRegex(Widget1 NotOrdered)
		{
			// Content that selects the pattern colour space and sets this gradient as the fill,
			// named by GradientPrefix plus StateFocused.
			NotOrdered.VisitChoice(TPdfTokens.GetString(TPdfToken.PatternName) + ' ' + TPdfTokens.GetString(TPdfToken.Commandcs) + ' ' + TPdfTokens.GetString(TPdfToken.GradientPrefix) + StateFocused.ToString(CultureInfo.InvariantCulture) + ' ' + TPdfTokens.GetString(TPdfToken.Commandscn));
		}

		/// <summary>
		/// Builds content that selects the pattern as fill, adds the DeleteRoles rectangle and
		/// fills it. The returned object pairs this content with OnDeleteLine, which supplies the
		/// matching resource entry.
		/// </summary>
		internal BsonUtils FromJson()
		{
			StringBuilder writer = new StringBuilder();
			writer.Append(TPdfTokens.GetString(TPdfToken.PatternName));
			writer.Append(' ');
			writer.Append(TPdfTokens.GetString(TPdfToken.Commandcs));
			writer.Append(' ');
			writer.Append(TPdfTokens.GetString(TPdfToken.GradientPrefix));
			writer.Append(Convert.ToString(StateFocused, CultureInfo.InvariantCulture));
			writer.Append(' ');
			writer.Append(TPdfTokens.GetString(TPdfToken.Commandscn));
			writer.Append(' ');
			writer.Append(LeafSkip.ObjectToString(DeleteRoles, false));
			writer.Append(' ');
			writer.Append(TPdfTokens.GetString(TPdfToken.CommandRectangle));
			writer.Append(' ');
			writer.Append(TPdfTokens.GetString(TPdfToken.CommandFillPath));
			return new BsonUtils(writer.ToString(), OnDeleteLine);
		}

		/// <summary>
		/// The first time Version1MD5 is still 0 or less, this sets it from RemapMany, so later
		/// calls reuse the same number. It then returns the Pattern resource entry that maps the
		/// gradient's name to that number's reference.
		/// </summary>
		string OnDeleteLine(Widget1 LastError, DifferentItem2 Evaluated)
		{
			if (Version1MD5 <= 0)
				Version1MD5 = Evaluated.RemapMany();


			return TPdfTokens.GetString(TPdfToken.PatternName) + TPdfTokens.GetString(TPdfToken.StartDictionary) + TPdfTokens.GetString(TPdfToken.GradientPrefix) + Convert.ToString(StateFocused, CultureInfo.InvariantCulture) + " " + IconCache.MapWithRemap2(Version1MD5) + TPdfTokens.GetString(TPdfToken.EndDictionary);
		}

		#region IComparable Members

		/// <summary>
		/// Returns -1 for null or other types. Otherwise orders by shading kind, gray flag, the two
		/// rectangles, the centre (only when PRIME3 is CachedText), the shared function, and
		/// finally the matrix text compared ordinally.
		/// </summary>
		public int CompareTo(object obj)
		{
			OwinResponse o = obj as OwinResponse;
			if (o == null) return -1;

			int res = ((int)PRIME3).CompareTo((int)o.PRIME3);
			if (res != 0) return res;

			res = RegexCache.CompareTo(o.RegexCache);
			if (res != 0) return res;

			res = GatherComments(DeleteRoles, o.DeleteRoles);
			if (res != 0) return res;

			res = GatherComments(NestedScope, o.NestedScope);
			if (res != 0) return res;

			if (PRIME3 == ManyTypRef.CachedText)
			{
				res = Modifiers.X.CompareTo(o.Modifiers.X);
				if (res != 0) return res;

				res = Modifiers.Y.CompareTo(o.Modifiers.Y);
				if (res != 0) return res;
			}

			res = ResultEmitter.CompareTo(o.ResultEmitter);
			if (res != 0) return res;

			res = string.Compare(LongPrimitive, o.LongPrimitive, StringComparison.Ordinal);
			if (res != 0) return res;

			return 0;

		}

		/// <summary>
		/// Compares the rectangles edge by edge: left, top, right, then bottom.
		/// </summary>
		static int GatherComments(TUIRectangle LogPath, TUIRectangle OperationState)
		{
			int res = LogPath.Left.CompareTo(OperationState.Left);
			if (res != 0) return res;

			res = LogPath.Top.CompareTo(OperationState.Top);
			if (res != 0) return res;

			res = LogPath.Right.CompareTo(OperationState.Right);
			if (res != 0) return res;

			res = LogPath.Bottom.CompareTo(OperationState.Bottom);
			if (res != 0) return res;

			return 0;
		}


		#endregion
	}
	#endregion //TPdfFunction
}
