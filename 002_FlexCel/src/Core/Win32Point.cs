/*
 * Keeps protected ranges in a list in order, together with a case-insensitive name index over the
 * same objects. Each add or replace goes through OnLeave1, which validates the name, rejects
 * duplicates and stores a clone. Reading by index also returns a clone, so outside objects are not
 * shared. The list and index must change together, and Clear, removal and the indexer setter each
 * update both.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
    internal sealed class Win32Point
    {
        readonly Dictionary<string, TProtectedRange> HrefType;
        readonly List<TProtectedRange> PlainText;

        public Win32Point()
        {
            HrefType = new Dictionary<string, TProtectedRange>(StringComparer.OrdinalIgnoreCase);
            PlainText = new List<TProtectedRange>();
        }

        public void OnReceive()
        {
            PlainText.Clear();
            HrefType.Clear();
        }

        /// <summary>
        /// Removes by position; the name is dropped from the index first, while
        /// PlainText[IsSentinel] still holds it.
        /// </summary>
        public void ShouldContain(int IsSentinel)
        {
            HrefType.Remove(PlainText[IsSentinel].Name);
            PlainText.RemoveAt(IsSentinel);
            
        }

        public void SetHeight(TProtectedRange UniversalTime)
        {
            // Passing -1 marks a new range, so a name already present in any letter case throws.
            TProtectedRange Rng = OnLeave1(UniversalTime, -1);
            PlainText.Add(Rng);
            HrefType.Add(Rng.Name, Rng);
        }

        /// <summary>
        /// For a new range (-1), any existing name is a clash. For a replacement at an index, the
        /// name may only match the range already stored there. Example: giving slot 2 its own name
        /// in other casing passes, while giving it slot 0's name throws.
        /// </summary>
        TProtectedRange OnLeave1(TProtectedRange InvalidEmail, int IsHealthy)
        {
            if (InvalidEmail == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range");
            if (string.IsNullOrEmpty(InvalidEmail.Name)) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range.Name");
            if (!IsReadOnly(InvalidEmail.Name)) FlxMessages.ThrowException(FlxErr.ErrInvalidName, InvalidEmail.Name);
            if (IsHealthy < 0)
            {
                if (HrefType.ContainsKey(InvalidEmail.Name)) FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, InvalidEmail.Name);
            }
            else if (HrefType.ContainsKey(InvalidEmail.Name) && HrefType[InvalidEmail.Name] != PlainText[IsHealthy])
            {
                FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, InvalidEmail.Name);
            }
            return InvalidEmail.Clone();
        }


        /// <summary>
        /// Rejects empty names, a first character below 'A', a digit, '.', '?' or whitespace, and
        /// any character GetRouteInfo flags; whitespace after the first character is skipped.
        /// </summary>
        bool IsReadOnly(string IncludeOutput)
        {
            if (string.IsNullOrEmpty(IncludeOutput)) return false;
            if (TXlsNamedRange.GetRouteInfo(IncludeOutput[0])) return false;
            if (IncludeOutput[0] < 'A') return false;
            if (char.IsNumber(IncludeOutput[0])) return false;
            if (IncludeOutput[0] == '.' || IncludeOutput[0] == '?' || char.IsWhiteSpace(IncludeOutput[0])) return false;

            for (int i = 1; i < IncludeOutput.Length; i++)
            {
                if (char.IsWhiteSpace(IncludeOutput[i])) continue;
                if (TXlsNamedRange.GetRouteInfo(IncludeOutput[i])) return false;
            }

            return true;
        }

        public int AdjustSubject => PlainText.Count;

        public TProtectedRange this[int OriginalName]
        {
            get { return PlainText[OriginalName].Clone(); }
            // Validation runs before anything changes, so a rejected value leaves the collection
            // untouched. The old name is removed before the new one is added, so renaming a slot
            // works.
            set
            {
                TProtectedRange Rng = OnLeave1(value, OriginalName);
                HrefType.Remove(PlainText[OriginalName].Name);
                PlainText[OriginalName] = Rng;
                HrefType.Add(Rng.Name, Rng);
            }
        }

        /// <summary>
        /// Copies by re-adding each range, which clones and revalidates every one in the same
        /// order.
        /// </summary>
        internal Win32Point AddRule()
        {
            var NewSpec = new Win32Point();
            foreach (var Oc in PlainText) NewSpec.SetHeight(Oc);
            return NewSpec;
        }
    }
}
