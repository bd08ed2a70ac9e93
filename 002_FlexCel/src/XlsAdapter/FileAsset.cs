/*
 * Abstract list of AnyEnumerable items with typed lookups for SimpleVaryBy subclasses. Subclasses
 * supply GetCachePath, which makes a new list tied to a given document.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace FlexCel.XlsAdapter
{

	internal abstract class FileAsset: AllowRole<AnyEnumerable>
	{
        internal abstract FileAsset GetCachePath(UpdateDocument Expired);

        /// <summary>
        /// Scans from the end, so the last matching item wins. Sets the out value to null and
        /// returns false when nothing matches or the list is empty.
        /// </summary>
        internal bool OnLayerAdded<T>(out T EndDateTime) where T : SimpleVaryBy
        {
            for (int i = AbsolutePath - 1; i >= 0; i--)
            {
                EndDateTime = this[i] as T;
                if (EndDateTime != null) return true;
            }
            EndDateTime = null;
            return false;
        }

        /// <summary>
        /// Returns the index of the last item of type T, or -1 if there is none.
        /// </summary>
        internal int InsertImpl<T>() where T : SimpleVaryBy
        {
            for (int i = AbsolutePath - 1; i >= 0; i--)
            {
                if (this[i] as T != null) return i;
            }
            return -1;
        }

        /// <summary>
        /// Keeps list order, and returns an empty list when nothing matches.
        /// </summary>
        internal List<T> ConvertToChar<T>() where T : SimpleVaryBy
        {
            List<T> Result = new List<T>();
            for (int i = 0; i < AbsolutePath; i++)
            {
                T ret = this[i] as T;
                if (ret != null) Result.Add(ret);
            }
            return Result;
        }
    }
}
