/*
 * Forwards measuring and drawing calls to a wrapped canvas after mirroring coordinates inside the
 * reference rectangle OnCommitted, according to up to two axis descriptors. A descriptor whose
 * UniqueId is true governs X and one whose UniqueId is false governs Y; when its PropertiesFile
 * flag is set the coordinate is reflected across that axis's span, otherwise it is left as is. For
 * each axis the first descriptor of the pair that matches decides, so the second one is consulted
 * only when the first is null or governs the other axis. Widths and heights pass through
 * unchanged; only positions move.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
internal sealed class Changing
{
	#region ' Attributes '

	/// <summary>
	/// Canvas that receives every measure and draw call after coordinates are mapped.
	/// </summary>
	internal LeafCmplx128 DarkColor = null;
	/// <summary>
	/// Rectangle whose Left+Right and Top+Bottom sums are the mirror bases.
	/// </summary>
	internal TUIRectangle OnCommitted = null;
	internal TUIRectangle Super = null;
	#endregion

	#region ' Constructors '

	internal Changing(LeafCmplx128 UniqueID, TUIRectangle RangeValidator, TUIRectangle UrlPathSegment)
	{
		this.DarkColor = UniqueID;
		this.OnCommitted = RangeValidator;
		this.Super = UrlPathSegment;
	}
	#endregion

	#region ' Methods '

	/// <summary>
	/// Measuring is delegated unchanged, since sizes do not depend on orientation.
	/// </summary>
	internal TUISize UpdateNonce(Int128 Options, TUIFont SqlFilter, MyEndpoints BirthDateRaw)
	{
		return DarkColor.TestFalseFalse(Options, SqlFilter, BirthDateRaw);
	}

	/// <summary>
	/// Returns true whenever the descriptor governs X, even when it does not reflect, so the caller
	/// stops looking. Example: Left=10, Right=110, x=20, width=30 gives 10+110-20-30=70, so the
	/// span 20..50 becomes 70..100.
	/// </summary>
	internal bool SetToolTip(DockBar IsSerializable, ref double IncludeFiles, double ConceptId)
	{
		if (IsSerializable != null && IsSerializable.UniqueId)
		{
			if (IsSerializable.PropertiesFile) IncludeFiles = OnCommitted.Left + OnCommitted.Right - IncludeFiles - ConceptId;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The second descriptor is tried only when the first did not claim the X axis; if neither
	/// claims it, FilterStart is returned untouched.
	/// </summary>
	internal double CoreCharList1(DockBar PendingInvite, DockBar BaseURI, double FilterStart, double Iterations)
	{
				if (!SetToolTip(PendingInvite, ref FilterStart, Iterations))
				{
					SetToolTip(BaseURI, ref FilterStart, Iterations);
				}

				return FilterStart;
			}

	/// <summary>
	/// Same as SetToolTip for the Y axis, chosen when UniqueId is false and reflected across Top
	/// and Bottom.
	/// </summary>
	internal bool TableTraffic(DockBar DetailKey, ref double Producers, double ResponseText)
	{
		if (DetailKey != null && !DetailKey.UniqueId)
		{
			if (DetailKey.PropertiesFile) Producers = OnCommitted.Top + OnCommitted.Bottom - Producers - ResponseText;
			return true;
		}
		return false;
	}

	internal double RenderLink(DockBar OperationType, DockBar IsReusable, double AllowOverflow, double Performers)
	{
				if (!TableTraffic(OperationType, ref AllowOverflow, Performers))
				{
					TableTraffic(IsReusable, ref AllowOverflow, Performers);
				}

				return AllowOverflow;
			}

	/// <summary>
	/// X and Y are computed from Left and Top, with Width and Height giving the span that is
	/// reflected.
	/// </summary>
	internal void Test2142Case2(DockBar Capacity, DockBar RawContent, ref TUIRectangle CssRule)
	{
			CssRule.X = CoreCharList1(Capacity, RawContent, CssRule.Left, CssRule.Width);
			CssRule.Y = RenderLink(Capacity, RawContent, CssRule.Top, CssRule.Height);
	}

	internal void GetMember(DockBar ResponseType, DockBar IsThis, ref TUIRectangle NavigateToData, ref double[] StagedEvents, ref double[] Pixels, Iterator IntRange, double Wanted, double ILRange)
	{
			// The old Y is kept so that Pixels can be shifted by the same distance the rectangle
			// moved and stay aligned with it.
			double oldTop = NavigateToData.Y;
			NavigateToData.Y = RenderLink(ResponseType, IsThis, NavigateToData.Y, NavigateToData.Height);
			for (int i = 0; i < Pixels.Length; i++)
				Pixels[i] += NavigateToData.Y - oldTop;

			// Each entry's width is Gen0Size*ILRange - StringHeap*Wanted for the matching IntRange
			// item, so IntRange needs at least StagedEvents.Length items.
			for (int i = 0; i < StagedEvents.Length; i++)
				StagedEvents[i] = CoreCharList1(ResponseType, IsThis, StagedEvents[i], IntRange[i].Gen0Size * ILRange - IntRange[i].StringHeap * Wanted);

			NavigateToData.X = CoreCharList1(ResponseType, IsThis, NavigateToData.X, NavigateToData.Width);
		}

	/// <summary>
	/// Fills the rectangle at its mapped position; the width and height are passed on unchanged.
	/// </summary>
	internal void ShowBalloon(DockBar UserFlags, DockBar OrderbyToken, TUIBrush MapBsonArrayTo, TUIRectangle TextProvider)
	{
		DarkColor.ReadFromFile(MapBsonArrayTo, CoreCharList1(UserFlags, OrderbyToken, TextProvider.Left, TextProvider.Width), RenderLink(UserFlags, OrderbyToken, TextProvider.Top, TextProvider.Height),
			TextProvider.Width, TextProvider.Height);
	}

	internal void OnInlineSingle(DockBar HttpContext, DockBar ServiceType, TUIBrush IsPrimitive, double UrlCategory, double CaseToken, double ActiveDocument, double Iterators)
	{
		DarkColor.ReadFromFile(IsPrimitive, CoreCharList1(HttpContext, ServiceType, UrlCategory, ActiveDocument), RenderLink(HttpContext, ServiceType, CaseToken, Iterators), ActiveDocument, Iterators);
	}

	internal void ArglistCall(DockBar Invoker, DockBar BaseText, TUIPen NavPage3, TUIBrush ImageLoader, double PrivateWrite, double CanSeek, double ExtentWidth, double FlushTimeout)
	{
		DarkColor.Repeat1(NavPage3, ImageLoader, CoreCharList1(Invoker, BaseText, PrivateWrite, ExtentWidth), RenderLink(Invoker, BaseText, CanSeek, FlushTimeout), ExtentWidth, FlushTimeout);
	}

	/// <summary>
	/// A null image draws nothing; otherwise the whole image is the source, and the destination is
	/// the mapped rectangle.
	/// </summary>
	internal void SetServiceName(DockBar HasAwait, DockBar HeadRevision, TUIImage BatchSize, double RenewalDate, double Shutdown, double IsForwarder, double IsNullableType)
	{
		if (BatchSize == null) return;
		DarkColor.LoadLayout(BatchSize, new TUIRectangle(CoreCharList1(HasAwait, HeadRevision, RenewalDate, IsForwarder),
			RenderLink(HasAwait, HeadRevision, Shutdown, IsNullableType), IsForwarder, IsNullableType), new TUIRectangle(0, 0, BatchSize.Width, BatchSize.Height), -1L, 0, 65536, 0, TUIColor.Empty, null);
	}

	internal void CharTest1(DockBar Postcode, DockBar OptionType, TUIPen LastChangeDate, double IsResolved, double FullNameCache, double Hasher, double CanGet)
	{
		// Line endpoints are mapped with a zero extent because a point has no width or height to
		// offset.
		DarkColor.WrapComment(LastChangeDate, CoreCharList1(Postcode, OptionType, IsResolved, 0), RenderLink(Postcode, OptionType, FullNameCache, 0), CoreCharList1(Postcode, OptionType, Hasher, 0), RenderLink(Postcode, OptionType, CanGet, 0));
	}

	internal void UnboxIfNeeded(DockBar PairwiseUnique, DockBar Before, TUIPen MaximumItems, TUIBrush MergeLayerDown, TPointF[] IsDeferred)
	{
		// The points are copied only when one of the descriptors reflects; otherwise the caller's
		// array is passed through without allocating.
		TPointF[] result = IsDeferred;
		if ((PairwiseUnique != null && PairwiseUnique.PropertiesFile) || (Before != null && Before.PropertiesFile))
		{
			result = new TPointF[IsDeferred.Length];
			for (int i = 0; i < IsDeferred.Length; i++)
				result[i] = new TPointF(CoreCharList1(PairwiseUnique, Before, IsDeferred[i].X, 0), RenderLink(PairwiseUnique, Before, IsDeferred[i].Y, 0));
		}

		DarkColor.CreateBuilder(MaximumItems, MergeLayerDown, result);
	}

	internal void CtorGoodUri(DockBar RotationY, DockBar Summary, TUIPen EncodeMessage, TUIBrush ProcessingLag, TPointF[] DateTimeUtc)
	{
		TPointF[] result = DateTimeUtc;
		if ((RotationY != null && RotationY.PropertiesFile) || (Summary != null && Summary.PropertiesFile))
		{
			result = new TPointF[DateTimeUtc.Length];
			for (int i = 0; i < DateTimeUtc.Length; i++)
			{
				result[i] = new TPointF(CoreCharList1(RotationY, Summary, DateTimeUtc[i].X, 0), RenderLink(RotationY, Summary, DateTimeUtc[i].Y, 0));
			}
		}

		// Each point is mapped with a zero extent, like the line endpoints, before the canvas
		// receives the array.
		DarkColor.TestReset(EncodeMessage, ProcessingLag, result);
	}

	internal void ExecuteSQL(DockBar KeepDragging, DockBar Lifetime, TUIPen NumberToLimit, TPointF[] Country)
	{
		TPointF[] result = Country;
		if ((KeepDragging != null && KeepDragging.PropertiesFile) || (Lifetime != null && Lifetime.PropertiesFile))
		{
			result = new TPointF[Country.Length];
			for (int i = 0; i < Country.Length; i++)
			{
				result[i] = new TPointF(CoreCharList1(KeepDragging, Lifetime, Country[i].X, 0), RenderLink(KeepDragging, Lifetime, Country[i].Y, 0));
			}
		}

		// As with the other point arrays, the canvas gets either the caller's array or the mapped
		// copy.
		DarkColor.IsInMemory(NumberToLimit, result);
	}
	#endregion
}
}
