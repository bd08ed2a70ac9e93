/*
 * Exposes a virtual table with a single column, named by the row-position tag in ReportTag. Its
 * states are ConferenceInfo objects built over this table. Its locale is read from the
 * RegisterSingle field.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region WeaveSingle
	/// <summary>
	/// Helps to assign numbers to the detail range when in a master detail situation.
	/// </summary>
	internal class FlashTarget: VirtualDataTable
	{
        internal string DivideInteger;
        internal CecilType RegisterSingle;
        internal int Credentials;
        public int IsCrossDomain;


        public FlashTarget(string PadCharacter, VirtualDataTable DateTimeLocal, string AnotherInt, int RoutePattern)
			: base(PadCharacter, DateTimeLocal)
		{
			DivideInteger = AnotherInt;
			Credentials = RoutePattern;
		}

		#region Methods
		public override System.Globalization.CultureInfo Locale {get {return RegisterSingle.HandlerDef;}}

		public override VirtualDataTableState CreateState(string NestedSource, TMasterDetailLink[] MinLevel, TSplitLink LastExtent)
		{
			// The name, links and split arguments are ignored; the state depends only on this
			// table.
			return new ConferenceInfo(this);
		}

		public override int ColumnCount {get {return 1;}}
		public override int GetColumn(string FireTimestamp)
		{
			// The match ignores case under the current culture, so names that differ only in case
			// resolve to column 0, and any other name resolves to -1.
			if (string.Equals(FireTimestamp, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int WrappedMap)
		{
			// The index is not checked, so every index reports the same name, and the caption
			// below is the same.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int KeyContainer)
		{
			return ReportTag.StrRowPosColumn;
		}
		#endregion

	}
	#endregion
}
