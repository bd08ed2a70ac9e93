namespace FlexCel.Core
{
	/// <summary>
	/// Fixed-size ring buffer used as a bounded stack. One slot always stays empty, so it holds at
	/// most maxSize - 1 items, and pushing past that drops the oldest one.
	/// </summary>
	internal class JsonConverter<T>
	{
		readonly T[] ShowPrevious;

		int TypeFilters; //position of the oldest item in the queue.
		int OneMillis; //position to insert a new item.
		int VideoGreeting;

		/// <summary>
		/// Number of items still stored, from 0 to maxSize - 1. It can be lower than the push count
		/// when old items were dropped.
		/// </summary>
		public int MaxValueCount
		{
			get
			{
				if (OneMillis >= TypeFilters) return OneMillis - TypeFilters;
				return OneMillis + ShowPrevious.Length - TypeFilters;
			}
		}

		/// <summary>
		/// maxSize must be at least 1, or the modulo in the index steps divides by zero.
		/// </summary>
		public JsonConverter(int maxSize)
		{
			ShowPrevious = new T[maxSize];
		}

		private void HandleWHidden(ref int index)
		{
			index = (index + 1) % ShowPrevious.Length;
		}

		private void CreateItems(ref int index)
		{
			index = (ShowPrevious.Length + index - 1) % ShowPrevious.Length;
		}

		public void AssertError(T o)
		{
			ShowPrevious[OneMillis] = o;
			HandleWHidden(ref OneMillis);
			VideoGreeting++;
			// Example with maxSize 3: after pushing a, b and c, the insert position wraps to 0 and
			// meets the oldest. The oldest moves to 1, so b and c remain and a is lost.
			if (OneMillis == TypeFilters)//Make the queue continue on top. If an item is out of the queue, we don't care, it will be lost in the next two lines.
			{
				HandleWHidden(ref TypeFilters);
			}
		}

		public T WriteModuleTo()
		{
			if (VideoGreeting <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
			VideoGreeting--;
			// The counter still allows a pop here, but the dropped item can't be returned, so
			// callers get default(T) instead.
			if (OneMillis == TypeFilters) return default(T);
			CreateItems(ref OneMillis);
			return ShowPrevious[OneMillis];
		}

		/// <summary>
		/// Returns the stored items from oldest to newest, by walking back from the insert
		/// position.
		/// </summary>
		public T[] VisitTag()
		{
			T[] result = new T[MaxValueCount];
			int position = OneMillis;
			for (int i = result.Length - 1; i >= 0; i--)
			{
				CreateItems(ref position);
				result[i] = ShowPrevious[position];

				if (position == TypeFilters && i != 0)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
			}

			if (position != TypeFilters)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return result;
		}
	}
}
