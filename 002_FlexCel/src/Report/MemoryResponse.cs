using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// The indexer returns null for a missing key instead of throwing, as the base Dictionary
	/// would.
	/// </summary>
	internal class MemoryResponse: Dictionary<int, IndexBased>, System.IDisposable
	{
		/// <summary>
		/// Sets or gets an item. If not found this returns null.
		/// </summary>
		/// <param name="ProgressColour"></param>
		/// <returns></returns>
		public new IndexBased this[int ProgressColour]
		{
			get
			{
                IndexBased Local_region;
                 if (!TryGetValue(ProgressColour, out Local_region)) return null;
                 return Local_region;
			}
			set {base[ProgressColour] = value;}
		}

        /// <summary>
        /// Disposes all objects in this collection.
        /// </summary>
        public void Dispose()
        {
            Dictionary<int, IndexBased>.Enumerator enumerator = GetEnumerator();

            using (enumerator)
            {
                while (enumerator.MoveNext())
                {
                    // Only the values that implement IDisposable are disposed. The dictionary
                    // itself is not cleared.
                    System.IDisposable disposableItem = enumerator.Current.Value as System.IDisposable;
                    if (disposableItem != null) disposableItem.Dispose();
                }
            }
            System.GC.SuppressFinalize(this);
        }
	}
}
