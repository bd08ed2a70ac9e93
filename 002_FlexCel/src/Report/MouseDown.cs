/*
 * Looks up a value in a named dataset of the report. The key expression is evaluated and matched
 * against one or more key columns, and the value of a result column in the matching row is
 * returned. ToBytes splits the tag into four parts, and the private constructor resolves the
 * dataset and column names once. MyMethod performs the lookup at each evaluation. Dataset or
 * column names that cannot be found are reported when the expression is built, not when it runs.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MouseDown: FuncBuilder
	{
		private TOneCellValue LoginButton;
		private ConstantFold WasDragged;
		private TLookupFieldDefinition NullTask;

		private MouseDown(string AssetLinks, TOneCellValue WriteCount3, string Multiline, 
			string IsSerializable, TOneCellValue UpdatedTime, 
			string Converters, int RawOptions, FlexCelReport Information, string PropertyChain)
            : base(AssetLinks, TValueType.Lookup, RawOptions)
		{
			LoginButton = UpdatedTime;

			// The dataset is found by name through the report; its RelatedSymbols table supplies
			// the column positions and performs the lookup.
			WasDragged = Information.Static(Multiline);
			if (WasDragged == null) FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, Multiline, PropertyChain);

            int ColumnIndex = WasDragged.RelatedSymbols.GetColumn(Converters);
			if (ColumnIndex < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Converters, Multiline);

			// The key columns and the result column are bundled into one TLookupFieldDefinition
			// that every lookup reuses.
			NullTask = new TLookupFieldDefinition(TestEvalNoArgs(WasDragged.RelatedSymbols, IsSerializable, Multiline), ColumnIndex, IsSerializable);
		}

		private int[] TestEvalNoArgs(VirtualDataTable TargetFolder, string OffsetTable, string StatsPeriodSec)
		{
			if (OffsetTable == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			// Key names are comma-separated and trimmed, so "Id, Year" gives two key columns in
			// that order; each name must exist in the dataset.
			string[] Keys = OffsetTable.Split(new char[]{','});

			if (Keys.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] Pk = new int[Keys.Length];
			for (int i = 0; i < Pk.Length; i++)
			{
				string key = Keys[i].Trim();

                int ColumnIndex = TargetFolder.GetColumn(key);
				if (ColumnIndex < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, key, StatsPeriodSec);
				Pk[i] = ColumnIndex;
			}
			return Pk;
		}

		protected override void Dispose(bool CallLocation)
		{
			try
			{
				if (CallLocation && LoginButton != null)
					LoginButton.Dispose();
			}
			finally
			{
				base.Dispose(CallLocation);
			}
		}

		internal static MouseDown ToBytes(
			ExcelFile Boolean1, OracleDelegate IsProbingOnly, UnaryPixelOp NotBetween, FlexCelReport ReadTimeout, TOneCellValue ArrayItemCount, TRichString Processes, TRichString CreatedAt)
		{
			TRichString[] Params = new TRichString[4];
			int ObjectReceiver = -1;
			// The four parts are, in order, the dataset name, the key column names, the key value
			// expression and the result column.
			EventSpec.OnAnyFailure(Processes, CreatedAt, Params);
			// The value passed to the base constructor is the font index of the first rich-text
			// run when that run starts at character 0, and -1 otherwise.
			return new MouseDown(Processes.ToString(), ArrayItemCount, Params[0].ToString(), Params[1].ToString(),
				EventSpec.Polygon(EventSpec.FromRgbColor(Boolean1, Params[2].Trim(), ref ObjectReceiver), Boolean1, IsProbingOnly, ObjectReceiver, NotBetween, ReadTimeout),
				Params[3].ToString(), 
				Processes.RTFRunCount > 0&& Processes.RTFRun(0).FirstChar == 0 ? Processes.RTFRun(0).FontIndex: -1, ReadTimeout, Processes.ToString());
		}

		protected override void MyMethod(int OrderbyToken, int BoolProperty, int AsBsonMaxKey, int DisposeCalled, XmlFoldStart BirthDateRaw)
		{
			BirthDateRaw.GenericMi = Chunk;
            // The key is evaluated in a separate context, so the caller's result is written only
            // after the lookup.
            XmlFoldStart TempParams = new XmlFoldStart(BirthDateRaw.FullVersion);
			LoginButton.ParseBuffer(OrderbyToken, BoolProperty, AsBsonMaxKey, DisposeCalled, TempParams);

			object ReturnResult= null;

			// A key expression that yields an object array supplies one value per key column; any
			// other result is wrapped as a single key.
			object[] Keys = TempParams.AdoAdapter as object[];
			if (Keys != null) ReturnResult = WasDragged.RelatedSymbols.Lookup(NullTask, Keys, WasDragged.Reporting);
			else ReturnResult = WasDragged.RelatedSymbols.Lookup(NullTask, new object[]{TempParams.AdoAdapter}, WasDragged.Reporting);

			// When no row matches, the result is null.
			if (ReturnResult == null) 
			{
				BirthDateRaw.AdoAdapter = null;
				return;
			}
			object OP = ReturnResult;
			string OPS = OP as string;
			// Carriage returns in a string result become spaces, so "a\r\nb" turns into "a \nb".
			if (OPS != null && OPS.IndexOf('\r') >= 0)
				OP = OPS.Replace('\r', ' ');

			BirthDateRaw.AdoAdapter = OP;
		}
	}
}
