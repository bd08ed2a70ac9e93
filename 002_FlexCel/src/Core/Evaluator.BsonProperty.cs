namespace FlexCel.Core
{
	/// <summary>
	/// Builds a rows-by-columns array by calling the formula with each 1-based row and column.
	/// </summary>
	sealed class BsonProperty : Evaluator
	{
		#region Constructor
		internal BsonProperty(int IsListening, SortHelpers TestContext, ArrayWrapper Transaction) :
			base(IsListening, TestContext, Transaction) {}
		#endregion

		internal override object HashSettings(BaseClass IsWarning, InsertMarker MapPath, CastTask ContentMd5, StopOption Column1, MyEnum2 AddressTaken)
		{
			// The formula argument is popped first because it is the last argument.
			FnExpr Equals = IsWarning.InsertItemAt(MapPath, Column1, AddressTaken) as FnExpr;
			if (Equals == null)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			
			// A missing column count defaults to 1.
			int Assign0 = 1;
			object Command = IsWarning.InsertItemAt(MapPath, Column1, AddressTaken);
			if (Command is TFlxFormulaErrorValue)
			{
				return Command;
			}
			TFlxFormulaErrorValue EventType;
			if (!(Command is ServiceAdded) && !CheckIdWindow.OnDrop(Command, out Assign0, out EventType))
			{
				return EventType;
			}
			if (Assign0 <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// A missing row count defaults to 1.
			int Envelopes = 1;
			object CanMediaPlayer = IsWarning.InsertItemAt(MapPath, Column1, AddressTaken);
			if (CanMediaPlayer is TFlxFormulaErrorValue)
			{
				return CanMediaPlayer;
			}
			if (!(CanMediaPlayer is ServiceAdded) && !CheckIdWindow.OnDrop(CanMediaPlayer, out Envelopes, out EventType))
			{
				return EventType;
			}
			if (Envelopes <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] Connected = new object[Envelopes, Assign0];

			for (int Eraser = 0; Eraser < Envelopes; Eraser = checked(Eraser + 1))
			{
				for (int ListItems = 0; ListItems < Assign0; ListItems = checked(ListItems + 1))
				{
					ToDoStrings[] AssignTo = new ToDoStrings[2];
					AssignTo[0] = new ToDoStrings(null, checked(Eraser + 1));
					AssignTo[1] = new ToDoStrings(null, checked(ListItems + 1));
					
					// Binds the formula's two parameters to row and column for this call; the
					// finally pops them even when the call throws.
					Column1.Layer.AddAssignment(AssignTo);
					try
					{						
						Connected[Eraser, ListItems] = Equals.ContainsPoint(MapPath, ContentMd5, Column1, AddressTaken);
					}
					finally
					{
						Column1.Layer.GetSentences4();
					}
				}
			}

			return Connected;
		}
	}
}
