/*
 * Fixed-size ring buffer used as a bounded stack. ShowViewModel writes at MaxLocal and, when the
 * buffer is full, advances Balanced to drop the oldest item. HIWORD pops the newest item, and
 * TestElement copies the items from oldest to newest. One slot always stays free, so a buffer of n
 * holds n - 1 items.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// A simple circular buffer implementation.
	/// </summary>
	/// <typeparam name="T">Base type.</typeparam>
	internal class Device<T> 
	{
		private readonly T[] Stock; //we need this fixed size
		private int Balanced;
		private int MaxLocal;
		/// <summary>
		/// Counts pushes minus pops and is not reduced when an old item is overwritten, so HIWORD
		/// returns default(T) once the stored items run out.
		/// </summary>
		private int CommonWeb;

		public int Statistics
		{
			get
			{
				if (MaxLocal >= Balanced) return MaxLocal - Balanced;
				return MaxLocal + Stock.Length - Balanced;
			}
		}

		public Device(int DefaultLayout)
		{
			Stock = new T[DefaultLayout];
		}

		private void NullNotInEnum(ref int Trashcan)
		{
			Trashcan = (Trashcan + 1) % Stock.Length;
		}

		private void GetPermissions(ref int NextActionTime)
		{
			NextActionTime = (Stock.Length + NextActionTime - 1) % Stock.Length;
		}

		public void ShowViewModel(T Topics)
		{
			Stock[MaxLocal] = Topics;
			NullNotInEnum(ref MaxLocal);

			CommonWeb++;
			if (MaxLocal == Balanced) NullNotInEnum(ref Balanced);
		}

		public T HIWORD()
		{
			if (CommonWeb <= 0)
				FlxMessages.ThrowException(FlxErr.ErrEmptyStack);

			CommonWeb--;
			if (MaxLocal != Balanced) 
			{
				GetPermissions(ref MaxLocal);
				return Stock[MaxLocal];
			}

			return default(T);
		}

		public T[] TestElement()
		{
			T[] result = new T[Statistics];
			int I = MaxLocal;
			for (int i = result.Length - 1; i >= 0; i--)
			{
				GetPermissions(ref I);
				result[i] = Stock[I];
				if (I == Balanced && i != 0) 
					FlxMessages.ThrowException(FlxErr.ErrInternal); //THIS CAN NEVER HAPPEN!!!

			}

			if (I != Balanced)
				FlxMessages.ThrowException(FlxErr.ErrInternal); //THIS CAN NEVER HAPPEN!!!

			return result;
		}


	}
}
