using FlexCel.Core;
using System;
using System.Drawing.Text;
#if (WPF)
using Float = System.Double;
#else
using Float = System.Single;
#endif

namespace FlexCel.Report
{
#pragma warning disable 1591
    /// <summary>
    /// Returns the captions of a full data set.
    /// </summary>
    internal class ArraySeq_ulong: TTagValue
    {
        private readonly TBandData Captions;
        private readonly int CaptionsIndex;

		internal ArraySeq_ulong(string name, TOneCellValue actionLookup, string dataSetName, int dataSetPeopleNeeded, FlexCelReport source, string columnName)
            : base(name, TValueType.FullDataSetCaptions, dataSetPeopleNeeded)
        {
            var listOfItems = source.SetReplayData(dataSetName);
            if (listOfItems == null)
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, string.Empty);

            var caps = listOfItems.Table;
            if (caps == null)
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, string.Empty);

            Captions = new TBandData(dataSetName, caps, source.Event1, source.Stdout, null, string.Empty, source);
            CaptionsIndex = Captions.GetFullDataSetMapId(columnName);
        }

		protected override void DoEvaluate(int op1, int lock2, int calc3, int doEvents1, TReportValue env2)
        {
            base.DoEvaluate(op1, lock2, calc3, doEvents1, env2);
            env2.ExpandColCount = Captions.FullDataSetColumnCount(CaptionsIndex);
			if (env2.ExpandColCount > 0)
			{
				env2.Value = Captions.GetColumnCaption(Captions.GetFullDataSetColumn(env2.ExpandColOffset, CaptionsIndex));
			}
			else
			{
				env2.Value = null;
			}
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Captions?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
