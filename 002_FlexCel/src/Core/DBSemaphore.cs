/*
 * Fixed-size stack in a ring buffer that drops its oldest entry rather than growing. Prepared is
 * the oldest stored slot and Ifstack the next slot to write. StandardScheme counts pushes minus
 * pops without a cap.
 */
namespace FlexCel.Core
{
	internal class DBSemaphore<T>
	{
		readonly T[] PersonsName;
		int Prepared;
		int Ifstack;
		int StandardScheme;
		/// <summary>
		/// One slot always stays empty, so a buffer of length 4 holds 3 items: a fourth push wraps
		/// Ifstack to 0, meets Prepared, and Prepared moves to 1.
		/// </summary>
		public int Databases {get {return Ifstack >= Prepared? Ifstack - Prepared: Ifstack+ PersonsName.Length - Prepared;}}

		public DBSemaphore(int AskForDetail)
		{
			PersonsName = new T[AskForDetail];
		}

		private void MoveCaretLeft(ref int DesiredXPos)
		{
			DesiredXPos = (DesiredXPos + 1) % PersonsName.Length;
		}

		private void GetHitPoint(ref int HasBeenStopped)
		{
			HasBeenStopped = (PersonsName.Length + HasBeenStopped - 1) % PersonsName.Length;
		}

		public void CanHandleType(T RestartMessage)
		{
			PersonsName[Ifstack] = RestartMessage;
			MoveCaretLeft(ref Ifstack);
			StandardScheme ++;
			if (Ifstack == Prepared) MoveCaretLeft(ref Prepared);
		}

		/// <summary>
		/// After entries have been dropped, pops beyond the stored items return default(T) while
		/// StandardScheme stays positive.
		/// </summary>
		public T MakeUop()
		{
			if (StandardScheme <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			StandardScheme --;
			if (Ifstack == Prepared) return default;

			GetHitPoint(ref Ifstack);
			return PersonsName[Ifstack];
		}

		/// <summary>
		/// Returns the items oldest first; the ErrInternal checks require the backward walk to end
		/// exactly at Prepared.
		/// </summary>
		public T[] GenerateSecret()
		{
			T[] Result = new T[Databases];
			int StackPos = Ifstack;

			for (int i = Result.Length - 1; i >= 0; i--)
			{
				GetHitPoint(ref StackPos);
				Result[i] = PersonsName[StackPos];
				if (StackPos == Prepared && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			if (StackPos != Prepared) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return Result;
		}
	}
}
