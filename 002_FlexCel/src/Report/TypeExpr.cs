/*
 * Evaluates a lookup tag: a key expression is evaluated, and its value or array of values is
 * looked up in another dataset's table. The factory splits four parameters: dataset name,
 * comma-separated key columns, the key expression, and the column whose index goes into the
 * definition. The constructor resolves the dataset and all columns once, raising an error for any
 * that is missing, and builds a TLookupFieldDefinition. ExecuteResult then only evaluates the key
 * and calls Lookup.
 */
using FlexCel.Core;
using System;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class TypeExpr: SkipException
	{
		private readonly TOneCellValue CONCAT;
		[Borrower]
		private readonly ViewController CachedInterest;
		private readonly TLookupFieldDefinition StateData;
		private TypeExpr(string IsOnProvider, TOneCellValue CountyName, string PreField, string DataType, TOneCellValue Poweroutput, string FirstInWins, int HasDynamic, FlexCelReport GotoToken, string StartYear): base(IsOnProvider, TValueType.Lookup, HasDynamic)
        {
            CONCAT = Poweroutput;
            // The dataset is resolved through SaveChunk; the third argument of the error is the
            // whole tag text.
            CachedInterest = GotoToken.SaveChunk(PreField);
            if (CachedInterest == null)
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, PreField, StartYear);
            
            VirtualDataTable e = CachedInterest.Alignment;
			int d = e.GetColumn(FirstInWins);
			if (d < 0)
            	FlxMessages.ThrowException(FlxErr.ErrColumNotFound, FirstInWins, PreField);

			StateData = new TLookupFieldDefinition(PrepareText(e, DataType, PreField), d, DataType);

        }



		private int[] PrepareText(VirtualDataTable ReferenceList, string IsBsonDateTime, string IntValue)
		{
			if (IsBsonDateTime == null) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
			// Key names are split on commas and trimmed, so "Id, Year" gives two column indexes;
			// an unknown name raises ErrColumNotFound with the dataset name.
			string[] keyText = IsBsonDateTime.Split(',');

			if (keyText.Length < 1) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);

			int[] Result = new int[keyText.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				string key = keyText[i].Trim();
				int col = ReferenceList.GetColumn(key);
				if (col < 0)
					FlxMessages.ThrowException(FlxErr.ErrColumNotFound, key, IntValue);

				Result[i] = col;
			}
			return Result;
		}

		protected override void Dispose(bool OutlineWidth)
		{
			try
			{
				if (OutlineWidth)
				{
					// Only the key expression is disposed; CachedInterest is not released here.
					if (CONCAT != null) CONCAT.Dispose();
				}
			}
			finally
			{
				base.Dispose(OutlineWidth);
			}
		}

		internal static TypeExpr VariablesColor(ExcelFile Centimeters, FuncUtil HasBeenFlushed, PowerSetting MenuOrder, FlexCelReport RawOptions, TOneCellValue ThirdOne, TRichString DataTypeValue, TRichString StartDate)
		{
			var Parameters = new TRichString[4];
			int CurrentRow = -1;
			MockBuilder.GetPageDetails(DataTypeValue, StartDate, Parameters);
				
			int SkipCount = -1;
			// SkipCount is the font index of a first rich-text run that starts at character 0,
			// otherwise -1; it becomes the base constructor's third argument.
			if (DataTypeValue.RTFRunCount > 0 && DataTypeValue.RTFRun(0).FirstChar == 0) 
                SkipCount = DataTypeValue.RTFRun(0).FontIndex;

            return new TypeExpr(DataTypeValue.ToString(), ThirdOne, Parameters[0].ToString(), Parameters[1].ToString(), MockBuilder.ReadGuid(MockBuilder.ShowMenu(Centimeters, Parameters[2].Trim(), ref CurrentRow), Centimeters, HasBeenFlushed, CurrentRow, MenuOrder, RawOptions), Parameters[3].ToString(), SkipCount, RawOptions, DataTypeValue.ToString());
		}

		protected override void ExecuteResult(int CurrentContent, int FilterStart, int Coolness, int ShouldReset, TimerMessage JoinIdentifier)
		{
			JoinIdentifier.ConvertVisitor = AdtTokenHeader;

            // The key is evaluated into a fresh TimerMessage that carries only TimesTriggered, so
            // the caller's state is left untouched.
            TimerMessage o = new TimerMessage(JoinIdentifier.TimesTriggered);
            CONCAT.OpenSCManager(CurrentContent, FilterStart, Coolness, ShouldReset, o);

			object Value = null;
            object[] AgainLatestResult = o.Committed2 as object[];
            // An array result is used as a multi-column key; any other value is wrapped in a
            // one-element array.
            if (AgainLatestResult != null)
            {
                Value = CachedInterest.Alignment.Lookup(StateData, AgainLatestResult, CachedInterest.CommandName);
            }
            else
            {
                Value = CachedInterest.Alignment.Lookup(StateData, new object[] { o.Committed2 }, CachedInterest.CommandName);
            }

			// A failed lookup returns null; otherwise carriage returns in a string result become
			// spaces.
			if (Value == null) 
                {JoinIdentifier.Committed2 = null;
				return;}
			object res = Value;
            string c = res as string;
            if (c != null && c.IndexOf('\r') >= 0)
                res = c.Replace('\r', ' ');
            JoinIdentifier.Committed2 = res;
		}
	}
}
