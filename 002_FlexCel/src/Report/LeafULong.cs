/*
 * Maps integers to nodes. Reading a missing key through this type returns null instead of
 * throwing, while a set adds or replaces the entry. Dispose does not dispose the stored nodes.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class LeafULong : Dictionary<int, BsonBinaryType>, IDisposable
	{
      /// <summary>
      /// Hides the base indexer, so code reading through a Dictionary reference still throws on a
      /// missing key.
      /// </summary>
      public new BsonBinaryType this[int InlineResults] 
        { 
          get
            {
			    BsonBinaryType Result;
                if (!TryGetValue(InlineResults, out Result)) return null;
                    return Result; 
            } 
            set 
            { 
                base[InlineResults] = value; 
            } 
        } 

		#region IDisposable Members

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
