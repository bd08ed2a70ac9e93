/*
 * Multiplies two matrices, each given either as a cell range or as an array. For each argument,
 * TryGetType works out its height, width, sheet and top-left corner and checks that the inner
 * sizes match. It then fills every result cell through TestPopFirst, which sums products of
 * elements fetched by CtorNullSigner. The value read second supplies the rows and the value read
 * first supplies the columns.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class IbmQx4 : CSDemo
	{
		internal IbmQx4(OAuthProvider aNewLineType, TrampolineSym aSchedule) : base(2, aNewLineType, aSchedule){}

		#region Events
		internal override object TryGetType(ChangePassword TheGuid1, DoubleOps Extensions, MisfireHandler ADouble, TEvalState InnerBehavior, CodeTimer SubValue)
		{
			TCellRef range1 = null;
			TCellRef range2 = null;

			object[,] a1;

			TFlxFormulaErrorValue err = NotFound.TrySend(TheGuid1, Extensions, InnerBehavior, SubValue, out range1, out range2, out a1, TFlxFormulaErrorValue.ErrValue, true); 
			// Any result other than 255 is returned as the error. Otherwise range1 and range2, or
			// a1, describe the value.
			if (err != (TFlxFormulaErrorValue)255) return err;

			int heightOfA = 0;
			int widthOfA = 0;
			int firstRowA = -1;
			int firstColA = -1;
			int sheetA = -1;
			ExcelFile xlsA = null;


			// The corners may come in any order, so sizes use absolute differences and the corner
			// uses minimums. For example, B3 and A1 give height 3, width 2 and corner A1. Corners
			// on different workbooks or sheets give #REF!.
			if (range1 != null && range2 != null)
			{
				if (range1.UseProperties != range2.UseProperties  || range1.Current != range2.Current) return TFlxFormulaErrorValue.ErrRef;
				heightOfA = System.Math.Abs(range1.Connection - range2.Connection) + 1 ;
				widthOfA = System.Math.Abs(range1.Forwarders - range2.Forwarders) + 1 ;
				firstRowA = System.Math.Min(range1.Connection, range2.Connection);
				firstColA = System.Math.Min(range1.Forwarders, range2.Forwarders);
				sheetA = range1.Current;
				xlsA = range1.UseProperties;
			}

			// An array's own dimensions replace the range sizes. If neither a range nor an array
			// is present, the sizes stay 0 and the later check returns #VALUE!.
			if (a1 != null)
			{
				heightOfA = a1.GetLength(0);
				widthOfA = a1.GetLength(1);
			}

			TCellRef range1B = null;
			TCellRef range2B = null;


			object[,] a2;

			err = NotFound.TrySend(TheGuid1, Extensions, InnerBehavior, SubValue, out range1B, out range2B, out a2, TFlxFormulaErrorValue.ErrValue, true); 
			if (err != (TFlxFormulaErrorValue)255) return err;

			int widthOfB = 0;
			int heightOfB = 0;
			int firstColB = -1;
			int firstRowB = -1;
			int sheetB = -1;
			ExcelFile xlsB = null;

			if (range1B != null && range2B != null)
			{
				if (range1B.UseProperties != range2B.UseProperties || range1B.Current != range2B.Current) return TFlxFormulaErrorValue.ErrRef;
				widthOfB = System.Math.Abs(range1B.Forwarders - range2B.Forwarders) + 1 ;
				heightOfB = System.Math.Abs(range1B.Connection - range2B.Connection) + 1 ;
				firstRowB = System.Math.Min(range1B.Connection, range2B.Connection);
				firstColB = System.Math.Min(range1B.Forwarders, range2B.Forwarders);
				sheetB = range1B.Current;
				xlsB = range1B.UseProperties;
			}

			if (a2 != null)
			{
				heightOfB = a2.GetLength(0);
				widthOfB = a2.GetLength(1);
			}


			// The second value's width must equal the first value's height. A 2×3 second value and
			// a 3×4 first value give a 2×4 result, and each cell sums three products.
			if (widthOfB != heightOfA || heightOfB <= 0 || widthOfA <= 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[heightOfB, widthOfA];

			for (int row = 0; row < heightOfB; row++)
			{
				for (int col = 0; col < widthOfA; col++)
				{
					object arg = TestPopFirst(row, col, widthOfB, xlsB, sheetB, firstRowB, firstColB, a2, xlsA, sheetA, firstRowA, firstColA, a1, InnerBehavior, SubValue);
					// The first error or non-number that is met stops the product and is returned
					// instead of the array.
					if (!(arg is double)) return arg;

					ret[row, col] = (double)arg;
				}
			}
			return NotFound.CreateFolder(ret);
		}

		/// <summary>
		/// Returns the dot product of row IndexBounds of the second value with column DeviceInfo of
		/// the first value. An error element is passed back, and any other non-number gives
		/// #VALUE!.
		/// </summary>
		[return: Alias("TFormulaValue")]
		static object TestPopFirst(int IndexBounds, int DeviceInfo, 
			int IsDynamic, ExcelFile IsInMemory, int ExplicitHeight, int SecretLength, int Subdomain, [Alias("Object", "TSingleFormulaValue")] object[,] StringB, 
			ExcelFile DbBinaryType, int UpVotes, int ShowIcon, int AccessorFirst, [Alias("Object", "TSingleFormulaValue")] object[,] HttpBadRequest, 
			TEvalState IsManaged, CodeTimer MaxEvents)
		{

			double res = 0;
			for (int i = 0; i < IsDynamic; i++)
			{
				object a = CtorNullSigner(IsInMemory, ExplicitHeight, SecretLength, Subdomain, StringB, IndexBounds, i, IsManaged, MaxEvents);
				if (a is TFlxFormulaErrorValue) return a;
				if (!(a is double)) return TFlxFormulaErrorValue.ErrValue;

				object b = CtorNullSigner(DbBinaryType, UpVotes, ShowIcon, AccessorFirst, HttpBadRequest, i, DeviceInfo, IsManaged, MaxEvents);
				if (b is TFlxFormulaErrorValue) return b;
				if (!(b is double)) return TFlxFormulaErrorValue.ErrValue;

				res += (double)a * (double)b;
			}
			return res;
		}

		/// <summary>
		/// Reads element (Base64Encoder, RightMost) from the array when there is one. Otherwise it
		/// fetches that offset from the range's top-left corner through Adjust.
		/// </summary>
		private static object CtorNullSigner(ExcelFile SecondsRunning, int TrackingLink,
			int PropertyKeys, int GenerationId, object[,] RegisterUrl, int Base64Encoder, 
			int RightMost, TEvalState EmailPrompt, CodeTimer KeyRemapMode)
		{
			if (RegisterUrl == null) return SecondsRunning.Adjust(TrackingLink, PropertyKeys + Base64Encoder, GenerationId + RightMost, -1, EmailPrompt, KeyRemapMode);
			return RegisterUrl[Base64Encoder, RightMost];
		}

		#endregion
	}


	#endregion
}
