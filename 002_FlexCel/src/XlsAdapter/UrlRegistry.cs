/*
 * Abstract list of SetUpFixture items with type-based lookups, used by LazyInit for its extra
 * properties.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///UrlRegistry
	/// </summary>
	internal abstract class UrlRegistry: NetworkTarget<SetUpFixture>
	{
		internal abstract UrlRegistry LoadReferences(CachedMethods Nester);

		internal bool CreateWriter<T>(out T NumberToLimit) where T:LazyInit
		{
            // Scans from the end so the last match wins; on an empty list i starts at -1, the loop
            // is skipped and the result is false.
            for (int i = checked(NumberUpdated - 1); i >= 0; i = checked(i - 1))
            {
				NumberToLimit = this[i] as T;
				if (NumberToLimit != null)
					return true;
			}
			NumberToLimit = null;
			return false;
		}

		internal int Return<T>() where T : LazyInit
		{
            for (int i = checked(NumberUpdated - 1); i >= 0; i = checked(i - 1))
            {
				if (this[i] as T != null)
					return i;
			}
			return -1;
		}

        internal List<T> AtomOctal<T>() where T : LazyInit
        {
			List<T> ret = new List<T>();

            // Runs front to back, so the results keep list order; as also matches subclasses of T.
            for (int i = 0; i < NumberUpdated; i = checked(i + 1))
            {
				T ExtraProperty = this[i] as T;
				if (ExtraProperty != null)
					ret.Add(ExtraProperty);
			}
			return ret;

        }
	}
}
