/*
 * Builds a two-dimensional result by calling a function argument once for each cell. Evaluate
 * reads the function, then a column count and then a row count. Each count defaults to 1 when its
 * argument is a ServiceAdded value. Around each ResolvePrefix call, the 1-based row and column
 * numbers go to Column1.VersionField.NullSafeTrim, and GetSessionID follows.
 */
namespace FlexCel.Core
{
	sealed class BsonProperty : TFunctionToken
	{
		#region Constructor
		internal BsonProperty(int IsListening, TParsedTokenKind TestContext, TFunctionAndCache Transaction) :
			base(IsListening, TestContext, Transaction) {}
		#endregion

		internal override object Evaluate(TParsedTokenList IsWarning, TFormulaCellContext MapPath, TRangeAggregator ContentMd5, TEvalState Column1, TEvaluationId AddressTaken)
		{
			// Anything that is not an FnExpr as the first value, an error value included, ends
			// evaluation with ErrValue.
			FnExpr Equals = IsWarning.EvaluateNext(MapPath, Column1, AddressTaken) as FnExpr;
			if (Equals == null)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			
			int Assign0 = 1;
			object Command = IsWarning.EvaluateNext(MapPath, Column1, AddressTaken);
			if (Command is TFlxFormulaErrorValue)
			{
				return Command;
			}
			TFlxFormulaErrorValue EventType;
			// SpecTestSub is skipped for ServiceAdded, so Assign0 keeps its default of 1.
			if (!(Command is ServiceAdded) && !TParsedToken.SpecTestSub(Command, out Assign0, out EventType))
			{
				return EventType;
			}
			if (Assign0 <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			int Envelopes = 1;
			object CanMediaPlayer = IsWarning.EvaluateNext(MapPath, Column1, AddressTaken);
			if (CanMediaPlayer is TFlxFormulaErrorValue)
			{
				return CanMediaPlayer;
			}
			if (!(CanMediaPlayer is ServiceAdded) && !TParsedToken.SpecTestSub(CanMediaPlayer, out Envelopes, out EventType))
			{
				return EventType;
			}
			if (Envelopes <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// The array is sized [rows, columns]. A first count of 2 and a second of 3 give a 3 by
			// 2 array.
			object[,] Connected = new object[Envelopes, Assign0];

			for (int Eraser = 0; Eraser < Envelopes; Eraser = checked(Eraser + 1))
			{
				for (int ListItems = 0; ListItems < Assign0; ListItems = checked(ListItems + 1))
				{
					GetCommand[] AssignTo = new GetCommand[2];
					AssignTo[0] = new GetCommand(null, checked(Eraser + 1));
					AssignTo[1] = new GetCommand(null, checked(ListItems + 1));
					
					// The finally block pairs each NullSafeTrim with GetSessionID, so the pair
					// stays balanced even if ResolvePrefix throws.
					Column1.VersionField.NullSafeTrim(AssignTo);
					try
					{						
						Connected[Eraser, ListItems] = Equals.ResolvePrefix(MapPath, ContentMd5, Column1, AddressTaken);
					}
					finally
					{
						Column1.VersionField.GetSessionID();
					}
				}
			}

			return Connected;
		}
	}
}
