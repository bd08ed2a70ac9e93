/*
 * Writes column captions for a full dataset. The constructor finds the report's table, wraps it in
 * a HostArg and picks the caption column from the tag name. DumpOptions reads the caption at the
 * state's offset, or writes null when Create2 gives zero or less. Dispose releases the wrapper.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Shapes;
using FlexCel.Pdf;

namespace FlexCel.Report
{
	#region ReportFieldDataSetCaptions
	internal class PersonForJson: ResolveOptions 
	{
		#region Private
		readonly HostArg m_DataSet;
		readonly int colPos;
		internal PersonForJson(string fieldName, TOneCellValue columnExpresion, string dataSetKey, int repeat, FlexCelReport report, string RuleOf)
            : base(fieldName, TValueType.FullDataSetCaptions, repeat)
        {
			ToUnixTime ds = report.NotACmd(dataSetKey);
			if (ds == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetKey, string.Empty);

			VirtualDataTable bs = ds.LockOwners;
			if (bs == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetKey, string.Empty);

			m_DataSet = new HostArg(dataSetKey, bs, report.PoolDisposed, report.ThePackage, null, string.Empty, report);
			colPos = m_DataSet.ReadNextNoSeek(RuleOf);
        }
        #endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			// The base output runs first, so the values set below replace anything it placed in
			// state.
			base.DumpOptions(x, y, top, right, state);

			state.RequestFormKey = m_DataSet.Create2(colPos);
			if (state.RequestFormKey > 0)
			{
				state.OnesComplement = m_DataSet.InvokeMethod(m_DataSet.Close1(state.Ovlops, colPos));
			}
			else
			{
				state.OnesComplement = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && m_DataSet != null) m_DataSet.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
	#endregion
}
