/*
 * Supplies the buffer and column reading for the ResolveFlags base. PutBuffer makes a single row.
 * GetRouteData returns one source column as an n-by-1 array. ToSingleLine stores a value at a
 * column of row 0.
 */
namespace FlexCel.Core
{
	sealed class NoOpJob : ResolveFlags
	{
		#region Constructor
		internal NoOpJob(int Megaphone, TParsedTokenKind RequestOptions, TFunctionAndCache TotalBytes) :
			base(Megaphone, RequestOptions, TotalBytes) {}	
		#endregion

		protected override object[,] PutBuffer(int NewStartTime, int BrushWidth)
		{
			// The first argument is unused; the row has BrushWidth slots.
			return new object[1, BrushWidth];
		}

		protected override object GetRouteData(TFormulaCellContext DownloadPath, TEvalState DateType, TEvaluationId InStandbyMode, TCellRef ExpiredMessage, TCellRef IsReadyForSend, object[,] NextActionTime, int Verify)
		{
			// An array source is read directly at column Verify.
			if (NextActionTime != null)
			{
				object[,] Desynchronised = new object[NextActionTime.GetLength(0), 1];
				for (int Witnesses = 0; Witnesses < NextActionTime.GetLength(0); Witnesses = checked(Witnesses + 1))
				{
					Desynchronised[Witnesses, 0] = NextActionTime[Witnesses, Verify];
				}
				return Desynchronised;
			}
			else
			{
				// For a range, the column is read at Scrollable + Verify through Defaulto.Adjust,
				// one row per GetterRole step. Rows 4 to 6 give a 3 by 1 result.
				object[,] Compensation = new object[checked(IsReadyForSend.GetterRole - ExpiredMessage.GetterRole + 1), 1];

				for (int Visibility = 0; Visibility < Compensation.GetLength(0); Visibility = checked(Visibility + 1))
				{
					object CustomArguments = checked(ExpiredMessage.Defaulto.Adjust(ExpiredMessage.FireMethod,
						checked(ExpiredMessage.GetterRole + Visibility),
						checked(ExpiredMessage.Scrollable + Verify), -1, DateType, InStandbyMode));
					Compensation[Visibility, 0] = CustomArguments;
				}

				return Compensation;
			}
		}

		protected override void ToSingleLine(object[,] LockType, int CacheKey, object GlobalId)
		{
			// Each call overwrites slot CacheKey of the single row.
			LockType[0, CacheKey] = GlobalId;
		}
	}
}
