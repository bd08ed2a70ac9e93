using System;

namespace FlexCel.Core
{
	abstract class DefaultImpl : TFunctionToken
	{
		#region Abstract
		/// <summary>
		/// Allocates the result for the given number of kept items, shaped as one row or one column
		/// by the subclass.
		/// </summary>
		protected abstract object[,] IsInputKey(int InitCount);
		/// <summary>
		/// Stores a kept value at its zero-based position in the result built by IsInputKey.
		/// </summary>
		protected abstract void RouteWhatever(object[,] ArrayItemCount, int GenericList, object StaticProperty);
		#endregion
	
		#region Constructor
		internal DefaultImpl(int DeleteLayer, TParsedTokenKind EndColor, TFunctionAndCache FieldsToSend) :
			base(DeleteLayer, EndColor, FieldsToSend){}
		#endregion

		/// <summary>
		/// Arguments are popped in reverse order, so the optional third argument is read first,
		/// then the optional second, and the source range or array last.
		/// </summary>
		internal override object Evaluate(TParsedTokenList GenderEnum, TFormulaCellContext Updateable, TRangeAggregator PasswordHash, TEvalState OptionType, TEvaluationId NotRequired)
		{
			bool Evening;
			int Law = 0;

			// With fewer than three arguments the scan runs row by row.
			if (Location > 2)
			{
				object IsValid = GenderEnum.EvaluateNext(Updateable, OptionType, NotRequired);
				TFlxFormulaErrorValue? IsSummary = IsValid as TFlxFormulaErrorValue?;
				if (IsSummary != null)
				{
					return IsSummary;
				}

				if (IsValid != null && !(IsValid is ServiceAdded))
				{
					// The third argument must convert to a bool; a missing argument counts as
					// false.
					if (!TParsedToken.UpdateSeats(IsValid, out Evening))
					{
						return TFlxFormulaErrorValue.ErrValue;
					}
				}
				else
				{
					Evening = false;
				}
			}
			else
			{
				Evening = false;
			}

			// The second argument picks what to skip, as a code from 0 to 3 (see AsyncStepInto);
			// it defaults to 0, which skips nothing.
			if (Location > 1)
			{
				object FightItem = GenderEnum.EvaluateNext(Updateable, OptionType, NotRequired);

				TFlxFormulaErrorValue? IsSummary = FightItem as TFlxFormulaErrorValue?;
				if (IsSummary != null)
				{
					return IsSummary;
				}

				TFlxFormulaErrorValue EventType;
				if (!TParsedToken.SpecTestSub(FightItem, out Law, out EventType))
				{
					return EventType;
				}
			}
			else
			{
				Law = 0;
			}

			object[,] Plan;
			TCellRef MapFilePath;
			TCellRef ParallelBackups;
			TFlxFormulaErrorValue TradeOrder = TParsedToken.GetStackValue(GenderEnum, Updateable, OptionType, NotRequired, out MapFilePath, out ParallelBackups, out Plan, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (TradeOrder != (TFlxFormulaErrorValue)0xFF)
			{
				return TradeOrder;
			}

			int Reuse = -1;
			if (MapFilePath != null)
			{
				// ReSharper disable once PossibleUnintendedReferenceComparison
				if (MapFilePath.Defaulto != ParallelBackups.Defaulto)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}

				// First pass only counts the kept items, because a null target makes nothing get
				// stored.
				AnyIsHiddenBy(OptionType, NotRequired, null, MapFilePath, ParallelBackups, Law, Evening, out Reuse);
			}
			else if (Plan != null)
			{
				EnsureState(null, Plan, Law, Evening, out Reuse);
			} 
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Everything was skipped, so the result would be empty.
			if (Reuse == 0)
			{
				return TFlxFormulaErrorValue.ErrCalc;
			}

			// A negative count comes from a lone missing value, which EnsureState reports as -1.
			if (Reuse < 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Second pass repeats the same scan, now filling the array that was sized by the first
			// pass.
			object[,] Change = IsInputKey(Reuse);

			if (MapFilePath != null)
			{
				AnyIsHiddenBy(OptionType, NotRequired, Change, MapFilePath, ParallelBackups, Law, Evening, out Reuse);
			}
			else
			{
				EnsureState(Change, Plan, Law, Evening, out Reuse);
			}

			return Change;
		}

	
		/// <summary>
		/// Counts the array items that are not skipped and, when RParToken is not null, stores each
		/// one in scan order.
		/// </summary>
		private void EnsureState(object[,] RParToken, object[,] IsUsed, int DbMetadata, bool Evening, out int Cancel)
		{
			// A 1x1 array that only holds a missing value gives -1, which the caller turns into
			// #VALUE!.
			if (IsUsed.GetLength(0) == 1 && IsUsed.GetLength(1) == 1 && IsUsed[0, 0] is ServiceAdded)
			{
				Cancel = -1;
				return;
			}

			Cancel = 0;

			int CallbackInfo = 0;
			int Users = checked(IsUsed.GetLength(1) - 1);			
			int Note = 0;
			int CivilizationID = checked(IsUsed.GetLength(0) - 1);

			// True scans column by column, false scans row by row.
			if (Evening)
			{
				for (int XmlNode = CallbackInfo; XmlNode <= Users; XmlNode = checked(XmlNode + 1))
				{
					for (int Entries = Note; Entries <= CivilizationID; Entries = checked(Entries + 1))
					{
						object playGames = IsUsed[Entries, XmlNode];
						if (!AsyncStepInto(playGames, DbMetadata))
						{
							if (RParToken != null)
							{
								RouteWhatever(RParToken, Cancel, playGames);
							}

							Cancel = checked(Cancel + 1);
						}
					}
				}
			} 
			else
			{
				for (int CloseOnFirst = Note; CloseOnFirst <= CivilizationID; CloseOnFirst = checked(CloseOnFirst + 1))
				{
					for (int BlobName = CallbackInfo; BlobName <= Users; BlobName = checked(BlobName + 1))
					{
						object NotNode = IsUsed[CloseOnFirst, BlobName];
						if (!AsyncStepInto(NotNode, DbMetadata))
						{
							if (RParToken != null)
							{
								RouteWhatever(RParToken, Cancel, NotNode);
							}

							Cancel = checked(Cancel + 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same count-then-fill scan as EnsureState, but it reads cells from a reference that may
		/// cover several sheets, one sheet at a time.
		/// </summary>
		private void AnyIsHiddenBy(TEvalState FontWeight, TEvaluationId Committed, object[,] TopLeftPoint, TCellRef Outputs, TCellRef Thumbnail, int Stateless, bool FakeContainer, out int InitialValue)
		{
			InitialValue = 0;
		    // The corners can come in any order, so each range bound is made from the min and max
		    // of the two corners.
		    int Ensure = Math.Max(Outputs.FireMethod, Thumbnail.FireMethod);
			int YouSet = Math.Min(Outputs.FireMethod, Thumbnail.FireMethod);
			int LocaleIDKey = Math.Max(Outputs.Scrollable, Thumbnail.Scrollable);
			int EleWidth = Math.Min(Outputs.Scrollable, Thumbnail.Scrollable);
			int PotionName = Math.Max(Outputs.GetterRole, Thumbnail.GetterRole);
			int LabelFont = Math.Min(Outputs.GetterRole, Thumbnail.GetterRole);

			for (int TempBuffer = YouSet; TempBuffer <= Ensure; TempBuffer = checked(TempBuffer + 1))
			{
				if (!FakeContainer)
				{
					for (int Nothing = LabelFont; Nothing <= PotionName; Nothing = checked(Nothing + 1))
					{
						for (int HotSpot = EleWidth; HotSpot <= LocaleIDKey; HotSpot = checked(HotSpot + 1))
						{
							object TagKey;
							if (!SetRVA(Outputs.Defaulto, FontWeight, Committed, TempBuffer, Nothing, HotSpot, out TagKey, Stateless, TopLeftPoint != null))
							{
								if (TopLeftPoint != null)
								{
									RouteWhatever(TopLeftPoint, InitialValue, TagKey);
								}
								InitialValue = checked(InitialValue + 1);
							}
						}
					}
				}
				else
				{
					for (int Subranges = EleWidth; Subranges <= LocaleIDKey; Subranges = checked(Subranges + 1))
					{
						for (int HelpUrl = LabelFont; HelpUrl <= PotionName; HelpUrl = checked(HelpUrl + 1))
						{
							object Clearables;
							if (!SetRVA(Outputs.Defaulto, FontWeight, Committed, TempBuffer, HelpUrl, Subranges, out Clearables, Stateless, TopLeftPoint != null))
							{
								if (TopLeftPoint != null)
								{
									RouteWhatever(TopLeftPoint, InitialValue, Clearables);
								}
								InitialValue = checked(InitialValue + 1);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Skip codes: 1 skips blanks, 2 skips errors, 3 skips both; any other code keeps
		/// everything.
		/// </summary>
		private bool AsyncStepInto(object CanRedo, int RatingSignals)
		{
			switch (RatingSignals)
			{
				case 1:
					return CanRedo == null;
				case 2:
					return CanRedo is TFlxFormulaErrorValue;
				case 3:
					return CanRedo is TFlxFormulaErrorValue || CanRedo == null;
				default:
					return false;
			}
		}

		private bool SetRVA(ExcelFile OpenWindows, TEvalState Broadcast, TEvaluationId OptionFlags, int HRefType, int EncodedMacKey, int PrefSize, out object Flatten, int ContinueLabel, bool StoreColor)
		{
			// While counting with a code outside 1 to 3 nothing is skipped, so the cell read is
			// not needed and is left out.
			if (StoreColor || (ContinueLabel >= 1 && ContinueLabel <= 3))
			{
				Flatten = OpenWindows.Adjust(HRefType, EncodedMacKey, PrefSize, -1, Broadcast, OptionFlags);
			}
			else
			{
				Flatten = null;
			}

			return AsyncStepInto(Flatten, ContinueLabel);
		}
	}
}
