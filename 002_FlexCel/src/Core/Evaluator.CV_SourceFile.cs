namespace FlexCel.Core
{
	/// <summary>
	/// Folds the items of an array into one value with an accumulator formula.
	/// </summary>
	sealed class CV_SourceFile : Evaluator
	{
		#region Constructor
		internal CV_SourceFile(int LengthInMeters, SortHelpers Logging, ArrayWrapper PackageName) : 
			base(LengthInMeters, Logging, PackageName) {}	
		#endregion

		internal override object HashSettings(BaseClass CurrentPath, InsertMarker Virtual, CastTask QuotedName, StopOption ParentSpaceId, MyEnum2 IsCancelled)
		{
			FnExpr Rename = CurrentPath.InsertItemAt(Virtual, ParentSpaceId, IsCancelled) as FnExpr;
			if (Rename == null)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] New;
			EventQuery BasePath;
			EventQuery UncVersionId;
			object Work;
			TFlxFormulaErrorValue CoOtherBranch = CheckIdWindow.ShowInternal(CurrentPath, Virtual, ParentSpaceId, IsCancelled, out BasePath, out UncVersionId, out New, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (CoOtherBranch != (TFlxFormulaErrorValue)0xFF)
			{
				return CoOtherBranch;
			}
			// The initial accumulator value; a missing value means the first item starts the fold
			// instead.
			Work = CurrentPath.InsertItemAt(Virtual, ParentSpaceId, IsCancelled);

			int LocalStatus;
			int LocalCall;
			object Rulers;
			if (!CheckIdWindow.TestAddSet(BasePath, UncVersionId, New, out LocalCall, out LocalStatus, out Rulers))
			{
				return Rulers;
			}

			for (int QueryFile = 0; QueryFile < LocalCall; QueryFile = checked(QueryFile + 1))
			{
				for (int Art = 0; Art < LocalStatus; Art = checked(Art + 1))
				{
					// With no initial value, the first item becomes the accumulator and the
					// formula is not called for it.
					if (Work is ServiceAdded && QueryFile == 0 && Art == 0)
					{
						Work = AddToLog(ParentSpaceId, IsCancelled, New, BasePath, UncVersionId, QueryFile, Art);
						continue;
					}
					ToDoStrings[] RequestedWith = new ToDoStrings[2];
					RequestedWith[0] = new ToDoStrings(null, Work);
					RequestedWith[1] = new ToDoStrings(null, AddToLog(ParentSpaceId, IsCancelled, New, BasePath, UncVersionId, QueryFile, Art));

					// Binds the accumulator and the current item, and pops them in finally even on
					// error.
					ParentSpaceId.Layer.AddAssignment(RequestedWith);
					try
					{
						Work = CheckIdWindow.ReadCallSite(Rename.ContainsPoint(Virtual, QuotedName, ParentSpaceId, IsCancelled));
					}
					finally
					{
						ParentSpaceId.Layer.GetSentences4();
					}
				}
			}

			return Work;
		}
	}
}
