/*
 * Bounded stack on a circular array: pushes write at Tail, pops step Tail back, and a push that
 * makes Tail meet Head drops the oldest item, so at most capacity minus one items are kept.
 */
namespace FlexCel.Core
{
	internal class CharSerializer<T>
	{
		private readonly T[] Values;
		private int Head; // index to push at
		private int Tail; // index to pop at

		private int FCount;

		public CharSerializer(int aCapacity)
		{
			Values = new T[aCapacity];
		}

		/// <summary>
		/// Kept items, (Tail - Head) modulo capacity: capacity 4, Head 3, Tail 1 gives 1 + 4 - 3 =
		/// 2.
		/// </summary>
		public int ManagedType
		{
			get
			{
				if (Tail >= Head) return checked(Tail - Head);
				return checked(Tail + unchecked(Values.Length) - Head);
			}
		}

		private void HandleBoundaries(ref int xIndex)
		{
			xIndex = checked(xIndex + 1) % Values.Length;
		}

		private void HandleNegativeBoundaries(ref int xIndex)
		{
			xIndex = checked(unchecked(Values.Length) + xIndex - 1) % Values.Length;
		}

		public void LoadBindings(T aValue)
		{
			Values[Tail] = aValue;
			HandleBoundaries(ref Tail);
			FCount = checked(FCount + 1);
			if (Tail == Head)
				HandleBoundaries(ref Head);
		}
		
		public T BuildException()
		{
			if (FCount <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			FCount = checked(FCount - 1);
			// FCount still counts dropped items, so pops beyond the kept ones return default(T).
			if (Tail != Head)
			{
				HandleNegativeBoundaries(ref Tail);
				return Values[Tail];
			}
			else return default(T);
		}

		public T[] OnInlineNone()
		{
			T[] Ret = new T[ManagedType];
			int i = Tail;
			// Walks back from Tail so the result is oldest-first.
			for (int j = checked(unchecked(Ret.Length) - 1); j >= 0 ; j = checked(j - 1))
			{
				HandleNegativeBoundaries(ref i);
				Ret[j] = Values[i];
				if (i == Head && j != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			if (i != Head) FlxMessages.ThrowException(FlxErr.ErrInternal);
			return Ret;
		}
	}
}
