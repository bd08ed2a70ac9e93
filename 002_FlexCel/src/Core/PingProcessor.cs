/*
 * Fixed-size circular stack that overwrites its oldest entry when full and pops the newest.
 * Because a push that makes the head meet the tail also moves the tail, a capacity of n holds n-1
 * items.
 */
namespace FlexCel.Core
{
	internal class PingProcessor<T>
	{
		private readonly T[] EndColumn;
		/// <summary>
		/// Index of the oldest stored item.
		/// </summary>
		private int VolatileInt;	 
		/// <summary>
		/// Index where the next push writes.
		/// </summary>
		private int Description;   
		public int Rollovers {get{return Description >= VolatileInt? Description - VolatileInt : Description + EndColumn.Length - VolatileInt;}}


		public PingProcessor(int CurrentValue)
		{
			EndColumn = new T[CurrentValue];
		}

		private void UseMockAdapter(ref int NumberOfFiles)
		{
			NumberOfFiles = (NumberOfFiles + 1) % EndColumn.Length;
		}
		private void TestNoLock(ref int IndentCaseBody)
		{
			IndentCaseBody = (EndColumn.Length + IndentCaseBody - 1) % EndColumn.Length;
		}

		/// <summary>
		/// Counts pushes minus pops without a cap, so it can exceed Rollovers once old entries are
		/// overwritten.
		/// </summary>
		private int DbghdrSize; //we calculate it here to avoid difference on netcf (Original array length works diferent)

		public void GetXrdsUrl(T IsReturnValue)
		{
			EndColumn[Description] = IsReturnValue;
			UseMockAdapter(ref Description);
			DbghdrSize++;
			if (Description == VolatileInt) UseMockAdapter(ref VolatileInt);
		}

		public T FormatJson()
		{
			// With capacity 3 and pushes a, b, c, pops return c, then b, then default(T), and a
			// fourth pop throws.
			if (DbghdrSize <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);

			DbghdrSize--;
			if (Description != VolatileInt)
			{
				TestNoLock(ref Description);
				return EndColumn[Description];
			}
			return default(T);
		}

		/// <summary>
		/// Items come back oldest first.
		/// </summary>
		public T[] Sequence()
		{
			T[] Result = new T[Rollovers];
			int Iter = Description;

			for (int i = Result.Length - 1; i >= 0; i--)
			{
				TestNoLock(ref Iter);
				Result[i] = EndColumn[Iter];
				if (Iter == VolatileInt && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			if (Iter != VolatileInt) FlxMessages.ThrowException(FlxErr.ErrInternal);

			return Result;
		}

	}
}
