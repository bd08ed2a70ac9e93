/*
 * Abstract base for a group that remembers the attributes of the element it was read from and owns
 * a list of child items. SplitScopes captures those attributes while loading. TestRollback writes
 * the element back with them, followed by each child. The save, load and shift methods forward to
 * the children, and OnClosing copies the whole group through the subclass factory IsJsonType.
 */
using System.Collections.Generic;

using System.Xml.Schema;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;
	
	internal abstract class Log4NetLogger<T> where T: CSDemo
	{
		/// <summary>
		/// Stays null until SplitScopes runs; while it is null, TestRollback writes nothing at all,
		/// children included.
		/// </summary>
		AttrRegRel[] TargetResult;
		protected List<T> Framesize;

		internal abstract long Mimetypes { get; }
		internal abstract Log4NetLogger<T> IsJsonType();

		protected Log4NetLogger()
		{
			Framesize = new List<T>();
		}

		/// <summary>
		/// Keeps all attributes except id, invalid, refreshOnLoad and upgradeOnRefresh; with
		/// Backend set, invalid="true" is placed first instead, so a loaded invalid value is never
		/// kept.
		/// </summary>
		protected void SplitScopes(SsaVariable Column1, bool Backend)
		{
			List<AttrRegRel> attributes = new List<AttrRegRel>();
			if (Backend) attributes.Add(new AttrRegRel("", "invalid", "true", ""));

			foreach (AttrRegRel a in Column1.SpecTestSub())
			{
				if (a.TopLeftOffset != "id" && 
					a.TopLeftOffset != "invalid" &&
					a.TopLeftOffset != "refreshOnLoad" &&
					a.TopLeftOffset != "upgradeOnRefresh")
					attributes.Add(a);
			}
			TargetResult = attributes.ToArray();
		}

		internal void TestRollback(ReturnSym TypeOfParsing, string NumberOfFiles, bool TestProperty1)
		{
			if (TargetResult == null) return;
			TypeOfParsing.Display(NumberOfFiles, true);

			foreach (AttrRegRel ar in TargetResult)
			{
				// Namespace declarations are skipped, and cacheId is written from Mimetypes rather
				// than from the loaded value.
				if (ar.ListBox != "http://www.w3.org/2000/xmlns/")
				{
					if (ar.TopLeftOffset == "cacheId")
						TypeOfParsing.IsFloat("cacheId", Mimetypes);
					else
						TypeOfParsing.HasView(ar.BoxedTrue, ar.ListBox, ar.TopLeftOffset, ar.StartValue);
				}
			}

			// SplitScopes dropped the loaded refreshOnLoad and upgradeOnRefresh, so they appear
			// only when this flag asks for them.
			if (TestProperty1)
			{
				TypeOfParsing.TryHandleRedo("refreshOnLoad", true);
				TypeOfParsing.TryHandleRedo("upgradeOnRefresh", true);
			}
			// Children are written after the attributes and before Uninstall.
			foreach (T cg in Framesize)
			{
				cg.EvalAssign(TypeOfParsing);
			}

			TypeOfParsing.Uninstall();
		}

        #region Save
        internal void TestNames(TXlsCellRange IsValidCss, int HasBeenSet, int CursorPosition, EmitContext DocumentLength)
        {
            for (int i = 0; i < Framesize.Count; i++)
            {
                T cg = Framesize[i];
                if (cg != null) cg.GetMeanColor(IsValidCss, HasBeenSet, CursorPosition, DocumentLength);
            }
        }
        #endregion

        #region Load
        internal void SetConstructor(TXlsCellRange AStringArray, int StartCalled, int PublicProperty, EmitContext ParentControl)
        {
            for (int i = 0; i < Framesize.Count; i++)
            {
                T cg = Framesize[i];
                if (cg != null) cg.GetSignature(AStringArray, StartCalled, PublicProperty, ParentControl);
            }
        }
        #endregion

		#region Save/Load Row and Cell shifting
        internal void BoolConst(int TokenEndpoint, int HasFiles, ChunkedCons IsSharedKey)
		{
            for (int i = 0; i < Framesize.Count; i++)
			{
                T cg = Framesize[i];
                if (cg != null) cg.BuildTextMap(TokenEndpoint, HasFiles, IsSharedKey);
			}

		}
		#endregion


        /// <summary>
        /// Unlike InventoryItem.InsertChild, this drops null children from the copy instead of
        /// keeping them. Each child is copied through SqlColumn.GetRawResponse, and the copy gets a
        /// new attribute array holding the same entries.
        /// </summary>
        internal virtual Log4NetLogger<T> OnClosing(EmitContext SmallInteger)
        {
            Log4NetLogger<T> res = IsJsonType();

            for (int i = 0; i < Framesize.Count; i++)
            {
                T cg = Framesize[i];
                if (cg != null) res.Framesize.Add((T)SqlColumn.GetRawResponse(cg, SmallInteger));
            }

            if (TargetResult != null)
            {
                res.TargetResult = new AttrRegRel[TargetResult.Length];
                for (int i = 0; i < TargetResult.Length; i++)
                {
                    res.TargetResult[i] = TargetResult[i];
                }
            }

            return res;
        }
    }
}
