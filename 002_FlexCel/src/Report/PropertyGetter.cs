/*
 * Implements a lookup: a search expression is evaluated, its value or values are matched against
 * key columns of a named dataset, and a result column from the matching record is returned.
 * SetAlias splits four arguments: dataset name, key field list, search expression and result
 * column. The constructor resolves the dataset and all column indexes once, throwing if any is
 * missing, so evaluation only runs the search expression and calls Lookup.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class PropertyGetter: ThemeManager
	{
		#region Variables
		private FooBase RdfName;

        private TOneCellValue Time;
		private TLookupFieldDefinition mLooker;
		#endregion

		#region Private
        private PropertyGetter(string ConstructorMap, TOneCellValue Toplevels, string TypeMapKey, string CronDayOfMonth, TOneCellValue LinksIn, string ENameMap, int mCellWordWrap, FlexCelReport FlexCelReport, string PerCG) : base(ConstructorMap, TValueType.Lookup, mCellWordWrap)
		{
			Time = LinksIn;

			RdfName = FlexCelReport.TestName(TypeMapKey);
            if (RdfName == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, new object[]{TypeMapKey, PerCG});


			int cField = RdfName.DocumentLength.GetColumn(ENameMap);
			if (cField < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[]{ENameMap, TypeMapKey});

			mLooker = new TLookupFieldDefinition(GetKey(RdfName.DocumentLength, CronDayOfMonth, TypeMapKey), cField, CronDayOfMonth);
		}

		private int[] GetKey(VirtualDataTable dBase, string stKeyFields, string DataSetName)
		{
			if (stKeyFields == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			// Key names are comma separated and trimmed, so "Id, Year" yields the column indexes
			// of Id and Year in that order; a null list throws.
			string[] KeyFields = stKeyFields.Split(new char[]{','});
			if (KeyFields.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
				
			int[] Keys = new int[KeyFields.Length];
			for (int i = 0; i < Keys.Length; i++)
			{
				string key = KeyFields[i].Trim();
				int col = dBase.GetColumn(key);
				if (col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, new object[]{key, DataSetName});
				Keys[i] = col;
			}
			return Keys;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && Time != null) Time.Dispose();
			}
			finally
			{
				base.Dispose (disposing);
			}
		}

        internal static PropertyGetter SetAlias(ExcelFile xls, MisfireHandler functions, MsfDirectory namesCache, FlexCelReport flexCelReport, TOneCellValue mCellWordWrap, TRichString mName, TRichString assemClass)
		{
			TRichString[] parms = new TRichString[4];
			int iParm = -1;

			ErrorDialog.AddRules(mName, assemClass, parms);
			int iKeyField = -1;
			// When the tag's text begins with a formatted run, that run's font index becomes the
			// base's position argument; otherwise it stays -1.
			if (mName.RTFRunCount > 0 && mName.RTFRun(0).FirstChar == 0) iKeyField = mName.RTFRun(0).FontIndex;

			return new PropertyGetter(mName.ToString(), mCellWordWrap, parms[0].ToString(), parms[1].ToString(), ErrorDialog.FindTypeOrNull(ErrorDialog.LogicalAndTest(xls, parms[2].Trim(), ref iParm), xls, functions, iParm, namesCache, flexCelReport), parms[3].ToString(), iKeyField, flexCelReport, mName.ToString());
		}

		protected override void FindPreferred( int XFProp,  int FdevKey,  int TraceData,  int CellFields, ReaderStrategy CustomersAdapter)
		{
            CustomersAdapter.LeaveImport = ORDERBY;

			ReaderStrategy sms = new ReaderStrategy(CustomersAdapter.Tooltip);
			Time.TestFindModulo(XFProp, FdevKey, TraceData, CellFields, sms);

			object parm = null;
			// An array result supplies one value per key column; any other result is wrapped as a
			// single key value.
			object[] vals = sms.ExternalHttp as object[];
			if (vals != null)
			{
				parm = RdfName.DocumentLength.Lookup(mLooker, vals, RdfName.IncludeFiles);
			}
			else
			{
				parm = RdfName.DocumentLength.Lookup(mLooker, new object[]{sms.ExternalHttp}, RdfName.IncludeFiles);
			}
            if (parm == null)
            {
                // No matching record gives a null result rather than an error.
                CustomersAdapter.ExternalHttp = null;
                return;
            }

			object XcData = parm;
			string str = XcData as string;
            // Carriage returns in text results are replaced by spaces, the same way PropertyChain
            // treats its constant.
            if (str != null && str.IndexOf('\r') >= 0) XcData = str.Replace('\r', ' ');
            CustomersAdapter.ExternalHttp = XcData;
        }
	}
}
