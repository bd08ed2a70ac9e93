using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Maps indexes to assignments.
	/// </summary>
	/// <remarks>
	/// Does not throw an exception if an index is requested when it does not exist.
	/// </remarks>
	internal class ProductSum: Dictionary<int, TBand>, IDisposable
	{
		/// <summary>
		/// Gets or sets the assignment with a given index.
		/// </summary>
		public new TBand this[int index]
		{
			get
			{
				TBand res;
				if (!TryGetValue(index, out res)) return null;
				return res;
			}
			set
			{
				base[index] = value;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Owns no resources; disposing does not dispose the stored assignments.
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	/// <summary>
	/// Missing indexes read as false instead of throwing.
	/// </summary>
	internal class SimpleVaryBy: Dictionary<int, bool>
	{
		public new bool this[int index]
		{
			get
			{
				bool res;
				if (!TryGetValue(index, out res)) return false;
				return res;
			}
			set
			{
				base[index] = value;
			}
		}
	}
}
