/*
 * Groups up to three optional record objects, a flag and a FakeView, and copies, writes and sizes
 * them as one unit. TryCombine and SkipFormatter must stay in step: each skips a null member, and
 * each includes the CustomMod part only when LPStruct is set and its bool argument is false.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BigInteger
	{
		internal TXlsxChartRefFormula ContainsKey;
		internal CommitsSample Offset;
		internal bool LPStruct;
		internal TSeriesFormatRecord DELETE;
        internal FakeView Timers;

		public BigInteger()
		{
			Timers = new FakeView();
		}

		internal BigInteger PopComments(TConditionalFormatList CurrentSchemas)
		{
			// MemberwiseClone carries over LPStruct and the references; each object field is then
			// reassigned through WithDefault or CreateResult with the same CurrentSchemas, so it
			// no longer points at this instance's objects.
			BigInteger Copy = (BigInteger)MemberwiseClone();
			Copy.ContainsKey = (TXlsxChartRefFormula)(OrderDtoString.WithDefault(this.ContainsKey, CurrentSchemas));
			Copy.Offset = (CommitsSample)(OrderDtoString.WithDefault(this.Offset, CurrentSchemas));
			Copy.DELETE = (TSeriesFormatRecord)(OrderDtoString.WithDefault(this.DELETE, CurrentSchemas));
            Copy.Timers = Timers.CreateResult(CurrentSchemas);
			return Copy;
		}

        internal void TryCombine(OemSymbol Workspaces, LogEnabler SpaPackage2, bool BodyEnd)
		{
			if (ContainsKey != null) ContainsKey.AddRange(Workspaces, SpaPackage2, 0);
			if (Offset != null) Offset.AddRange(Workspaces, SpaPackage2, 0);
			if (LPStruct && !BodyEnd) CustomMod.GetOffset(Workspaces);
			if (DELETE != null) DELETE.AddRange(Workspaces, SpaPackage2, 0);

            Timers.AsHandled(Workspaces, SpaPackage2);
		}
        
        internal int SkipFormatter(bool LabeledLatLngs)
		{
			return (ContainsKey == null? 0:ContainsKey.OnToolAdded()) +
				(Offset == null? 0:Offset.OnToolAdded()) +
				((LPStruct && !LabeledLatLngs)? CustomMod.TestUtf8():0) +
				(DELETE == null? 0:DELETE.OnToolAdded()) +
				Timers.FakeUsers();
		}

		internal void ToHtmlString()
		{
		}
	}
}
