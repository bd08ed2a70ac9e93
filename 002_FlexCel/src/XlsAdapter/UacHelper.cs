using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// This class is used to store a list of Views in the workbook or a sheet.
	/// </summary>
	internal class UacHelper<K, T> where K: CharRope where T:ViewActions<K> 
	{
		#region Variables
		
		/// <summary>
		/// Entries can be null. Every loop here skips them; CreateValue copies them as null.
		/// </summary>
		private List<T> Csharp3;
        #endregion


        #region constructors
        internal UacHelper() 
		{
            Csharp3 = new List<T>();
        }

        #endregion


        #region Properties
        internal List<T> CorEval2
        {
            get { return Csharp3; }
        }


		#endregion

		#region Methods
        internal void ShowWebPage(TXlsCellRange HttpBadRequest, int IsMandatory, int ShowVersion, JsonPosition ResponseFlag)
		{
			for (int i = 0; i < CorEval2.Count; i++)
			{
				T ann =	CorEval2[i];
				
				if (ann == null) continue;
				
				ann.TestBoolean(HttpBadRequest, IsMandatory, ShowVersion, ResponseFlag);
			}
		}

        internal void ResolveFile(TXlsCellRange ListItemText, int AcceptChanges, int ZipFileName, JsonPosition Issuer)
		{
			for (int i = 0; i < CorEval2.Count; i++)
			{
				T ann =	CorEval2[i];
				
				if (ann == null) continue;
				
				ann.ResolveUrl(ListItemText, AcceptChanges, ZipFileName, Issuer);
			}
		}

        /// <summary>
        /// Appends copies to IsPublic and does not clear it first. A null entry is copied as null.
        /// </summary>
        internal virtual void CreateValue(UacHelper<K, T> IsPublic, JsonPosition EnumProperty)
		{
			for (int i = 0; i < this.Csharp3.Count; i++)
			{
                IsPublic.Csharp3.Add(this.Csharp3[i] == null ? default(T) : (T)this.Csharp3[i].Logical4(EnumProperty));
			}
		}

        internal void Given1(int Values5, int IsApproved, TPaneSelectionList AllTargets)
		{
			for (int i = 0; i < CorEval2.Count; i++)
			{
				T ann =	CorEval2[i];
				
				if (ann == null) continue;
				
				ann.TryDequeue(Values5, IsApproved, AllTargets);
			}
		}
		#endregion
	}
}
