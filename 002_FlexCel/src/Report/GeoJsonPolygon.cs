/*
 * Resolves a lookup tag. At build time it finds the named table, the return column and each key
 * column; at output time it evaluates a key expression and looks the result up in that table.
 * GetDbProvider splits the tag into table, key fields, key expression and return field, compiles
 * the key expression and calls the constructor, which checks every name. DumpOptions evaluates the
 * key into a separate state, shapes it as an array of keys, and writes the found value, or null,
 * into the caller's state.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region Lookup
	internal class GeoJsonPolygon: ResolveOptions 
	{
		#region Private
        private readonly TOneCellValue lookupValue;
        [Borrower]
        private readonly ToUnixTime dataTable;
        private readonly TLookupFieldDefinition returnField;

        private GeoJsonPolygon(string fieldName, TOneCellValue columnExpresion, string tablename, string keyFields, TOneCellValue lookupValue, string returnField, int repeat, FlexCelReport report, string fieldName1)
            : base(fieldName, TValueType.Lookup, repeat)
        {
            this.lookupValue = lookupValue;

            // A missing table is reported through ThrowException with both the table name and the
            // field name.
            dataTable = report.NotACmd(tablename);
			if (dataTable == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, tablename, fieldName1);
			}
            // The return column must exist in the table; a negative index from GetColumn is
            // reported as a missing column.
            int col = dataTable.LockOwners.GetColumn(returnField);
            if (col < 0)
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, returnField, tablename);
            this.returnField = new TLookupFieldDefinition(GetKeyColumns(dataTable.LockOwners, keyFields, tablename), col, keyFields);
        }

        private int[] GetKeyColumns(VirtualDataTable dt, string key, string fieldName)
        {
            if (key == null)
                FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            // Keys are comma separated and each one is trimmed, so "Id, Code" gives two column
            // indexes in that same order.
            string[] sKeys = key.Split(',');
            if (sKeys.Length < 1)
                FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

            int[] ret = new int[sKeys.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                string keyName = sKeys[i].Trim();
                int col = dt.GetColumn(keyName);
                if (col < 0)
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, keyName, fieldName);
                ret[i] = col;
            }
            return ret;
        }

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Only the compiled key expression is disposed here; the data table is not.
				if (disposing && lookupValue != null) lookupValue.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

        internal static GeoJsonPolygon GetDbProvider(ExcelFile xls, CInt32Id sessionId, Sprite bufferName, FlexCelReport report, TOneCellValue columnExpresion, TRichString fieldName, TRichString range)
        {
            TRichString[] args = new TRichString[4];
            int margin = -1;
            // args receives the four tag arguments in the order used below: table, key fields, key
            // expression, return field.
            TextboxHelper.AmIHealthyFork(fieldName, range, args);

            int format = -1;
            // If the first rich-text run starts at character 0, its font index is passed to the
            // base constructor in the repeat position; otherwise -1 is passed.
            if (fieldName.RTFRunCount > 0 && fieldName.RTFRun(0).FirstChar == 0)
                format = fieldName.RTFRun(0).FontIndex;
            
            return new GeoJsonPolygon(fieldName.ToString(), columnExpresion, args[0].ToString(), args[1].ToString(), TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, args[2].Trim(), ref margin), xls, sessionId, margin, bufferName, report), args[3].ToString(), format, report, fieldName.ToString());
        }
	
		#endregion
		
		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			// The type is set before evaluation, so the caller sees a lookup type even when the
			// result turns out null.
			state.ConstantsID = AzureAccess;
			// The key expression is evaluated into its own state so that its result does not
			// overwrite the caller's state before the lookup.
			ExecutionState stateAux = new ExecutionState(state.GraphBaseUrl);
			lookupValue.SaveSettings(x, y, top, right, stateAux);

			object ret = null;
			// A multi-key expression yields an object array that is used as is; a single value is
			// wrapped in a one-element array, so Lookup gets the same shape either way.
			object[] os = stateAux.OnesComplement as object[];
			if (os != null)
				ret = dataTable.LockOwners.Lookup(returnField, os, dataTable.IdHack);
			else
			{
				ret = dataTable.LockOwners.Lookup(returnField, new object[]{stateAux.OnesComplement}, dataTable.IdHack);
			}

			if (ret == null)
			{
				state.OnesComplement = null;
				return;
			}

            // Carriage returns in string results become spaces, so "a\r\nb" is stored as "a \nb".
            object oo = ret;
            string s = oo as string;
            if(s != null && s.IndexOf('\r') >= 0)
                oo = s.Replace('\r', ' ');

            state.OnesComplement = oo;
		}
	}
	#endregion
}
