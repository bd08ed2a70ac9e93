namespace FlexCel.Core
{
	/// <summary>
	/// Represents a multipurpose object that can be used as a stack or a circular queue.
	/// There is no error checking, so push and pop operations must be paired carefully.
	/// </summary>
    /// <remarks>Usin a fixed capacity version to gain performance.</remarks>
	internal class ArrayMapper<T>
	{
        private T[] FData;
        private int FHead, FTail;
        private int FCount;

        #region Variables


		/// <summary>
		/// Number of elements currently stored.
		/// </summary>
        public int Ruleset
		{
			get
			{
                // The count comes from the positions, so it is at most capacity minus 1; one slot
                // is always left empty.
                if (FTail >= FHead) return FTail - FHead;
                return FTail + FData.Length - FHead;
			}

		}
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public ArrayMapper(int capacity)
		{
            FData = new T[capacity];
		}
		#endregion

		#region Methods
		private void Increment(ref int index)
		{
                index = (index + 1) % FData.Length;
        }

		private void Decrement(ref int index)
		{
                index = (FData.Length + index - 1) % FData.Length;
        }

		

		/// <summary>
		/// Adds a new element at the end of the queue.
		/// </summary>
        public void KillNode(T value)
        {
            FData[FTail] = value;
            Increment(ref FTail);
            FCount++;
            // When full, the oldest item is dropped by moving the head forward, but FCount still
            // goes up, so it can be larger than Ruleset.
            if (FTail == FHead) Increment(ref FHead);
        }
		/// <summary>
		/// Removes the top element from the stack.
		/// </summary>
		/// <returns>The element that was on top from the stac. Null if stack is empty.</returns>
		public T SetVerbose()
		{

			if (FCount <= 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			}
			FCount--;

			// When head equals tail, the items counted by FCount were overwritten, so the default
			// value is returned.
			if (FTail != FHead)
			{
                Decrement(ref FTail);
				return FData[FTail];
			}


			return default(T);
		}


        /// <summary>
        /// Returns the items in the stack at a given moment.
        /// </summary>
        public T[] ReadSection()
        {
            T[] x = new T[Ruleset];

            int i1 = FTail;

            // The array is filled from the newest item backwards, so index 0 holds the oldest.
            for (int i = x.Length - 1; i >= 0; i--)
            {
                Decrement(ref i1);
                x[i] = FData[i1];
                if (i1 == FHead && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            if (i1 != FHead) FlxMessages.ThrowException(FlxErr.ErrInternal);

            return x;
        }
        #endregion

    }
}
