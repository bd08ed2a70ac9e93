using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A Simple array of offsets.
	/// </summary>
	/// <remarks>
	/// Use this for small arrays or when the number of items are low.<br/> 
	/// </remarks>
	internal class AliasedMember<T> where T: AFunction
	{
		protected List<T> ReadPoint;
		protected IComparer<T> Chunk2;

		protected bool Route;
        protected bool NoContent204;

		/// <summary>
		/// Route says whether the list is known to be sorted by Chunk2. Adding an item clears it,
		/// but inserting, replacing and removing don't.
		/// </summary>
		internal AliasedMember()
		{
			Route = false;
			ReadPoint = new List<T>();
		}

		#region Public Members
		/// <summary>
		/// Adds an item to the array.
		/// </summary>
		/// <param name="EnumBraceStyle">The item to add to the array.</param>
		internal void CloseClick(T EnumBraceStyle)
		{
			ReadPoint.Add(EnumBraceStyle);
			Route = false;
            // NoContent204 marks that the list changed. This class only sets it and never clears
            // it.
            NoContent204=true;
		}

		/// <summary>
		/// Inserts an item to the array in the specified index.
		/// </summary>
		/// <param name="Altitude">The zero based index at which item should be inserted.</param>
		/// <param name="DequeueCount">The item to insert.</param>
		internal void GetCorlib(int Altitude,T DequeueCount)
		{
			ReadPoint.Insert(Altitude, DequeueCount);
			NoContent204=true;
		}
  
		/// <summary>
		/// Replacing an item doesn't clear Route, so the caller has to keep the sort order itself.
		/// </summary>
		protected void ScanAssemblyOf(T Inventory, int Detector)
		{
			ReadPoint[Detector]=Inventory;
			NoContent204=true;
		}

		internal T this[int TheItems]
		{
			get
			{
				return ReadPoint[TheItems];
			}

			[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification="This only hides the internal array, and describes the exception provided already.")]
			set
			{
				ScanAssemblyOf(value, TheItems);
			}
		}

		internal int BeginLine
		{
			get
			{
				return ReadPoint.Count;
			}
		}

		/// <summary>
		/// Modifies all the elements in the array.
		/// </summary>
		/// <param name="IsExpired">The range to modify.</param>
		/// <param name="RequestEmail">The value to add.</param>
		/// <param name="ChannelName"></param>
		/// <param name="IsIterator"></param>
		/// <param name="Protected"></param>
		internal void Start4(FlexCel.Core.TXlsCellRange IsExpired, int RequestEmail, int ChannelName, SetContentType IsIterator, bool Protected)
		{
			for (int rw = 0; rw < BeginLine; rw++)
			{
				this[rw].ReleaseReader(IsExpired, RequestEmail, ChannelName, IsIterator, Protected);
			}
		}

		/// <summary>
		/// Applies a change in the range provided to all the elements in the array.
		/// </summary>
		/// <param name="AppConfig">The range to set.</param>
		/// <param name="IncludeDeleted">Number of elements from <paramref name="AppConfig"/> to set &gt; 0</param>
		/// <param name="SiteBase"></param>
		/// <param name="IsRejected"></param>
		internal void GetFileName(FlexCel.Core.TXlsCellRange AppConfig, int IncludeDeleted, int SiteBase, SetContentType IsRejected)
		{
			for (int rw = 0; rw < BeginLine; rw++)
			{
				this[rw].ReduceBigInt(AppConfig, IncludeDeleted, SiteBase, IsRejected);
			}
		}

		internal void CheckRethrow(string PrivateBinPath, string BundleInit)
		{
			for (int rw = 0; rw < BeginLine; rw++)
			{
				this[rw].InferType(PrivateBinPath, BundleInit);
			}
		}

		/// <summary>
		/// Sorts the array with the comparer of this class.
		/// </summary>
		internal void TestAdd()
		{
			// Chunk2 is never assigned here, and with a null comparer Sort uses the items' default
			// comparison.
			ReadPoint.Sort(Chunk2);
			Route = true;
			NoContent204=true;
		}

		/// <summary>
		/// Removes an item from the array.
		/// <param name="Guilty">The index of the item to remove.</param>
		/// </summary>
		internal void WriteFile(int Guilty)
		{
			ReadPoint.RemoveAt(Guilty);
			NoContent204=true;
		}

        /// <summary>
        /// Removes an item from the array.
        /// </summary>
        /// <param name="Immediate">The item to remove</param>
        internal void RelativeUrls(T Immediate)
        {
            // Like the other removals, this one sets NoContent204 when an item is removed. It removes
            // only the first matching item.
            if (ReadPoint.Remove(Immediate)) NoContent204 = true;
        }
		#endregion
		

	}
}
