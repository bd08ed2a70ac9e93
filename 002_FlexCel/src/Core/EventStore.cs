/*
 * Splits a text into a two-dimensional array of pieces using column and row delimiters, with
 * options to skip empty pieces, choose a match mode and pad missing cells. SetPinvokeMap receives
 * the six argument values, with omitted ones taken from the defaults built in Evaluate. It scans
 * the text once and records each piece with its row and column while tracking the widest row. It
 * then allocates the result, fills it with the pad value and copies the pieces in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;



namespace FlexCel.Core
{
	internal sealed class EventStore: TFunctionToken
	{		
		internal EventStore(int IsExpanded, TParsedTokenKind HasContent, TFunctionAndCache EmptySubject)
			: base(IsExpanded, HasContent, EmptySubject)
		{
		}

		internal override object Evaluate(TParsedTokenList CorProcess, TFormulaCellContext LineHeight, TRangeAggregator GetName, TEvalState OutputFiles, TEvaluationId Dialogs)
		{
			//To be faster, each argument is evaluated as we read it.
			//We don't need a discrete step to get the parameters, obtain the start point and then do the search formula.
			//if we want better performance, this way is better.

			object[] XrdsAutoAnswer = new object[]{String.Empty, null, null, false, 0, 0}; //Default values where arguments omitted.

			// The defaults are empty text, no delimiters, keep empty pieces, match mode 0 and pad
			// 0; the pad default is replaced by #N/A later.
			object ClientMock = DeployElevated(CorProcess, LineHeight, 
				 OutputFiles, Dialogs, ArgCount, ref XrdsAutoAnswer, 
				new SymmetricJson[] {SymmetricJson.EmptyTypes, SymmetricJson.HandlerBMock, SymmetricJson.HandlerBMock, SymmetricJson.ManyToOne, SymmetricJson.Button1, SymmetricJson.Ldexception}, false);
			return ClientMock;
		}

		#region Overrides
		protected override object SetPinvokeMap(TFormulaCellContext BuiltinTypes, object[] XrdsAutoAnswer)
		{
			string TextToArray = (string)XrdsAutoAnswer[0];
			if (String.IsNullOrEmpty(TextToArray)) return TFlxFormulaErrorValue.ErrValue;

			string[,] Array1InGeneral = (string[,])XrdsAutoAnswer[1];
			string[,] Array2InGeneral = (string[,])XrdsAutoAnswer[2];
			
			// At least one delimiter array must be present, and no delimiter may be an empty
			// string.
			if (!SkipEOL(Array2InGeneral, Array1InGeneral))
				return TFlxFormulaErrorValue.ErrValue;


			bool RestoreBlockedToEnd = (bool)XrdsAutoAnswer[3];

			int Stacktrace= (int)XrdsAutoAnswer[4];
			// Only match modes 0 and 1 are allowed; mode 0 is passed as true to both delimiter
			// matchers.
			if (Stacktrace < 0 || Stacktrace > 1) return TFlxFormulaErrorValue.ErrValue;

			bool RowsInGeneral = Stacktrace == 0 ? true : false;

			object SkipToNext = XrdsAutoAnswer[5];
			object EmptyResult = ArgCount < 6 ? (object)TFlxFormulaErrorValue.ErrNA : SkipToNext;

			Entity2 SwitchToDateTimeTestToken = new Entity2(Array1InGeneral, RowsInGeneral, false);
			Entity2 PatternTestToken = new Entity2(Array2InGeneral, RowsInGeneral, false);

			int MessagePortCount = 0;
			int RPrimitives = 0;
			int ReplaceSpanish = 0;
			int ParserInterface = 0;
			int WeakDataParser = 0;
			
			ParserInterface = 0;
			
			bool UploadMapConverter = false;

			List<BindableBase> Client = new List<BindableBase>();
			// Column delimiters are checked before row delimiters, so a position matching both is
			// a column break. A row break is not applied at once: it sets UploadMapConverter, and
			// the next GetRanges call moves to a new row.
			while (ParserInterface < TextToArray.Length)
			{
				int SoapInterop = SwitchToDateTimeTestToken.ResetLine(TextToArray, ParserInterface);
				if (SoapInterop > 0)
				{
					GetRanges(ref RPrimitives, ref ReplaceSpanish, ref MessagePortCount, ref UploadMapConverter);

					// Empty pieces are skipped only when ignore_empty is set, and a skipped piece
					// does not advance the column.
					if (ParserInterface > WeakDataParser || !RestoreBlockedToEnd) 
					{
						Client.Add(new BindableBase(WeakDataParser, ParserInterface - WeakDataParser, MessagePortCount, RPrimitives));
						RPrimitives++;
						if (RPrimitives > ReplaceSpanish) ReplaceSpanish = RPrimitives;
					}
					ParserInterface += SoapInterop;
					WeakDataParser = ParserInterface;
					UploadMapConverter = false;
				}
				else
				{
					int HttpConflict = PatternTestToken.ResetLine(TextToArray, ParserInterface);
					if (HttpConflict > 0)
					{
						// The piece before a row delimiter goes in the current column; the column
						// resets to 0 when the pending row break is applied.
						if (ParserInterface > WeakDataParser || !RestoreBlockedToEnd) 
						{
							GetRanges(ref RPrimitives, ref ReplaceSpanish, ref MessagePortCount, ref UploadMapConverter);
							Client.Add(new BindableBase(WeakDataParser, ParserInterface - WeakDataParser, MessagePortCount, RPrimitives));
						}
						
						UploadMapConverter = true;
						ParserInterface += HttpConflict;
						WeakDataParser = ParserInterface;
					}
					else ParserInterface++;
				}
				
			}
		
			// The text after the last delimiter becomes the final piece; at the very end it is
			// added as an empty piece unless empty pieces are ignored. Example: "a,b;c" with ','
			// and ';' gives a and b on row 0 and c on row 1, a 2x2 result whose last cell holds
			// the pad value.
			if (WeakDataParser < TextToArray.Length || WeakDataParser == TextToArray.Length && !RestoreBlockedToEnd)
			{
				GetRanges(ref RPrimitives, ref ReplaceSpanish, ref MessagePortCount, ref UploadMapConverter);
				Client.Add(new BindableBase(WeakDataParser, TextToArray.Length - WeakDataParser, MessagePortCount, RPrimitives));
				RPrimitives++;
				if (RPrimitives > ReplaceSpanish) ReplaceSpanish = RPrimitives;
			}


			// Nothing was kept, for example ",," with ignore_empty set, so there is no piece to
			// return.
			if (ReplaceSpanish == 0) return TFlxFormulaErrorValue.ErrCalc;

			object[,] Result2 = new object[MessagePortCount + 1, ReplaceSpanish];
			EndOfWord6(Result2, EmptyResult);

			foreach (BindableBase M in Client)
			{
				Result2[M.BaseDtos, M.InputStream] = TextToArray.Substring(M.TestSender, M.Failed);
			}

			return Result2;

		}
		#endregion

		#region Utils
		/// <summary>
		/// Prefills every cell so that rows shorter than the widest one show the pad value.
		/// </summary>
		private void EndOfWord6(object[,] OpenCount, object IsGenericTask)
		{
			if (OpenCount != null)
				for (int Chips = 0; Chips < OpenCount.GetLength(0); Chips++)
					for (int EvaluateLess = 0; EvaluateLess < OpenCount.GetLength(1); EvaluateLess++)
						OpenCount[Chips, EvaluateLess] = IsGenericTask;

		}

		/// <summary>
		/// Widens the column count to cover the current column, then applies a pending row break:
		/// next row, column 0, flag cleared.
		/// </summary>
		private static void GetRanges(ref int NoMatch, ref int IsDirty, ref int AddressFamily, ref bool Renderers)
		{
			if (NoMatch + 1 > IsDirty) IsDirty = NoMatch + 1;
			if (Renderers)
			{
				AddressFamily = AddressFamily + 1;
				NoMatch = 0;
				Renderers = false;
			}
		}

		private bool SkipEOL(string[,] BigNumber, string[,] Caching)
		{
			if(CountRead(BigNumber)&& CountRead(Caching)) return false;

			if(SyncUpBase(BigNumber)||SyncUpBase(Caching)) return false;

			return true;
		}

		private bool SyncUpBase(string[,] FoldingManager)
		{

			if (FoldingManager != null) 
			{
				for (int Chips = 0; Chips < FoldingManager.GetLength(0); Chips++)
				for (int EvaluateLess = 0; EvaluateLess < FoldingManager.GetLength(1); EvaluateLess++)
					if (FoldingManager[Chips, EvaluateLess] == "") return true;
			}
			return false;
		}

		/// <summary>
		/// Treats a delimiter array as missing when it is null, has a zero dimension, or is a
		/// single null cell.
		/// </summary>
		private bool CountRead(string[,] OverflowAction)
		{
			return OverflowAction == null || OverflowAction.GetLength(0) == 0 || OverflowAction.GetLength(1) == 0 ||
				(OverflowAction.GetLength(0) == 1 && OverflowAction.GetLength(1) == 1 && OverflowAction[0,0] == null);

		}
		#endregion
	}
}
