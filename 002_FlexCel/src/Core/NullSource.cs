/*
 * Looks up a value in a single row or column, using BecomeShutdown's sorted match (mode 1), and
 * returns the item at the same position in a result row or column. With three arguments, the
 * result source is read first, then the lookup source, then the value. With two arguments, one
 * block supplies both: its first row or column is searched and its last row or column gives the
 * result. Either source may be a cell range or an array.
 */
using System;
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region NullSource
	internal class NullSource: CSDemo
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal NullSource(int ownerMask, OAuthProvider optfin, TrampolineSym cei)
			: base(ownerMask, optfin, cei)
		{

		}

		internal override object TryGetType(ChangePassword nativeWindow, DoubleOps decimalLength, MisfireHandler appointmentState2, TEvalState asBsonDateTime, CodeTimer asBsonSymbol)
		{
			TCellRef orMax = null;
			TCellRef orMax2 = null;
			object[,] fillFrom=null;

			if (OldParameter > 2)
			{
				TFlxFormulaErrorValue fillFromErr = NotFound.TrySend(nativeWindow, decimalLength, asBsonDateTime, asBsonSymbol, out orMax, out orMax2, out fillFrom, TFlxFormulaErrorValue.ErrNA, true);
				if (fillFromErr != NoError) return fillFromErr;

				// A result range whose corners differ in UseProperties or Current gives ErrValue.
				if (orMax != null && (orMax.UseProperties != orMax2.UseProperties || orMax.Current != orMax2.Current)) return TFlxFormulaErrorValue.ErrValue;
			}

			TCellRef min;
			TCellRef max;
			object[,] formatOut;
			TFlxFormulaErrorValue col = NotFound.TrySend(nativeWindow, decimalLength, asBsonDateTime, asBsonSymbol, out min, out max, out formatOut, TFlxFormulaErrorValue.ErrNA, true);
			if (col != NoError) return col;

			if (min != null && max != null && (min.UseProperties != max.UseProperties || min.Current != max.Current)) return TFlxFormulaErrorValue.ErrValue;


			if (OldParameter <= 2)
			{
				// In the two-argument form, GatherMethods splits an array and MakePlural splits a
				// range into lookup and result parts.
				GatherMethods(ref formatOut, ref fillFrom);
				MakePlural(ref min, ref max, ref orMax, ref orMax2);
			}

			object valueObj = nativeWindow.Reshow(decimalLength, asBsonDateTime, asBsonSymbol);
			if (valueObj is TFlxFormulaErrorValue) return valueObj;
			object res=null;
			if (formatOut != null)
			{
				// Mode 1 makes the answer the last position not past the value. Ranges are
				// searched with allowExpandOutside true, so a block shape is not rejected there.
				res = BecomeShutdown.TestException(formatOut, valueObj, 1, decimalLength.TableName);
			}
			else
			{
				res = BecomeShutdown.MainTeardown(min.UseProperties, min.Current,min.Connection, min.Forwarders, max.Connection, max.Forwarders, valueObj, 1, asBsonDateTime, asBsonSymbol, true);
			}
			if (res is TFlxFormulaErrorValue) return res;
			if (!(res is int)) return TFlxFormulaErrorValue.ErrValue;
			// dif is the 0-based offset; position 3 gives 2.
			int dif = (int)res - 1;

			if (fillFrom != null)
			{
				bool horizontal = false;
				// An array result must be one row or one column. A single row is indexed across,
				// so a 1×4 array with dif 2 returns element [0,2].
				int length=fillFrom.GetLength(0);
				if (length <= 1)
				{
					length = fillFrom.GetLength(1);
					horizontal = true;
				}
				else if (fillFrom.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA;

				if (dif < 0 || dif >= length) return TFlxFormulaErrorValue.ErrNA;
				if (horizontal) return fillFrom[0, dif];
				return fillFrom[dif, 0];
			}

			int fr = orMax.Connection;
			int fc = orMax.Forwarders;

			// A single-row result range moves across by dif columns and a single-column one moves
			// down by dif rows; a block gives ErrNA.
			if (orMax.Connection == orMax2.Connection) fc += dif;
			else if (orMax.Forwarders == orMax2.Forwarders) fr += dif;
			else return TFlxFormulaErrorValue.ErrNA;

			return orMax.UseProperties.Adjust(orMax.Current, fr, fc, -1, asBsonDateTime, asBsonSymbol);
		}

		private static void GatherMethods(ref object[,] WriteConcern, ref object[,] FormatterType)
		{
			if (WriteConcern == null) return;

			int rc = 1;
			int max = WriteConcern.GetLength(0);
			// Tall or square blocks are split by columns, wide ones by rows. A 3×2 array searches
			// its first column's 3 values and returns from its second column; a 2×4 array searches
			// its first row and returns from its last row.
			if (max >= WriteConcern.GetLength(1))
			{
				rc = 0;
				max = WriteConcern.GetLength(1);
			}

			object[,] NewFrom = new object[1, WriteConcern.GetLength(rc)];
			FormatterType = new object[1, WriteConcern.GetLength(rc)];
			if (rc == 0)
			{
				for (int c = 0; c < WriteConcern.GetLength(rc); c++)
				{
					NewFrom[0, c] = WriteConcern[c, 0];
					FormatterType[0, c] = WriteConcern[c, max - 1];
				}
			}
			else
			{
				for (int r = 0; r < WriteConcern.GetLength(rc); r++)
				{
					NewFrom[0, r] = WriteConcern[0, r];
					FormatterType[0, r] = WriteConcern[max - 1, r];
				}
			}

			WriteConcern = NewFrom;
		}

		private static void MakePlural(ref TCellRef EndpointFilter, ref TCellRef Runtime, ref TCellRef IsMono, ref TCellRef Transient)
		{
			if (EndpointFilter == null) return;
			// Ranges follow the same rule as arrays. When the row span is at least the column
			// span, the result is the last column and Runtime is narrowed so the lookup covers the
			// first column. Otherwise the result is the last row and the lookup is narrowed to the
			// first row.
			if (Math.Abs(Runtime.Connection - EndpointFilter.Connection) >= Math.Abs(Runtime.Forwarders - EndpointFilter.Forwarders))
			{
				IsMono = new TCellRef(EndpointFilter.UseProperties, EndpointFilter.UseGrouping, EndpointFilter.Current, EndpointFilter.Connection, Runtime.Forwarders);
				Transient = new TCellRef(EndpointFilter.UseProperties, EndpointFilter.UseGrouping, EndpointFilter.Current, Runtime.Connection, Runtime.Forwarders);
				Runtime.Forwarders = EndpointFilter.Forwarders;
			}
			else
			{
				IsMono = new TCellRef(EndpointFilter.UseProperties, EndpointFilter.UseGrouping, EndpointFilter.Current, Runtime.Connection, EndpointFilter.Forwarders);
				Transient = new TCellRef(EndpointFilter.UseProperties, EndpointFilter.UseGrouping, EndpointFilter.Current, Runtime.Connection, Runtime.Forwarders);
				Runtime.Connection = EndpointFilter.Connection;
			}
		}
	}
	#endregion
}
