/*
 * Reshapes a one-row or one-column source into lines of a given length and pads the last short
 * line. TryGetType reads an optional pad value first (only with more than two arguments), then the
 * line length, then the source. It counts the values, gets storage from the subclass through
 * JoinKeywordFor, and places each value through GetPrecedence at a line and position pair that
 * TestNow advances. HttpSend lays each line out as a column and CookieInfo as a row. Rotl32 fills
 * the unused tail of the last line with the pad value.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class OcticonButton : CSDemo
	{
		/// <summary>
		/// Creates a <see cref="OcticonButton"/>.
		/// </summary>
		internal OcticonButton(int description, OAuthProvider IN, TrampolineSym udpMsg): base(description, IN, udpMsg)
		{
		}

		/// <summary>
		/// Must return storage for MultiMedia values split into lines of IsAllDay each; TryGetType
		/// also reads GetLength(0) of the result when deciding whether to return the source
		/// unchanged.
		/// </summary>
		protected abstract object[,] JoinKeywordFor(int MultiMedia, int IsAllDay);

		protected abstract void GetPrecedence(object[,] HasNamed, object Configure, int Information, int ImagePath);

		internal override object TryGetType(ChangePassword Duration, DoubleOps CloseInput, MisfireHandler DbType, TEvalState Bookmarks, CodeTimer CommandText)
		{
			object resultOnEmpty = TFlxFormulaErrorValue.ErrNA;
			if (PropertyMapped > 2)
			{
				resultOnEmpty = Duration.Reshow(CloseInput, Bookmarks, CommandText);
			}

			//evaluate rowIndex
			int rowIndex = 0;
			object arrayLookupArg = Duration.Reshow(CloseInput, Bookmarks, CommandText);
			if (arrayLookupArg is TFlxFormulaErrorValue) return arrayLookupArg;
			TFlxFormulaErrorValue err1;
			if (!NotFound.SetChildByRole(arrayLookupArg, out rowIndex, out err1))
			{
				return err1;
			}

			// A zero or negative line length is rejected here, before JoinKeywordFor divides by it
			// and before the % check below.
			if (rowIndex <= 0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			//evaluate range
			object[,] range2;
			TCellRef existingReference;
			TCellRef existingReference2;
			TFlxFormulaErrorValue err = NotFound.RuleTypeFor(Duration, CloseInput, Bookmarks, CommandText, out existingReference, out existingReference2, out range2, TFlxFormulaErrorValue.ErrRef, true, true, false);
			if (err != (TFlxFormulaErrorValue)255) return err;


			int totalValues = -1;
			if (existingReference != null)
			{
				// Both ends must be on the same sheet (Current) and share the same UseProperties,
				// and the source must be a single row or a single column; a block spanning several
				// rows and several columns gives ErrValue.
				if (existingReference.UseProperties != existingReference2.UseProperties || existingReference.Current != existingReference2.Current)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
				else if (existingReference.Connection != existingReference2.Connection && existingReference.Forwarders != existingReference2.Forwarders)
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
				else
				{
					// Rows 2..6 of one column give 5*1 = 5 values.
					totalValues = (Math.Abs(existingReference2.Connection - existingReference.Connection) + 1)*(Math.Abs(existingReference2.Forwarders - existingReference.Forwarders) + 1);
				}
			}
			else if (range2 != null)
			{
				if (range2.GetLength(0) != 1 && range2.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
				totalValues = range2.GetLength(0)*range2.GetLength(1);
			}
			else
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (totalValues == 0)
			{
				return TFlxFormulaErrorValue.ErrCalc;
			}
			if (totalValues < 0)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}


			// When the vector makes exactly one line of its own shape, the source is returned
			// unchanged.
			if (rowIndex == totalValues && JoinKeywordFor(totalValues, rowIndex).GetLength(0) == (range2 != null ? range2.GetLength(0) : Math.Abs(existingReference2.Connection - existingReference.Connection) + 1))
			{
				if (range2 != null)
				{
					return range2;
				}
				return HandleMore(CloseInput, Bookmarks, CommandText, existingReference, existingReference2);
			}

			//this function is normally called once on a single formula, therefore I'm not going to optimize for the case where objs
			//can directly reference the vector
			object[,] lineMatches = JoinKeywordFor(totalValues, rowIndex);

			if (existingReference != null)
			{
				int col = 0;
				int row = 0;
				for (int r = existingReference.Connection; r <= existingReference2.Connection; r++)
				{
					for (int c = existingReference.Forwarders; c <= existingReference2.Forwarders; c++)
					{
						object obj = existingReference.UseProperties.Adjust(existingReference.Current, r, c, -1, Bookmarks, CommandText);
						GetPrecedence(lineMatches, obj, col, row);
						TestNow(rowIndex, ref col, ref row);
					}
				}
				if (totalValues % rowIndex != 0) Rotl32(lineMatches, col, row, rowIndex, resultOnEmpty);
			}
			else
			{
				int col = 0;
				int row = 0;
				// The outer loop runs over the first dimension, so array values are taken row by
				// row.
				for (int c = 0; c < range2.GetLength(0); c++)
				{
					for (int r = 0; r < range2.GetLength(1); r++)
					{
						object obj = range2[c, r];
						GetPrecedence(lineMatches, obj, col, row);
						TestNow(rowIndex, ref col, ref row);
					}
				}
				if (totalValues % rowIndex != 0) Rotl32(lineMatches, col, row, rowIndex, resultOnEmpty);
			}
			return lineMatches;
		}

		private object HandleMore(DoubleOps DefaultLocator, TEvalState SymbolFile, CodeTimer SubNarf, TCellRef LabeledLatLngs, TCellRef FileChunks)
		{
			// Copies the reference into an array offset by its top-left corner; rows 2..4 and
			// columns 5..5 give a 3x1 array.
			object[,] matrix = new object[FileChunks.Connection - LabeledLatLngs.Connection + 1, FileChunks.Forwarders - LabeledLatLngs.Forwarders + 1];

			for (int row = LabeledLatLngs.Connection; row <= FileChunks.Connection; row++)
			{
				for (int column = LabeledLatLngs.Forwarders; column <= FileChunks.Forwarders; column++)
				{
					object val = LabeledLatLngs.UseProperties.Adjust(LabeledLatLngs.Current, row, column, -1, SymbolFile, SubNarf);
					matrix[row - LabeledLatLngs.Connection, column - LabeledLatLngs.Forwarders] = val;
				}
			}
			return matrix;
		}

		private void Rotl32(object[,] Coordinates, int ErrorStream, int IsCharSetAuto, int Iterations, object ChildPopup)
		{
			// A position of zero means the last line was filled exactly, so there is nothing to
			// pad.
			if (IsCharSetAuto == 0) return;

			for (int i = IsCharSetAuto; i < Iterations; i++)
			{
				GetPrecedence(Coordinates, ChildPopup, ErrorStream, i);
			}
		}
		
		private static void TestNow(int DuplicateLayer, ref int DocComment, ref int LoadedAssembly)
		{
			LoadedAssembly++;
			if (LoadedAssembly == DuplicateLayer)
			{
				LoadedAssembly = 0;
				DocComment++;
			}
		}
	}

	internal sealed class HttpSend : OcticonButton
	{
		internal HttpSend(int DBUserName, OAuthProvider DoubleN, TrampolineSym Dispatcher)
			: base(DBUserName, DoubleN, Dispatcher)
		{
		}

		protected override object[,] JoinKeywordFor(int UnsafeToken, int SkipFinally)
		{
			int cols = SkipFinally;
			// The line count is rounded up: 7 values in lines of 2 give 6/2+1 = 4 lines, so the
			// array is 2x4 with each line as a column.
			int rows = (UnsafeToken - 1) / SkipFinally + 1;
			return new object[cols, rows];
		}

		protected override void GetPrecedence(object[,] IsCSSHack, object ParentId, int StateReason, int SymReader)
		{
			// The position indexes the first dimension and the line indexes the second.
			IsCSSHack[SymReader, StateReason] = ParentId;
		}
	}

	internal sealed class CookieInfo : OcticonButton
	{
		internal CookieInfo(int Unloaded, OAuthProvider BodyExpression, TrampolineSym TokenIssuer): base(Unloaded, BodyExpression, TokenIssuer)
		{
		}

		protected override object[,] JoinKeywordFor(int ElementNames, int CopyState)
		{
			int cols = CopyState;
			int rows = (ElementNames - 1) / CopyState + 1;
			// The line count is the same as in HttpSend, but 7 values in lines of 2 give a 4x2
			// array with one line per row.
			return new object[rows, cols];
		}

		protected override void GetPrecedence(object[,] LastTag, object RequestedScope, int Component1, int ProcessId)
		{
			LastTag[Component1, ProcessId] = RequestedScope;
		}
	}
}
