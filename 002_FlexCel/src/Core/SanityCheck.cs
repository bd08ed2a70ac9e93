/*
 * Flattens a range or array into one line of values and can skip empty cells, errors, or both. The
 * arguments come in order: an optional scan-order flag (with more than two arguments), an optional
 * skip mode (with more than one), then the source. The source is walked twice with the same
 * settings. The first walk uses a null target and only counts the kept values. The second writes
 * them, through GetObject, into storage of that size from ShowMailList; NewFolding builds a row
 * and Model2 a column.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class SanityCheck : CSDemo
	{
		/// <summary>
		/// Creates a <see cref="SanityCheck"/>.
		/// </summary>
		internal SanityCheck(int description, OAuthProvider IN, TrampolineSym udpMsg): base(description, IN, udpMsg)
		{
		}

		/// <summary>
		/// Must return storage for exactly IDontWork values, because the fill pass writes indexes 0
		/// to IDontWork-1.
		/// </summary>
		protected abstract object[,] ShowMailList(int IDontWork);
		protected abstract void GetObject(object[,] PaddingFactor, int ValueAsInt, object SelectedThread);

		internal override object TryGetType(ChangePassword CreateAlternate, DoubleOps SelectFields, MisfireHandler IsSql, TEvalState TotalInMinutes, CodeTimer AddHours)
		{
			bool fty = false;
			int f1;
			if (PropertyMapped > 2)
			{
				object fty1 = CreateAlternate.Reshow(SelectFields, TotalInMinutes, AddHours);
				if (fty1 is TFlxFormulaErrorValue) return fty1;
				// A null or FoodTypeInfo flag keeps row-by-row order; any other value must convert
				// to a bool through TestUpdate, or ErrValue is returned.
				if (fty1 != null && !(fty1 is FoodTypeInfo) && !NotFound.TestUpdate(fty1, out fty))
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
			}

			f1 = 0;
			if (PropertyMapped > 1)
			{
				object arrayLookupArg = CreateAlternate.Reshow(SelectFields, TotalInMinutes, AddHours);
				if (arrayLookupArg is TFlxFormulaErrorValue) return arrayLookupArg;
				TFlxFormulaErrorValue err1;
				if (!NotFound.SetChildByRole(arrayLookupArg, out f1, out err1))
				{
					return err1;
				}
			}

			TCellRef existingReference;
			TCellRef existingReference2;
			object[,] range2;
			TFlxFormulaErrorValue err = NotFound.RuleTypeFor(CreateAlternate, SelectFields, TotalInMinutes, AddHours, out existingReference, out existingReference2, out range2, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (err != (TFlxFormulaErrorValue)255) return err;

			int count = -1;

			if (existingReference != null)
			{
				// Both ends must share UseProperties; several sheets are allowed and are walked in
				// order.
				if (existingReference.UseProperties != existingReference2.UseProperties)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}

				IsIntermediate(TotalInMinutes, AddHours, null, existingReference, existingReference2, f1, fty, out count);
			}
			else if (range2 != null)
			{
				GetMatches(null, range2, f1, fty, out count);
			}
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			// If every value is skipped the count is 0 and ErrCalc is returned; a count of -1
			// comes from a single FoodTypeInfo array.
			if (count == 0) return TFlxFormulaErrorValue.ErrCalc;
			if (count < 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = ShowMailList(count);

			if (existingReference != null)
			{
				IsIntermediate(TotalInMinutes, AddHours, ret, existingReference, existingReference2, f1, fty, out count);
			}
			else
			{
				GetMatches(ret, range2, f1, fty, out count);
			}
			return ret;
		}

		private void GetMatches(object[,] CharacterClass, object[,] Trigger, int DummyDataTable, bool MyName, out int BehaviorTypes)
		{
			// A 1x1 array holding only a FoodTypeInfo is reported as -1 rather than as one value.
			if (Trigger.GetLength(0) == 1 && Trigger.GetLength(1) == 1 && Trigger[0, 0] is FoodTypeInfo)
			{
				BehaviorTypes = -1;
				return;
			}

			BehaviorTypes = 0;

			int startCol = 0;
			int endCol = Trigger.GetLength(1) - 1;
			int startRow = 0;
			int endRow = Trigger.GetLength(0) - 1;

			// Without the flag, values are taken row by row; with it, column by column. For
			// [[1,null],[err,4]] with mode 3 only 1 and 4 are kept, so the count is 2 in either
			// order.
			if (!MyName)
			{
				for (int r = startRow; r <= endRow; r++)
				{
					for (int c = startCol; c <= endCol; c++)
					{
						object val = Trigger[r, c];
						if (!JValueAddition(val, DummyDataTable))
						{
							if (CharacterClass != null) GetObject(CharacterClass, BehaviorTypes, val);
							BehaviorTypes++;
						}
					}
				}
			}
			else
			{
				for (int c = startCol; c <= endCol; c++)
				{
					for (int r = startRow; r <= endRow; r++)
					{
						object val = Trigger[r, c];
						if (!JValueAddition(val, DummyDataTable))
						{
							if (CharacterClass != null) GetObject(CharacterClass, BehaviorTypes, val);
							BehaviorTypes++;
						}
					}
				}
			}
		}

		private void IsIntermediate(TEvalState SizeLimit, CodeTimer CursorID, object[,] UrlCategory, TCellRef Verifier, TCellRef CausesDirty, int InternalHttpIp, bool Shutdown, out int BadExtension)
		{
			BadExtension = 0;

			// Min and Max put the ends in order, so a reversed reference walks the same cells,
			// sheet after sheet.
			int startSheet = Math.Min(Verifier.Current, CausesDirty.Current);
			int endSheet = Math.Max(Verifier.Current, CausesDirty.Current);

			for (int sheet = startSheet; sheet <= endSheet; sheet++)
			{
				int startCol = Math.Min(Verifier.Forwarders, CausesDirty.Forwarders);
				int endCol = Math.Max(Verifier.Forwarders, CausesDirty.Forwarders);
				int startRow = Math.Min(Verifier.Connection, CausesDirty.Connection);
				int endRow = Math.Max(Verifier.Connection, CausesDirty.Connection);

				if (!Shutdown)
				{
					for (int r = startRow; r <= endRow; r++)
					{
						for (int c = startCol; c <= endCol; c++)
						{
							object val;
							// The last argument is true only on the fill pass, which must read
							// every kept cell.
							if (!ReadTimestamp(Verifier.UseProperties, SizeLimit, CursorID, sheet, r, c, out val, InternalHttpIp, UrlCategory != null))
							{
								if (UrlCategory != null) GetObject(UrlCategory, BadExtension, val);
								BadExtension++;
							}
						}
					}
				}
				else
				{//columns first
					for (int c = startCol; c <= endCol; c++)
					{
						for (int r = startRow; r <= endRow; r++)
						{
							object val;
							if (!ReadTimestamp(Verifier.UseProperties, SizeLimit, CursorID, sheet, r, c, out val, InternalHttpIp, UrlCategory != null))
							{
								if (UrlCategory != null) GetObject(UrlCategory, BadExtension, val);
								BadExtension++;
							}
						}
					}
				}
			}
		}

		private bool JValueAddition(object Squirrel, int IsRemoveOn)
		{
			switch(IsRemoveOn)
			{
				case 1: //SkipEmptyCells
					return Squirrel == null;
				case 2: //SkipErrorValues
					return Squirrel is TFlxFormulaErrorValue;
				case 3: //both
					return Squirrel is TFlxFormulaErrorValue || Squirrel == null;
				// Mode 0, or any value outside 1..3, keeps every value.
				default:
					return false;
			}
		}


		private bool ReadTimestamp(ExcelFile DeltaSinceLast, TEvalState ExitKind, CodeTimer IsClosed, int Rulers, int VolumeInfo, int IndexValue, out object TheBool1, int RuleType, bool ByKeyword)
		{
			// A cell is read only when it must be stored or when the skip mode needs its value. On
			// the counting pass with mode 0 no cell is read, and the null placeholder counts as
			// kept because mode 0 skips nothing.
			if (ByKeyword || (RuleType >= 1 && RuleType <= 3))
			{
				TheBool1 = DeltaSinceLast.Adjust(Rulers, VolumeInfo, IndexValue, -1, ExitKind, IsClosed);
			}
			else
			{
				TheBool1 = null;
			}
			return JValueAddition(TheBool1, RuleType);
		}
	}


	#region Functions

	/// <summary>
	/// Returns the values of a range as a single row.
	/// </summary>
	internal sealed class NewFolding : SanityCheck
	{
		internal NewFolding(int Scopes, OAuthProvider Member5, TrampolineSym IsModified): base(Scopes, Member5, IsModified)
		{
		}

		protected override object[,] ShowMailList(int RelatedSymbols)
		{
			// Builds one row of RelatedSymbols values, and GetObject below fills it at index
			// SmtpServer.
			return new object[1, RelatedSymbols];
		}

		protected override void GetObject(object[,] ResourceHash, int SmtpServer, object Octoface)
		{
			ResourceHash[0, SmtpServer] = Octoface;
		}
	}

	/// <summary>
	/// Returns the values of a range as a single column.
	/// </summary>
	internal sealed class Model2 : SanityCheck
	{
		internal Model2(int ControlName, OAuthProvider BaseString, TrampolineSym LOGOUT): base(ControlName, BaseString, LOGOUT)
		{
		}

		protected override object[,] ShowMailList(int IsoDateLocal)
		{
			// Builds one column of IsoDateLocal values, and GetObject below fills it at index
			// IsAmbiguous.
			return new object[IsoDateLocal, 1];
		}

		protected override void GetObject(object[,] DefaultObject, int IsAmbiguous, object CanonicalUrl)
		{
			DefaultObject[IsAmbiguous, 0] = CanonicalUrl;
		}
	}

	#endregion
}
