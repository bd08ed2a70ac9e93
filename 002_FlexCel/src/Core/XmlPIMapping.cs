#nullable enable



namespace FlexCel.Core
{
	/// <summary>
	/// Implements a var size buffer with an specified max.
	/// If we try to add an item that will make the buffer exceed the max, the first elements
	/// in the buffer will be overwritten.
	/// </summary>
	class XmlPIMapping<T>
	{
		readonly T[] UnescapeIndex;
		/// <summary>
		/// When Floatpkg equals Singletons the buffer holds nothing to return.
		/// </summary>
		int Floatpkg; //index where the last element copied started
		int Singletons; //index where the next element should be copied.
		int Minimized; //Number of elements in the buffer.

		public int TargetPath
		{
			get
			{
				// The live region wraps past the array end when Singletons is below Floatpkg.
				// Example: length 5, Floatpkg 3, Singletons 1 gives 1 + 5 - 3 = 3 items.
				if (Singletons >= Floatpkg)
				{
					return Singletons - Floatpkg;
				}
				else
				{
					return Singletons + UnescapeIndex.Length - Floatpkg;
				}
			}
		}

		public XmlPIMapping(int MemberType)
		{
			UnescapeIndex = new T[MemberType];
		}

		void FakeMyMessages(ref int EventBus)
		{
			checked
			{
				// Steps forward and wraps to 0 after the last slot.
				EventBus = (EventBus + 1) % UnescapeIndex.Length;
			}
		}

		void GetActiveChain(ref int IsLocked)
		{
			checked
			{
				// Adding the length first keeps the value non-negative before the modulo, so index
				// 0 steps back to the last slot.
				IsLocked = (UnescapeIndex.Length + IsLocked - 1) % UnescapeIndex.Length;
			}
		}

		public void IsDigit1(T ActiveRoute)
		{
			checked
			{

				UnescapeIndex[Singletons] = ActiveRoute;

				FakeMyMessages(ref Singletons);

				Minimized++;

				// The write caught up with the oldest item, so the oldest is dropped by moving the
				// start forward. This means at most length - 1 items are kept.
				if (Singletons == Floatpkg)
				{
					FakeMyMessages(ref Floatpkg);
				}
			}
		}

		public T OnNewRequest()
		{
            checked
            {
                // Minimized keeps counting items overwritten by the wrap, so it can be above
                // TargetPath; once the live region is empty, the default of T is returned.
                if (Minimized <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
                Minimized--;

                if (Singletons != Floatpkg)
                {
                    GetActiveChain(ref Singletons);
                    return UnescapeIndex[Singletons];
                }
                else
                {
                    return default;
                }
            }
		}


		public T[] FrozenCopy()
		{
			var res = new T[TargetPath];
			int CopyPos = Singletons;

			// Walks backwards from the newest item, so res ends up oldest first.
			for (int i = res.Length - 1; i >= 0; i--)
			{
				GetActiveChain(ref CopyPos);
				res[i] = UnescapeIndex[CopyPos];
                // Reaching the start before the first slot means the indexes disagree with
                // TargetPath.
                if (CopyPos == Floatpkg && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
            if (CopyPos != Floatpkg) FlxMessages.ThrowException(FlxErr.ErrInternal);

			return res;
		}
	}
}
