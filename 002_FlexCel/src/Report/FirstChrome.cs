using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// A list of <see cref="OuterGeneric"/> items.
    /// </summary>
    /// <remarks>Only for internal use</remarks>
    internal sealed class FirstChrome : IEnumerable<OuterGeneric>
    {
        #region IEnumerable Members
        /// <summary>
        /// Both enumerators hand out the list's own enumerator, so adding or clearing while
        /// enumerating throws InvalidOperationException.
        /// </summary>
        List<OuterGeneric> FList;

        IEnumerator<OuterGeneric> IEnumerable<OuterGeneric>.GetEnumerator()
        {
            return FList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return FList.GetEnumerator();
        }


        /// <summary>
        /// Creates an empty array.
        /// </summary>
        public FirstChrome()
        {
            FList = new List<OuterGeneric>();
        }

        /// <summary>
        /// Empties the list but keeps the same instance, so enumerators taken earlier fail on their
        /// next move.
        /// </summary>
        public void CreateSeat()
        {
            FList.Clear();
        }

        /// <summary>
        /// Adds a new element to the array.
        /// </summary>
        /// <param name="aValue">Element to add.</param>
        public void M1Async(OuterGeneric aValue)
        {
            FList.Add(aValue);
        }

        /// <summary>
        /// Returns an element by its position.
        /// </summary>
        public OuterGeneric this[int aIndex]
        {
            get
            {
                // Throws ArgumentOutOfRangeException when aIndex is negative or not below
                // SomeValue.
                return FList[aIndex];
            }
        }

        /// <summary>
        /// Returns the number of elements of the array.
        /// </summary>
        public int SomeValue
        {
            get
            {
                return FList.Count;
            }
        }
        #endregion

    }
}
