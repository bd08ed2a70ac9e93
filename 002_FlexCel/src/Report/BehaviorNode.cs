/*
 * Builds and evaluates a tag that joins values from a dataset into one string. The factory splits
 * the tag into four parameters: the dataset and column, an optional separator, an optional value
 * expression stored as ClaimedId, and an optional filter stored as CustomList. Evaluation walks
 * the AccessToken's records until WrapAccessor is true. It skips records the filter rejects and
 * values that are null or matched by FindEventNode, and appends the rest with the separator
 * between them.
 */
using FlexCel.Core;
using System;


using FlexCel.Report;
using FlexCel.Render;

using System.Text;

namespace FlexCel.Report
{
	internal class BehaviorNode: LabelStatement
	{
		private readonly string Chunk2;
        private BehaviorNode(string YadisLocation, TOneCellValue NestedStruct, PowerSetting BodyEnd, int TabStrip, UrlStatus INCREASING, UrlStatus NewStartDate, string DeltaSinceLast, string ReturnToUrl, TValueType ListName): base(YadisLocation, NestedStruct, BodyEnd, TabStrip, INCREASING, NewStartDate, DeltaSinceLast, ListName)
		{
			Chunk2 = ReturnToUrl;
		}

		internal static SkipException BeforeRollback(ExcelFile DateTimeValue, FuncUtil CommitStampEnd, int MoreOptions, TOneCellValue ToolLayer, TRichString Checkout, TRichString EndKey, PowerSetting Bodies, FlexCelReport RichStatus)
		{
			TRichString[] Parameters = new TRichString[4];
			
			MockBuilder.ClickAndWait(Checkout, EndKey, Parameters, true);			

			string SensorType;
			string c;
			TRichString col;
			// The last argument lets the column be missing only when a value expression
			// (Parameters[2]) is present.
			SpecialsBag.TestEndOfFile(Parameters[0], out SensorType, out c, out col, Parameters[2] != null);

			// Without a second parameter the separator is a single space; otherwise CreateIndex's
			// result is converted with the invariant culture, so a numeric separator does not
			// change with locale.
			string after = Parameters[1] == null ? " " : Convert.ToString(MockBuilder.CreateIndex(Parameters[1]), System.Globalization.CultureInfo.InvariantCulture);

            PowerSetting t = RichStatus.TagSelector(Bodies, SensorType, Checkout);
            UrlStatus cfContd = null;
			if (Parameters[2] != null)
				if (Parameters[2].ToString().Trim().Length > 0)
					cfContd = new UrlStatus(Parameters[2].ToString(), DateTimeValue, t, RichStatus, CommitStampEnd);

			UrlStatus startDate = null;
			if (Parameters[3] != null)
				if (Parameters[3].ToString().Trim().Length > 0)
					startDate = new UrlStatus(Parameters[3].ToString(), DateTimeValue, t, RichStatus, CommitStampEnd);

			int level = -1;
			// The column index is looked up only when there is no value expression; when there is
			// one, level stays -1.
			if (cfContd == null) level = t.Int32N.TestUsername(c);

			return new BehaviorNode(Convert.ToString(Checkout, System.Globalization.CultureInfo.CurrentCulture), ToolLayer, t, level, cfContd, startDate, LogWriter.RemoveHandlers(Parameters[2]), after, TValueType.Aggregate);
		}

		protected override void ExecuteResult(int IsOneInteger, int WriterSettings, int ReadLocalTime, int Overrides, TimerMessage InitCount)
		{
			InitCount.ConvertVisitor = AdtTokenHeader;

			AccessToken vt = ExeFileName.Int32N;
			vt.ThrowFormat();
			vt.IsOverridden();
			var sb = new StringBuilder();

			bool first = true;
			while (!vt.WrapAccessor())
            {
            	// CreateTeam is in the finally block so it runs on every pass of the loop,
            	// including the ones that end with continue.
            	try
                {
	                if (DependsOnMsSql(vt, IsOneInteger, WriterSettings, ReadLocalTime, Overrides, InitCount)) continue;
	                object val = CachePassword(vt, IsOneInteger, WriterSettings, ReadLocalTime, Overrides, InitCount);
	                if (FlexCel.Core.KVPair.FindEventNode(val) || val == null) continue;

	                // The separator goes between values and never before the first; first flips
	                // only after an append, so skipped records add no separator.
	                if (!first && Chunk2 != null) sb.Append(Chunk2);
	                sb.Append(val.ToString());
	                first = false;
                }
                finally
					{vt.CreateTeam();}
            }

			InitCount.Committed2 = sb.ToString();
		}
	}
}
