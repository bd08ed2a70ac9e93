/*
 * Keeps a list of controllers and forwards each calculation call to every non-null one, which
 * passes it on to its own items. Copying appends, to another list, one clone per non-null
 * controller made by that controller's TestBit.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;



namespace FlexCel.XlsAdapter
{
    internal class CV_VTS_desc<K, T> where K : XmlResponse where T : OneController<K>
	{
		#region Fields
		private List<T> SegCod;
		#endregion

		internal CV_VTS_desc()
		{
			SegCod = new List<T>();
		}

		/// <summary>
		/// Returns the live list, not a copy, so changes made by callers affect this instance.
		/// </summary>
		internal List<T> ItemBox
		{
			get
			{
				return SegCod;
			}
		}

		#region Calc Methods
		internal void GetBody(TXlsCellRange NullableInt, int ExprClassName, int RawImage, ParseMode EncodedValue)
		{
			for (int i = 0; i < ItemBox.Count; i++)
			{
				T Cmmn = ItemBox[i];
				if (Cmmn != null) Cmmn.TestSlaveOk(NullableInt, ExprClassName, RawImage, EncodedValue);
			}
		}

		internal void GetPoint(TXlsCellRange InPath, int FieldType, int IsFooBarred, ParseMode InsertMode)
		{
			for (int i = 0; i < ItemBox.Count; i++)
			{
				T Cmmn = ItemBox[i];
				if (Cmmn != null) Cmmn.TestGetIndexes(InPath, FieldType, IsFooBarred, InsertMode);
			}
		}

		internal void OnClosing(int SomeValuefff, int CompletionTime, IdType NewScreenshot)
        {
			for (int i = 0; i < ItemBox.Count; i++)
			{
				T Cmmn = ItemBox[i];
				if (Cmmn != null) Cmmn.LoadBaml(SomeValuefff, CompletionTime, NewScreenshot);
			}
		}
        #endregion

        /// <summary>
        /// Appends copies to WrappedNode, not replacing its contents. Each copy comes from TestBit,
        /// and null slots are skipped.
        /// </summary>
        internal virtual void TryFindParent(CV_VTS_desc<K, T> WrappedNode, ParseMode Counter1)
        {
            // Count is read before the loop. If WrappedNode is this same instance, items appended
            // during the loop are not visited again, so the copy stops after the original items.
            int Count = SegCod.Count;
            for (int i = 0; i < Count; i++)
            {
                if (SegCod[i] != null) WrappedNode.SegCod.Add((T)SegCod[i].TestBit(Counter1));
            }
        }
    }
}
