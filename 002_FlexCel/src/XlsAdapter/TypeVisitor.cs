using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{

	/// <summary>
	/// A generic list that keeps track of whether it was modified or sorted.
	/// </summary>
	internal class TypeVisitor<T> where T: AnchorSegment
	{
        /// <summary>
        /// Constructor
        /// </summary>
        internal TypeVisitor()
            : base()
        {
            StateAcquired = new List<T>();
        }
		#region Variables
        /// <summary>
        /// The internal list.
        /// </summary>
        protected List<T> StateAcquired;

        /// <summary>
        /// Sorter for binary search.
        /// </summary>
        protected IComparer<T> Strict = null; //it is IComparer<T>

		/// <summary>
		/// Indicates if the list is sorted.
		/// </summary>
		protected bool LpCreateParams = false;

		/// <summary>
		/// Indicates if the list has changed state.
		/// </summary>
		protected bool TypeSystem = false;
		#endregion

		#region Methods

        /// <summary>
        /// Adds an element to the end of the <see cref="TypeVisitor{T}"/>.
        /// </summary>
        /// <param name="NotOrdered">The object to be added to the end of the <see cref="TypeVisitor{T}"/>.</param>
        internal void TryCatch(T NotOrdered)
        {
            // Appending can break sort order, so the sorted flag is cleared; the changed flag
            // records that the list was touched.
            StateAcquired.Add(NotOrdered);
            LpCreateParams = false;
            TypeSystem = true;
        }

        /// <summary>
        /// Inserts an element into the <see cref="TypeVisitor{T}"/> at the specified index.
        /// </summary>
        /// <param name="Footer">The index at which value should be inserted.</param>
        /// <param name="WriteTimeout">The object to insert.</param>
        internal void TestEditBlue(int Footer, T WriteTimeout)
        {
            // Unlike an append, an insert leaves the sorted flag alone, so the caller must pick an
            // index that keeps the order if the list was sorted.
            StateAcquired.Insert(Footer, WriteTimeout);
            TypeSystem = true;
        }

        /// <summary>
        /// Replace an element into the <see cref="TypeVisitor{T}"/> at the specified index.
        /// </summary>
        /// <param name="XmlEncode">The object to be added to the collection</param>
        /// <param name="DrawChart">The zero-based index at which the element shoiuld be inserted.</param>
        protected void PerformDown(T XmlEncode, int DrawChart)
        {
            // Replacing an element also leaves the sorted flag as it was; a value that breaks the
            // order will not be noticed by later binary searches.
            StateAcquired[DrawChart] = XmlEncode;
            TypeSystem = true;
        }
 
		/// <summary>
		/// Gets or sets an element in the collection.
		/// </summary>
		internal T this[int Expired]
		{
			set
			{
                PerformDown(value, Expired);
			}
			get {return StateAcquired[Expired];}
		}

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.List`1"/>.
        /// </summary>
        internal int SomeDate
        {
            get { return StateAcquired.Count; }
        }
		#endregion

        /// <summary>
        /// Recalculate all.
        /// </summary>
        /// <param name="SequenceID">Cell range where recalc was done.</param>
        /// <param name="FireCount">Sheet where the recalc was done.</param>
        /// <param name="IsInNativeCode">True if the recalc was originated in the Recalc engine, false otherwise.</param>
        internal void FocusNode(TXlsCellRange SequenceID, int ShortValue, int ChannelType, StreamMetadata FireCount, bool IsInNativeCode)
        {
            // The count is read on every pass, so elements added by Compute are visited as well.
            for (int VarFloat = 0; VarFloat < SomeDate; VarFloat++)
            {
                T pr = this[VarFloat];
                pr.Compute(SequenceID, ShortValue, ChannelType, FireCount, IsInNativeCode);
            }
        }

		/// <summary>
		/// Forwards the range, the two integers and the metadata to ToEditSpan on every element, in
		/// list order.
		/// </summary>
		internal void TestAlpha(TXlsCellRange TimeMillis, int VimData, int Plugin, StreamMetadata OpenFailed)
		{
            for (int VarFloat = 0; VarFloat < SomeDate; VarFloat++)
            {
                T pr = this[VarFloat];
                pr.ToEditSpan(TimeMillis, VimData, Plugin, OpenFailed);
            }
		}


        /// <summary>
        /// Sorts all the elements in the <see cref="TypeVisitor{T}"/>
        /// </summary>
        internal void RuleFor()
        {
            // With a null comparer, List.Sort falls back to the default comparer of T, which must
            // then be comparable.
            StateAcquired.Sort(Strict);
            LpCreateParams = true;
            TypeSystem = true;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="TypeVisitor{T}"/>.
        /// </summary>
        /// <param name="ThreadStack">The zero-based index of the element to remove.</param>
        internal void HasOverrides(int ThreadStack)
        {
            StateAcquired.RemoveAt(ThreadStack);
            TypeSystem = true;
        }
        
 		/// <summary>
 		/// Removes the first equal element, if there is one, and sets the changed flag then, like
 		/// HasOverrides.
 		/// </summary>
 		internal void TestUpdateInfo(T AllowDocking) 
		{
            if (StateAcquired.Remove(AllowDocking)) TypeSystem = true;
		}
	}
}
