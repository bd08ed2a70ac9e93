namespace FlexCel.Core
{
	/// <summary>
	/// Picks rows or columns by 1-based index, where negative indexes count from the end.
	/// </summary>
	abstract class SomeFormatter : Evaluator
	{
		#region Abstract

		/// <summary>
		/// Allocates the result from the source height and width and the number of picked indexes.
		/// </summary>
		protected abstract object[,] DetectLoops(int TestMode, int NodeType, int WhenEmpty);

		protected abstract TFlxFormulaErrorValue TrickyCast1(int Spaces, int Subtotal, object[,] ModulesFolder, InsertMarker ParentProperty, MyEnum2 HasFiles, StopOption IsArray, EventQuery RotatorParent, EventQuery IndentChars);
		protected abstract TFlxFormulaErrorValue MatchAny(int DatabaseReset, int Failed, object[,] Important, object[,] JsonResponses);
		#endregion

		#region Constructor
		internal SomeFormatter(int ToPath, SortHelpers WebsiteUrl, ArrayWrapper SomeSource) : base(ToPath, WebsiteUrl, SomeSource)
		{
		}
		#endregion

		internal override object HashSettings(BaseClass LoadedAssembly, InsertMarker TokenStoreData, CastTask UserErrorIcon, StopOption ExampleText, MyEnum2 MasterStatus)
		{
			// Indexes are popped last argument first; every argument except the source is an index
			// argument.
			System.Collections.Generic.List<int> SmsCount = new System.Collections.Generic.List<int>(Location);
			for (int VersionId = 0; VersionId < checked(Location - 1); VersionId = checked(VersionId + 1))
			{
				object Lineage = LoadedAssembly.InsertItemAt(TokenStoreData, ExampleText, MasterStatus);
				TFlxFormulaErrorValue? IsDeleted = Lineage as TFlxFormulaErrorValue?;
				if (IsDeleted != null)
				{
					return IsDeleted;
				}

				object[,] Changeset = Lineage as object[,];
				if (Changeset != null)
				{
					// An index argument that is an array must be one row or one column.
					if (Changeset.GetLength(0) != 1 && Changeset.GetLength(1) != 1)
					{
						return TFlxFormulaErrorValue.ErrValue;
					}

					// The array is read backwards, so the whole list stays reversed, the same way
					// as the popped arguments.
					for (int Selected = checked(Changeset.GetLength(0) - 1); Selected >= 0; Selected = checked(Selected - 1))
					{
						for (int CommitSha = checked(Changeset.GetLength(1) - 1); CommitSha >= 0; CommitSha = checked(CommitSha - 1))
						{
							int Position;
							TFlxFormulaErrorValue SortOrder;
							if (!CheckIdWindow.OnDrop(Changeset[Selected, CommitSha], out Position, out SortOrder))
							{
								return SortOrder;
							}

							SmsCount.Add(Position);
						}
					}
				}
				else
				{
					int TextBuffer;
					TFlxFormulaErrorValue Sanitize;
					if (!CheckIdWindow.OnDrop(Lineage, out TextBuffer, out Sanitize))
					{
						return Sanitize;
					}

					SmsCount.Add(TextBuffer);
				}
			}			

			EventQuery Gallery;
			EventQuery Supplier;
			object[,] ProductivityScore;

			TFlxFormulaErrorValue BoltAction = CheckIdWindow.ShowInternal(LoadedAssembly, TokenStoreData, ExampleText, MasterStatus, out Gallery, out Supplier, out ProductivityScore, TFlxFormulaErrorValue.ErrRef, true, true, false);
			
			if (BoltAction != (TFlxFormulaErrorValue)0xFF)
			{
				return BoltAction;
			}

			int TestCase;
			int TestItem;
			object Lab;
			if (!CheckIdWindow.TestAddSet(Gallery, Supplier, ProductivityScore, out TestCase, out TestItem, out Lab))
			{
				return Lab;
			}

			// At least one index is required.
			if (SmsCount.Count <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] Vnfs = DetectLoops(TestCase, TestItem, SmsCount.Count);

			if (Gallery != null)
			{
				// The list is stored reversed, so walking it from the end gives output slot 0 for
				// the first index written.
				for (int Sprint = checked(SmsCount.Count - 1); Sprint >= 0; Sprint = checked(Sprint - 1))
				{
					TFlxFormulaErrorValue MarkuplineBefore = TrickyCast1(
						checked(SmsCount.Count - Sprint - 1), SmsCount[Sprint], Vnfs, TokenStoreData, MasterStatus, ExampleText, Gallery, Supplier);
					
					if (MarkuplineBefore != (TFlxFormulaErrorValue)0xFF)
					{
						return MarkuplineBefore;
					}
				}
			}
			else
			{
				for (int AbsoluteStart = checked(SmsCount.Count - 1); AbsoluteStart >= 0; AbsoluteStart = checked(AbsoluteStart - 1))
				{
					TFlxFormulaErrorValue StatusEffect = MatchAny(
						checked(SmsCount.Count - AbsoluteStart - 1), SmsCount[AbsoluteStart], Vnfs, ProductivityScore);
					
					if (StatusEffect != (TFlxFormulaErrorValue)0xFF)
					{
						return StatusEffect;
					}
				}
			}

			return Vnfs;
		}
	}
}
