/*
 * Matcher built from four stored values, each paired with a flag, that converts those values
 * through TimeZoneUtil when it is built and when it is shifted. FiltersTest moves every value
 * whose flag is false by a given amount and converts it again. ValidateBytes builds a copy from
 * the current fields.
 */
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;


namespace FlexCel.Core
{
	internal sealed class HexFunction: GuidList
	{	
		internal HexFunction(OperationType Positions, int NewScreenshot, int LoadedScripts, int Libexec, bool Products, bool SourceValue, int Modulo, int IsShadowing, bool CanShutdown, bool DefaultWidth, BsonMinKey TimeType):
			
			base
			(
			Positions, NewScreenshot, TimeZoneUtil.ScrollIntoView(LoadedScripts, Products, TimeType), TimeZoneUtil.Collect(Libexec, SourceValue, TimeType), Products, SourceValue, TimeZoneUtil.ScrollIntoView(Modulo, CanShutdown, TimeType), TimeZoneUtil.Collect(IsShadowing, DefaultWidth, TimeType), CanShutdown, DefaultWidth
			)
		{}


		#region TRuleList Members

		internal override void FiltersTest(int CausedBy, int Criteria, BsonMinKey Virtual)
		{
			// CausedBy shifts HttpOnlyToken and SZARRAY, and Criteria shifts AwaitingEtx and
			// AsyncMethod; a value whose flag is true stays as it is.
			if (!IdName) HttpOnlyToken = TimeZoneUtil.ScrollIntoView(HttpOnlyToken + CausedBy, IdName, Virtual);
			if (!JsClustered) AwaitingEtx = (short)TimeZoneUtil.Collect(AwaitingEtx + Criteria, JsClustered, Virtual);
			if (!ContextMock) SZARRAY = TimeZoneUtil.ScrollIntoView(SZARRAY + CausedBy, ContextMock, Virtual);
			if (!EndTime) AsyncMethod = (short)TimeZoneUtil.Collect(AsyncMethod + Criteria, EndTime, Virtual);
		}

		internal override int IsMissingType(int FaultedMessage, bool RuleType, bool RequestDate, int Warning, int Tagger)
		{
		// When the flag is false, the three numbers are added and converted with VisitOrderBy
		// under HttpPath instead of by the base rule.
		if (RuleType) return base.IsMissingType(FaultedMessage, RuleType, RequestDate, Warning, Tagger);
			else return TimeZoneUtil.VisitOrderBy(FaultedMessage + Warning + Tagger, BsonMinKey.HttpPath);
		}

		internal override int BoxArg(int Upsert, bool Mechanism, bool NextSibling, int Dropped, int TypeKeyword)
		{
		// Follows the same pattern as IsMissingType, but converts with IsFullTrust.
		if (Mechanism) return base.BoxArg(Upsert, Mechanism, NextSibling, Dropped, TypeKeyword);
			else return TimeZoneUtil.IsFullTrust(Upsert + Dropped + TypeKeyword, BsonMinKey.HttpPath);
		}

		internal override bool GetName
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region TMatcher Members


		internal override Matcher ValidateBytes()
		{
			// The copy's constructor runs the stored values through the same conversions again,
			// using HttpPath.
			return new HexFunction(PcPriClassBase,
				Discount,
				HttpOnlyToken,
				AwaitingEtx,
				IdName,
				JsClustered,
				SZARRAY,
				AsyncMethod,
				ContextMock,
				EndTime,
				BsonMinKey.HttpPath
				);
		}

		#endregion
	}
}
