/*
 * Reshapes a single row or column of values into lines of a fixed width and pads the last line.
 * Evaluate reads an optional pad value, the width and the source, then counts the source cells. If
 * the source already has the target shape, it is returned as it is. Otherwise the cells are walked
 * row by row into the buffer from Rebuild. Each cell is placed through AddCandidate at a position
 * advanced by the static RaiseCompleted, and GetPath pads what remains of the last line.
 */
using System;

namespace FlexCel.Core
{
	abstract class SparkleConfig : TFunctionToken
	{
		#region Abstract
		/// <summary>
		/// Rebuild gets the cell count and the width and returns the buffer. AddCandidate stores a
		/// value at a line index and a position within that line.
		/// </summary>
		protected abstract object[,] Rebuild(int SlidingTimeout, int CompensateId);
		protected abstract void AddCandidate(object[,] TheImage, object InsideBehavior, int RootDirectory, int SupportedTypes);
		#endregion

		#region Constructor
		internal SparkleConfig(int ActualSize, TParsedTokenKind NOrbitals, TFunctionAndCache Strict) : base(ActualSize, NOrbitals, Strict)
		{
		}
		#endregion

		internal override object Evaluate(TParsedTokenList Lowercase, TFormulaCellContext Instagram, TRangeAggregator Exponent, TEvalState PersonType, TEvaluationId Unvalidated)
		{
			// ErrNA pads the last line unless a third argument gives another pad value; that
			// argument is read first.
			object DefaultValue = TFlxFormulaErrorValue.ErrNA;
			if (Location > 2)
			{
				DefaultValue = Lowercase.EvaluateNext(Instagram, PersonType, Unvalidated);
			}

			int ToIterate;
			object TryAgain = Lowercase.EvaluateNext(Instagram, PersonType, Unvalidated);
			TFlxFormulaErrorValue? NewMessage = TryAgain as TFlxFormulaErrorValue?;
			if (NewMessage != null)
			{
				return NewMessage;
			}

			TFlxFormulaErrorValue Redist;
			if (!TParsedToken.SpecTestSub(TryAgain, out ToIterate, out Redist))
			{
				return Redist;
			}

			// Widths of zero or less give ErrNum.
			if (ToIterate <= 0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			object[,] Rarity;
			TCellRef Binary;
			TCellRef Cached4;
			TFlxFormulaErrorValue RepeatStep = TParsedToken.GetStackValue(Lowercase, Instagram, PersonType, Unvalidated, out Binary, out Cached4, out Rarity, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (RepeatStep != (TFlxFormulaErrorValue)0xFF)
			{
				return RepeatStep;
			}

			int OperationName = -1;
			// Range corners must share Defaulto, compared by reference, and FireMethod; otherwise
			// the result is ErrRef.
			if (Binary != null)
			{
				// ReSharper disable once PossibleUnintendedReferenceComparison
				if (Binary.Defaulto != Cached4.Defaulto || Binary.FireMethod != Cached4.FireMethod)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				else if (Binary.GetterRole != Cached4.GetterRole && Binary.Scrollable != Cached4.Scrollable)
				{
					// A range spanning more than one row and more than one column stops here.
					return TFlxFormulaErrorValue.ErrValue;
				}
				else
				{
					// The cell count is rows times columns. A row range from Scrollable 2 to 6
					// gives 1 × 5 = 5.
					OperationName = checked((Math.Abs(Cached4.GetterRole - Binary.GetterRole) + 1) * (Math.Abs(Cached4.Scrollable - Binary.Scrollable) + 1));
				}
			}
			else if (Rarity != null)
			{
				// Arrays follow the same single-line rule.
				if (Rarity.GetLength(0) != 1 && Rarity.GetLength(1) != 1)
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
				else
				{
					OperationName = checked(Rarity.GetLength(0) * Rarity.GetLength(1));
				}
			} 
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// An empty source gives ErrCalc.
			if (OperationName == 0)
			{
				return TFlxFormulaErrorValue.ErrCalc;
			}

			if (OperationName < 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			else if (ToIterate == OperationName && Rebuild(OperationName, ToIterate).GetLength(0) == (Rarity != null ? Rarity.GetLength(0) : Math.Abs(Cached4.GetterRole - Binary.GetterRole) + 1))
			{
				// Reached when the width equals the cell count and Rebuild's first length equals
				// the source's row count. A range is then copied out through ReadEntity, and an
				// array is returned as it is.
				if (Rarity != null)
				{
					return Rarity;
				}
				else
				{
					return ReadEntity(Instagram, PersonType, Unvalidated, Binary, Cached4);
				}
			}
			else
			{
				object[,] BigNumber = Rebuild(OperationName, ToIterate);

				if (Binary != null)
				{
					int Track = 0;
					int WorkbookParts = 0;
					for (int LongString = Binary.GetterRole; LongString <= Cached4.GetterRole; LongString = checked(LongString + 1))
					{
						for (int ToString = Binary.Scrollable; ToString <= Cached4.Scrollable; ToString = checked(ToString + 1))
						{
							object Gear = Binary.Defaulto.Adjust(Binary.FireMethod, LongString, ToString, -1, PersonType, Unvalidated);
							AddCandidate(BigNumber, Gear, Track, WorkbookParts);
							// The position moves along the line and wraps. At width 3 the
							// positions run (0,0), (0,1), (0,2), (1,0).
							RaiseCompleted(ToIterate, ref Track, ref WorkbookParts);
						}
					}

					// With 7 cells at width 3, the loop ends with Track 2 and WorkbookParts 1, so
					// GetPath fills (2,1) and (2,2) with the pad value.
					if (OperationName % ToIterate != 0)
					{
						GetPath(BigNumber, Track, WorkbookParts, ToIterate, DefaultValue);
					}
				}
				else
				{
					int MimeBodyPart = 0;
					int Values = 0;
					for (int TransactionTimeout = 0; TransactionTimeout < Rarity.GetLength(0); TransactionTimeout = checked(TransactionTimeout + 1))
					{
						for (int AppearanceData = 0; AppearanceData < Rarity.GetLength(1); AppearanceData = checked(AppearanceData + 1))
						{
							object KeyTokens = Rarity[TransactionTimeout, AppearanceData];
							AddCandidate(BigNumber, KeyTokens, MimeBodyPart, Values);
							RaiseCompleted(ToIterate, ref MimeBodyPart, ref Values);
						}
					}

					if (OperationName % ToIterate != 0)
					{
						GetPath(BigNumber, MimeBodyPart, Values, ToIterate, DefaultValue);
					}
				}

				return BigNumber;
			}
		}

		private object ReadEntity(TFormulaCellContext IsOnce, TEvalState AnyChar, TEvaluationId CacheFilename, TCellRef IsInReplace, TCellRef IsReusable)
		{ 
			// The result size follows the range's spans, and each cell lands at its offset from
			// the first corner.
			object[,] Changed = checked(new object[IsReusable.GetterRole - IsInReplace.GetterRole + 1, IsReusable.Scrollable - IsInReplace.Scrollable + 1]);

			for (int Dictionary = IsInReplace.GetterRole; Dictionary <= IsReusable.GetterRole; Dictionary = checked(Dictionary + 1))
			{
				for (int XmlTransform = IsInReplace.Scrollable; XmlTransform <= IsReusable.Scrollable; XmlTransform = checked(XmlTransform + 1))
				{
					object SmsMessages = IsInReplace.Defaulto.Adjust(IsInReplace.FireMethod, Dictionary, XmlTransform, -1, AnyChar, CacheFilename);
					checked {
						Changed[Dictionary - IsInReplace.GetterRole, XmlTransform - IsInReplace.Scrollable] = SmsMessages;
					}
				}
			}

			return Changed;
		}
		private void GetPath(object[,] NotOrdered, int ADateTime, int LanguageVendor, int MojeIme, object UpdatedTime)
		{
			// A position of 0 means the last line is full, so nothing is padded.
			if (LanguageVendor == 0)
			{
				return;
			}

			for (int TraceId = LanguageVendor; TraceId < MojeIme; TraceId = checked(TraceId + 1))
			{
				AddCandidate(NotOrdered, UpdatedTime, ADateTime, TraceId);
			}
		}

		/// <summary>
		/// Advances a (line, position) pair by one and starts the next line when the position
		/// reaches Thumbsdown.
		/// </summary>
		private static void RaiseCompleted(int Thumbsdown, ref int CharacterSet, ref int GetSnapshot)
		{
			GetSnapshot = checked(GetSnapshot + 1);
			if (GetSnapshot == Thumbsdown)
			{
				GetSnapshot = 0;
				CharacterSet = checked(CharacterSet + 1);
			}
		}

	}
}
