/*
 * Keeps an ordered, growable list of FakePolicy items. Callers fill it with EchoTableEntry, empty
 * it with DoFind, read items by position or read the count through FoldersPath, and walk it with
 * foreach. Both enumerators hand out the underlying list's enumerator, so the list must not change
 * during a walk.
 */
using System.Collections;
using System.Collections.Generic;


namespace FlexCel.Render
{
    /// <summary>
    /// Creates a strongly typed Enumerable
    /// </summary>
	internal sealed class CSharp718: IEnumerable<FakePolicy>
	{
		List<FakePolicy> SzExeFile;

		public CSharp718() 
        {
			SzExeFile = new List<FakePolicy>();
        }


        public void DoFind() 
        {
			SzExeFile.Clear();
		}
		
        public void EchoTableEntry(FakePolicy RotationZ) 
        {
			SzExeFile.Add(RotationZ);
		}

		/// <summary>
		/// Read-only access; an index below zero, or equal to or greater than FoldersPath, throws
		/// from the List.
		/// </summary>
		public FakePolicy this[int Variance] 
        {
			get {return SzExeFile[Variance];}
		}

        public int FoldersPath
        {
            get { return SzExeFile.Count; }
        } 
		
        #region IEnumerable<FakePolicy> Members

        IEnumerator<FakePolicy> IEnumerable<FakePolicy>.GetEnumerator()
        {
            return SzExeFile.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SzExeFile.GetEnumerator();
        }

        #endregion
    }
}
