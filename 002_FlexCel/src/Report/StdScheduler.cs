using FlexCel.Core;
using System;
using System.Drawing.Text;
#if (WPF)
using Float = System.Double;
#else
using Float = System.Single;
#endif
using System.Xml.Serialization;
using System.Data.Common;

namespace FlexCel.Report
{
#pragma warning disable 1591
	internal class StdScheduler : TTagValue
	{
		private readonly TOneCellValue Key;
		[Borrower]
		private readonly TReportDataSet LookupData;
		private readonly TLookupFieldDefinition LookupDefinition;

		private StdScheduler(string name, TOneCellValue rest, string dataSetName, string keyNames, TOneCellValue key, string lookupColumnName, int neededInParent, FlexCelReport source, string expandedDataSetName)
			:base(name, TValueType.Lookup, neededInParent)
		{
			Key = key;
			LookupData = source.SetReplayData(dataSetName);
			if (LookupData == null)
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, dataSetName, expandedDataSetName);

			int lookupCol = LookupData.Table.GetColumn(lookupColumnName);
			if (lookupCol < 0)
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, lookupColumnName, dataSetName);
			LookupDefinition = new TLookupFieldDefinition(GetKeyColumns(LookupData.Table, keyNames, dataSetName), lookupCol, keyNames);
		}

		private int[] GetKeyColumns(VirtualDataTable table, string keyNames, string expandedDataSetName)
		{
			if (keyNames == null)
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames, Array.Empty<object>());

			string[] keys = keyNames.Split(',');
			if (keys.Length < 1)
				FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames, Array.Empty<object>());

			int[] ret = new int[keys.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				string keyName = keys[i].Trim();
				int col = table.GetColumn(keyName);
				if (col < 0)
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, keyName, expandedDataSetName);

				ret[i] = col;
			}
			return ret;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && Key != null)
				{
					Key.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal static StdScheduler MapFrom(ExcelFile xls, TLevelExpressions list, TBand parent, FlexCelReport source, TOneCellValue rest, TRichString data, TRichString dependsOn)
		{

			TRichString[] Paramtable = new TRichString[4];
			int oldAssignment = -1;
			TTagParser.ThenIdIs(data, dependsOn, Paramtable);
			int dataAlign = -1;
			if (data.RTFRunCount > 0 && data.RTFRun(0).FirstChar == 0)
				dataAlign = data.RTFRun(0).FontIndex;
			return new StdScheduler(data.ToString(), rest, Paramtable[0].ToString(), Paramtable[1].ToString(), TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, Paramtable[2].Trim(), ref oldAssignment), xls, list, oldAssignment, parent, source), Paramtable[3].ToString(), dataAlign, source, data.ToString());
		}

		protected override void DoEvaluate(int lock1, int lockCalc1, int doEvents1, int doEvents2, TReportValue lock2)
		{
			lock2.ValueType = ValueType;
			TReportValue ex = new(lock2.FormulaContext);
			Key.Evaluate(lock1, lockCalc1, doEvents1, doEvents2, ex);
			object result = null;
			if (ex.Value is object[] keyValues)
			{
				result = LookupData.Table.Lookup(LookupDefinition, keyValues, LookupData.TablePath);
			}
			else
			{
				result = LookupData.Table.Lookup(LookupDefinition, new object[] { ex.Value }, LookupData.TablePath);
			}
			if (result == null)
			{
				lock2.Value = null;
				return;
			}
			object o = result;
			if (o is string s && s.IndexOf('\r') >= 0)
				o = s.Replace('\r', ' ');

			lock2.Value = o;
		}
	}
}
