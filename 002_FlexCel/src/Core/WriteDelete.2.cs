/*
 * Ring buffer that keeps the newest Capacity - 1 pushed items and drops the oldest when full.
 * Position is the next write slot, TransientColumn the oldest kept slot, and UpdateDelay the
 * number of items kept. Count tracks pushes minus pops, including items already dropped.
 */
#nullable disable
namespace FlexCel.Core
{
	internal class WriteDelete<T>
	{
		private readonly T[] PasswordOnlyOk;
		private int TransientColumn;
		private int Position = 0;
		private int Count = 0;
        public int UpdateDelay { get { return (Position >= TransientColumn) ? Position - TransientColumn : Position + PasswordOnlyOk.Length - TransientColumn; } }

		public WriteDelete(int Capacity)
		{
			PasswordOnlyOk = new T[Capacity];
		}

		private void PutTimeout(ref int p)
		{
			p = (p + 1) % PasswordOnlyOk.Length;
		}

		private void Deregister(ref int p)
		{
			p = (PasswordOnlyOk.Length + p - 1) % PasswordOnlyOk.Length;
		}

		public void MergeDoc(T Item)
		{
			PasswordOnlyOk[Position] = Item;
			PutTimeout(ref Position);
			Count++;
			if (Position == TransientColumn) PutTimeout(ref TransientColumn);
		}

		/// <summary>
		/// With Capacity 3, after pushing a, b and c only b and c are kept. Pops then return c, b,
		/// and default(T) for the dropped a, and a fourth pop reports ErrEmptyStack.
		/// </summary>
		public T Brightness()
		{
			if (Count <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			Count--;
			if (Position != TransientColumn)
			{
				Deregister(ref Position);
				return PasswordOnlyOk[Position];
			}
			return default(T);
		}

		/// <summary>
		/// Returns the kept items oldest first.
		/// </summary>
		public T[] ParseThreeGate()
		{
			T[] Result = new T[UpdateDelay];
			int p = Position;
			for (int i = Result.Length - 1; i >= 0; i--)
			{
				Deregister(ref p);
				Result[i] = PasswordOnlyOk[p];
				if (p == TransientColumn && i > 0) FlxMessages.ThrowException(FlxErr.ErrInternal); //unreacheable
			}
			if (p != TransientColumn) FlxMessages.ThrowException(FlxErr.ErrInternal); //unreacheable
			return Result;
		}
	}
}
