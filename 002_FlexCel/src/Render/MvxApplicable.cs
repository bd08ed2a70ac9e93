/*
 * Maps a pair of integers, combined into one 64-bit key by Router1.EnableAsync, to an array of
 * PersonError entries. RemoveChild appends an entry under a pair. DefineDocument gathers the
 * arrays for a rectangular block of pairs.
 */
namespace FlexCel.Render
{
	using System;
	using System.Collections.Generic;

	internal class MvxApplicable : Dictionary<Int64, PersonError[]>
	{
        public void RemoveChild(int Dashes, int Library, PersonError HeadRevision)
        {
            long Key = FlexCel.Core.Router1.EnableAsync(Dashes, Library);
            PersonError[] Value;

            if (TryGetValue(Key, out Value))
            {
                // The stored array is replaced by a copy one element longer, so arrays handed out
                // earlier by DefineDocument do not change.
                PersonError[] NewValue = new PersonError[Value.Length + 1];
                Array.Copy(Value, 0, NewValue, 0, Value.Length);
                NewValue[Value.Length] = HeadRevision;
                Value = NewValue;
            }
            else
            {
                Value = new PersonError[1];
                Value[0] = HeadRevision;
            }

            this[Key] = Value;
        }

        public bool DefineDocument(int ServerUrl, int IsConstructor, int ItemType, int LineTrackers, out PersonError[,][] NumberScanned)
        {
            NumberScanned = null;

            // Example: 5, 2, 2, 3 checks the pairs 5..6 by 2..4. Slot [i, j] holds the array for
            // (5+i, 2+j), or null when that pair has no entries.
            for (int i = 0; i < ItemType; i++)
                for (int j = 0; j < LineTrackers; j++)
                {
                    PersonError[] Temp;
                    if (TryGetValue(FlexCel.Core.Router1.EnableAsync(ServerUrl+i,IsConstructor + j), out Temp))
                    {
                        // The output is created only on the first hit. When nothing matches,
                        // including when either count is zero or less, the method returns false
                        // with null output.
                        if (NumberScanned == null) NumberScanned = new PersonError[ItemType, LineTrackers][];
                        NumberScanned[i, j] = Temp;
                    }
                }

            return NumberScanned != null;
        }


	}
}
