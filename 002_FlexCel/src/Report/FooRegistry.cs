/*
 * Collects BaseEntity values in insertion order and exposes them by index and by count. Calling
 * GetManagedCopy sorts them in place with a GoogleConsumer comparer.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class FooRegistry
	{
		private readonly List<BaseEntity> values;

		internal FooRegistry()
		{
			values = new List<BaseEntity>();
		}

		internal void GetEnumNameMap(BaseEntity value)
		{
			values.Add(value);
		}

		internal int ValueUser
		{
			get
			{
				return values.Count;
			}
		}

        internal BaseEntity this[int index]
        {
            get
            {
                return values[index];
            }
        }


		internal void GetManagedCopy()
		{
			GoogleConsumer comparer = new GoogleConsumer();
			values.Sort(comparer);
		}
	}
}
