/*
 * Keeps a byte array, a file name, a name and a parameter list together. With copy set, the array
 * is cloned and Clone is called on the parameter list; otherwise the caller's references are
 * stored as they are.
 */
using System;


namespace FlexCel.Core
{
	/// <summary>
	/// Holds the data, file name, name and parameters of a query.
	/// </summary>
	internal class SqlQueryPager
    {
		internal readonly byte[] BlobHeap;
		internal readonly String InstanceFields;
		internal readonly String CryptoPassword;
		internal readonly TBlipTransformList StartObject;

		public SqlQueryPager(byte[] BlobHeap, String fileName, String name, TBlipTransformList queryParameters, bool copy)
		{
			this.InstanceFields = fileName;
			this.CryptoPassword = name;

			if (BlobHeap != null) 
			{
				if (copy) this.BlobHeap = (byte[])BlobHeap.Clone();
				else this.BlobHeap = BlobHeap;
			}
            else this.BlobHeap = null;

			StartObject = null; 
			if (queryParameters != null) 
			{
				if (copy) StartObject = queryParameters.Clone();
				else StartObject = queryParameters;
			}
		}

        /// <summary>
        /// Builds the new instance with copy true, so the returned object never shares this one's
        /// byte array.
        /// </summary>
        internal SqlQueryPager GetTableNames()
        {
            return new SqlQueryPager(BlobHeap, InstanceFields, CryptoPassword, StartObject, true); 
        }
	}


	
}
