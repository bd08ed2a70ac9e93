/*
 * Finds one text inside another, ignoring case, from a one-based start position, and returns the
 * one-based position of the match. Evaluate reads the optional start (default 1), then the
 * searched text, then the text to find. When any of them is an array, the search runs for each
 * cell of a combined result array. CreateJObject does the search for one set of values.
 */
using System;
using System.ComponentModel;

namespace FlexCel.Core
{
	internal sealed class Mapper: TFunctionToken
	{		
		internal Mapper(int MemberMaps, TParsedTokenKind TextMarkers, TFunctionAndCache RemoveMethod)
			: base(MemberMaps, TextMarkers, RemoveMethod)
		{
		}

		internal override object Evaluate(TParsedTokenList IdProperty, TFormulaCellContext BeginCount, TRangeAggregator SecondsRunning, TEvalState FirstRecord, TEvaluationId IsVirtualCall)
		{
			//To be faster, each argument is evaluated as we read it.
			//We don't need a discrete step to get the parameters, obtain the start point and then do the search formula.
			//if we want better performance, this way is better.

			object[,] ResultArray = null;
			object[,] IteratorNode = null;
			object[,] AllServers = null;

			int StartPos = 0;

			if (FArgCount > 2)
			{
				object SecondSuper = TParsedToken.Commands2(IdProperty, BeginCount, FirstRecord, IsVirtualCall, ref StartPos, out ResultArray);
				if (SecondSuper != null) return SecondSuper;
			}
			else 
				StartPos = 1;

			string InputWindow = string.Empty;
			object IncludeHeaders = TParsedToken.EndClearPages(IdProperty, BeginCount, FirstRecord, IsVirtualCall, ref InputWindow, out IteratorNode);
			if (IncludeHeaders != null) return IncludeHeaders;

			string CheckOut = string.Empty;
			IncludeHeaders = TParsedToken.EndClearPages(IdProperty, BeginCount, FirstRecord, IsVirtualCall, ref CheckOut, out AllServers);
			if (IncludeHeaders != null) return IncludeHeaders;

			if (ResultArray != null || IteratorNode != null || AllServers != null)
			{
				object[,] Result2;

				TParsedToken.Populate(ref ResultArray, ref IteratorNode, ref AllServers, StartPos, InputWindow, CheckOut, out Result2);

				for (int Chips = 0; Chips < Result2.GetLength(0); Chips++)
					for (int EvaluateLess = 0; EvaluateLess < Result2.GetLength(1); EvaluateLess++)
					{
						int PythonUtils7 =StartPos;
						// A cell gets a result only when the start, the searched text and the text
						// to find are all fetched for it.
						if (TParsedToken.RemovePair(ref Result2, ref ResultArray, Chips, EvaluateLess, out PythonUtils7)) 
						{
							string ScrollOffset2 = InputWindow;
							if (TParsedToken.ResolveCref(ref Result2, ref IteratorNode, Chips, EvaluateLess, out ScrollOffset2)) 
							{
								string Release = CheckOut;
								if (TParsedToken.ResolveCref(ref Result2, ref AllServers, Chips, EvaluateLess, out Release)) 
								{
									Result2[Chips, EvaluateLess] = CreateJObject(Release, ScrollOffset2, PythonUtils7);
								}

							}

						}
					}

				return TParsedToken.SetFullName(Result2);
			}
			

			return CreateJObject(CheckOut, InputWindow, StartPos);

		}

		private static object CreateJObject(string DroppedDups, string SpaRoom9, int ItemConverter)
		{
			// The start must be between 1 and one past the length of the searched text; for "abc",
			// start 4 is allowed and 5 gives #VALUE!.
			if (ItemConverter - 1 < 0 || ItemConverter - 1 > SpaRoom9.Length) return TFlxFormulaErrorValue.ErrValue;

			// An empty text to find matches at the start position itself, so start 3 gives 3.
			if (DroppedDups.Length == 0) return (double)ItemConverter;

			int Content98 = HomeEndpoint.NoFocusMessage(DroppedDups, SpaRoom9, ItemConverter - 1, StringComparison.CurrentCultureIgnoreCase);

			// The search begins at zero-based index start-1 and uses case-insensitive
			// current-culture comparison. A found index is turned back to one-based, and a
			// negative result gives #VALUE!.
			if (Content98 >= 0) return (double)(Content98 + 1);
			else return TFlxFormulaErrorValue.ErrValue;

		}
	}
}
