/*
 * Shared evaluation for functions that pick rows or columns of a source by index. Evaluate first
 * collects Location - 1 integer indexes, each from a single value or from a one-row or one-column
 * array. It then reads the source range or array and its sizes, and asks AddPart for the result
 * array. Next it fills the result through RaiseCompleted for a range, or CreateDB for an array,
 * with one call per index. The first error from these calls stops the loop and is returned.
 */
namespace FlexCel.Core
{
	abstract class SomeFormatter : TFunctionToken
	{
		#region Abstract

		/// <summary>
		/// Receives the two source sizes from IsInReplace2 and the number of indexes.
		/// </summary>
		protected abstract object[,] AddPart(int TestMode, int NodeType, int WhenEmpty);

		/// <summary>
		/// Must fill result slot Spaces from source index Subtotal and return 0xFF on success, or
		/// an error otherwise. The two TCellRef values are the range corners.
		/// </summary>
		protected abstract TFlxFormulaErrorValue RaiseCompleted(int Spaces, int Subtotal, object[,] ModulesFolder, TFormulaCellContext ParentProperty, TEvaluationId HasFiles, TEvalState IsArray, TCellRef RotatorParent, TCellRef IndentChars);
		protected abstract TFlxFormulaErrorValue CreateDB(int DatabaseReset, int Failed, object[,] Important, object[,] JsonResponses);
		#endregion

		#region Constructor
		internal SomeFormatter(int ToPath, TParsedTokenKind WebsiteUrl, TFunctionAndCache SomeSource) : base(ToPath, WebsiteUrl, SomeSource)
		{
		}
		#endregion

		internal override object Evaluate(TParsedTokenList LoadedAssembly, TFormulaCellContext TokenStoreData, TRangeAggregator UserErrorIcon, TEvalState ExampleText, TEvaluationId MasterStatus)
		{
			System.Collections.Generic.List<int> SmsCount = new System.Collections.Generic.List<int>(Location);
			for (int VersionId = 0; VersionId < checked(Location - 1); VersionId = checked(VersionId + 1))
			{
				object Lineage = LoadedAssembly.EvaluateNext(TokenStoreData, ExampleText, MasterStatus);
				// An error value from EvaluateNext ends evaluation with that error.
				TFlxFormulaErrorValue? IsDeleted = Lineage as TFlxFormulaErrorValue?;
				if (IsDeleted != null)
				{
					return IsDeleted;
				}

				object[,] Changeset = Lineage as object[,];
				if (Changeset != null)
				{
					// A block with no dimension of 1 is rejected. One-row and one-column arrays
					// are accepted, and their items are added last to first.
					if (Changeset.GetLength(0) != 1 && Changeset.GetLength(1) != 1)
					{
						return TFlxFormulaErrorValue.ErrValue;
					}

					for (int Selected = checked(Changeset.GetLength(0) - 1); Selected >= 0; Selected = checked(Selected - 1))
					{
						for (int CommitSha = checked(Changeset.GetLength(1) - 1); CommitSha >= 0; CommitSha = checked(CommitSha - 1))
						{
							int Position;
							TFlxFormulaErrorValue SortOrder;
							if (!TParsedToken.SpecTestSub(Changeset[Selected, CommitSha], out Position, out SortOrder))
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
					if (!TParsedToken.SpecTestSub(Lineage, out TextBuffer, out Sanitize))
					{
						return Sanitize;
					}

					SmsCount.Add(TextBuffer);
				}
			}			

			TCellRef Gallery;
			TCellRef Supplier;
			object[,] ProductivityScore;

			TFlxFormulaErrorValue BoltAction = TParsedToken.GetStackValue(LoadedAssembly, TokenStoreData, ExampleText, MasterStatus, out Gallery, out Supplier, out ProductivityScore, TFlxFormulaErrorValue.ErrRef, true, true, false);
			
			if (BoltAction != (TFlxFormulaErrorValue)0xFF)
			{
				return BoltAction;
			}

			int TestCase;
			int TestItem;
			object Lab;
			if (!TParsedToken.IsInReplace2(Gallery, Supplier, ProductivityScore, out TestCase, out TestItem, out Lab))
			{
				return Lab;
			}

			// An empty list, such as when Location is 1, gives ErrValue.
			if (SmsCount.Count <= 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			object[,] Vnfs = AddPart(TestCase, TestItem, SmsCount.Count);

			if (Gallery != null)
			{
				// List item i fills output position Count - 1 - i, so with three indexes item 2
				// fills position 0.
				for (int Sprint = checked(SmsCount.Count - 1); Sprint >= 0; Sprint = checked(Sprint - 1))
				{
					TFlxFormulaErrorValue MarkuplineBefore = RaiseCompleted(
						checked(SmsCount.Count - Sprint - 1), SmsCount[Sprint], Vnfs, TokenStoreData, MasterStatus, ExampleText, Gallery, Supplier);
					
					if (MarkuplineBefore != (TFlxFormulaErrorValue)0xFF)
					{
						return MarkuplineBefore;
					}
				}
			}
			else
			{
				// The array path uses the same position mapping as the range path.
				for (int AbsoluteStart = checked(SmsCount.Count - 1); AbsoluteStart >= 0; AbsoluteStart = checked(AbsoluteStart - 1))
				{
					TFlxFormulaErrorValue StatusEffect = CreateDB(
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
