/*
 * Parses the arguments of a global autofit tag. The constructor validates each one and throws a
 * FlexCel error on bad input. SetCreated copies the parsed settings onto the context's PixDock
 * after the base behaviour has run.
 */
using System;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
/// <summary>
/// Use for GlobalAutofit
/// </summary>
internal class Choice : BpRelSym32
{
	GenericReader CaseBlocks;
	bool MultiplyRole;
	double DisplayName;
	int BodyExpression;
	TAutofitMerged DefaultVisible;

    internal Choice(string TableEndpoint, TOneCellValue SearchFor, string WasDisposed, string StepExpression, string DeliveryDate, string HttpWebRequest, string IsOverride)
		: base(TableEndpoint, TValueType.AutofitSettings, -1)
	{
		// Only the "on" keyword sets CaseBlocks; "off" leaves it at its default value, and any
		// other text throws.
		if (string.Equals(WasDisposed, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))CaseBlocks = GenericReader.UsernameLength;
		else if (!string.Equals(WasDisposed, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, WasDisposed, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

		// The keep flag must be one of two keywords; anything else, including null, throws.
		if (string.Equals(StepExpression, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))MultiplyRole = true;
		else if (string.Equals(StepExpression, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))MultiplyRole = false;
		else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAutofit, StepExpression, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

		// The adjustment is written as a percentage and stored as a fraction, so "90" becomes 0.9;
		// an empty value means 1, which is no scaling.
		if (DeliveryDate == null || DeliveryDate.Length == 0)DisplayName = 1;
		else
		{
			double D;
			if (SimpleObject.SetIdMember(DeliveryDate, CultureInfo.InvariantCulture, out D))DisplayName = D / 100.0;
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustment, DeliveryDate);
		}

		if (HttpWebRequest == null || HttpWebRequest.Length == 0)BodyExpression = 0;
		else
		{
			double D;
			// Convert.ToInt32 rounds to the nearest even number, so "2.5" becomes 2 and "3.5"
			// becomes 4; an empty value means 0.
			if (SimpleObject.SetIdMember(HttpWebRequest, CultureInfo.InvariantCulture, out D))BodyExpression = Convert.ToInt32(D);
			else FlxMessages.ThrowException(FlxErr.ErrInvalidGlobalAdjustmentFixed, HttpWebRequest);
		}
		
		// An empty mode defaults to the last cell. Otherwise the keywords none and balanced are
		// tried, then the "first" form with "+", then the "last" form with "-". If none of them
		// matches, the constructor throws.
		if (IsOverride == null || IsOverride.Length == 0)DefaultVisible = TAutofitMerged.OnLastCell;
		else if (string.Equals(IsOverride, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))DefaultVisible = TAutofitMerged.None;
		else if (string.Equals(IsOverride, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))DefaultVisible = TAutofitMerged.Balanced;
		else if (!NotNullSubtype(IsOverride, ReportTag.StrAutofitModeFirst, "+", new TAutofitMerged[] {TAutofitMerged.OnFirstCell, TAutofitMerged.OnSecondCell, TAutofitMerged.OnThirdCell, TAutofitMerged.OnFourthCell, TAutofitMerged.OnFifthCell}))
			if (!NotNullSubtype(IsOverride, ReportTag.StrAutofitModeLast, "-", new TAutofitMerged[] {TAutofitMerged.OnLastCell, TAutofitMerged.OnLastCellMinusOne, TAutofitMerged.OnLastCellMinusTwo, TAutofitMerged.OnLastCellMinusThree, TAutofitMerged.OnLastCellMinusFour}))
				FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, IsOverride, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
	}

	/// <summary>
	/// Returns false when the prefix doesn't match, so the caller can try the next form. If the
	/// prefix matches, the text after it must be empty, which picks entry 0, or a sign followed by
	/// a number that indexes the array. For example, "first+2" leaves "+2", then "2", which selects
	/// OnThirdCell.
	/// </summary>
	private bool NotNullSubtype(string MemberNames, string IsActive, string CurrentObject, params TAutofitMerged[] SomeMethod)
	{
		if (!MemberNames.StartsWith(IsActive, StringComparison.OrdinalIgnoreCase))return false;

		string Action = MemberNames.Substring(IsActive.Length).Trim();
		if (Action.Length == 0)
		{
			DefaultVisible = SomeMethod[0];
			return true;
		}

		if (!Action.StartsWith(CurrentObject, StringComparison.Ordinal))FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MemberNames, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
		Action = Action.Substring(1);
		double D;
		if (SimpleObject.SetIdMember(Action, CultureInfo.InvariantCulture, out D))
		{
			int Rg = Convert.ToInt32(D);
			// Each array has five entries, so only offsets 0 to 4 are accepted.
			if (Rg < 0 || Rg >= SomeMethod.Length) FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MemberNames, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			DefaultVisible = SomeMethod[Rg];
			return true;
		}

		FlxMessages.ThrowException(FlxErr.ErrInvalidAutoFitMerged, MemberNames, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
		return false;
	}

    /// <summary>
    /// The base call runs first, so TimesTriggered is cleared before the settings are copied.
    /// </summary>
    protected override void SetCreated(int Extract, int MinimumItems, int EndTag, int FSyncTrue, ByLengthHasher ProfileName)
	{
		base.SetCreated(Extract, MinimumItems, EndTag, FSyncTrue, ProfileName);
		if (ProfileName.PixDock != null)
		{
			ProfileName.PixDock.Ldsfld = CaseBlocks;
			ProfileName.PixDock.AdditionRole = DisplayName;
			ProfileName.PixDock.NoRepeat = BodyExpression;
			ProfileName.PixDock.LineFeed = MultiplyRole;
			ProfileName.PixDock.HoverLogic = DefaultVisible;
		}
	}
}}
