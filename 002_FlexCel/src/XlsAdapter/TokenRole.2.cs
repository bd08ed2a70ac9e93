/*
 * Abstract base for a node that owns a list of Scanline children and an optional array of PanTool
 * entries. GetTokenSecret captures the entries from a StreamAcl. CouldBeJson then writes them and
 * every child through a HorzJoinRec. TestInstances clones the node through the subclass's
 * IsUnsigned.
 */
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
    internal abstract class TokenRole<T> where T:Scanline
    {
        /// <summary>
        /// Stays null until GetTokenSecret runs; while it is null, CouldBeJson writes nothing at
        /// all.
        /// </summary>
        private PanTool[] Lpart;
        protected List<T> Writable;


        internal abstract long Databases { get; }
        
        internal abstract TokenRole<T> IsUnsigned();

        protected TokenRole()
        {
            Writable = new List<T>();
        }

		protected void GetTokenSecret(StreamAcl IconFile, bool ServicePath)
        {
			List<PanTool> v = new List<PanTool>();
            // When ServicePath is true, a fixed entry is placed first, ahead of the copied ones.
            if (ServicePath) v.Add(new PanTool("", "invalid", "true", ""));
            PanTool[] i = IconFile.GetSecondaries();
            foreach (PanTool a in i)
            {
                // Skips id, invalid and the two refresh names; the refresh names are written only
                // from the OriginalEvent flag in CouldBeJson, so keeping them here could write
                // them twice.
                if (a.RxNull != "id" && a.RxNull != "invalid" && a.RxNull != "refreshOnLoad" && a.RxNull != "upgradeOnRefresh") v.Add(a);
            }
            Lpart = v.ToArray();
        }

        internal void CouldBeJson(HorzJoinRec InvalidDSig, string Value4, bool OriginalEvent)
        {
            if (Lpart == null) return;
            InvalidDSig.MergeDoc(Value4, true);

            foreach (PanTool t in Lpart)
            {
                // Entries in the XML namespace-declaration namespace are not rewritten.
                if (t.GacEntries == "http://www.w3.org/2000/xmlns/") {continue;}
                switch (t.RxNull)
                {
                    // cacheId is taken from the current Databases value rather than the stored
                    // entry, so it reflects the node at write time.
                    case "cacheId":
                        InvalidDSig.EndComment("cacheId", Databases);
                        break;
                    default:
                        InvalidDSig.IsVarArg(t.PrefixText, t.GacEntries, t.RxNull, t.BlobsElement);
                        break;
                }
            }
            if (OriginalEvent)
            {
                InvalidDSig.SelectMedia("refreshOnLoad", true);
                InvalidDSig.SelectMedia("upgradeOnRefresh", true);
            }

            // Children are written after all entries and before the final RegisterRef call.
            foreach (T v in Writable) v.CreateWithName(InvalidDSig);
            InvalidDSig.RegisterRef();
        }

        internal void AppendResults(FlexCel.Core.TXlsCellRange Following, int CanSet, int ContinueToken, DomainBase IsEndElement)
        {
            for (int a = 0; a < Writable.Count; a++)
            {
                T s = Writable[a];
                // Reached from HealthDTO.ConnectAsync; null children are skipped.
                if ((object)s != null) s.SetAccept(Following, CanSet, ContinueToken, IsEndElement);
            }
        }

        internal void TurnOffLogging(FlexCel.Core.TXlsCellRange Remaining, int SomeInt, int IndentChar, DomainBase ConsumedData)
        {
            for (int a = 0; a < Writable.Count; a++)
            {
                T s = Writable[a];
                if ((object)s != null) s.OnLostFocus(Remaining, SomeInt, IndentChar, ConsumedData);
            }
        }

        internal void OnScrollChange(int SavePalette, int ReadWriteProp, HomeInputModel TypeElements)
        {
            for (int a = 0; a < Writable.Count; a++)
            {
                T s = Writable[a];
                if ((object)s != null) s.StepRange(SavePalette, ReadWriteProp, TypeElements);
            }
        }

        internal virtual TokenRole<T> TestInstances(DomainBase CanSplit)
        {
            TokenRole<T> dup = IsUnsigned();
            for (int a = 0; a < Writable.Count; a++)
            {
                T i = Writable[a];
                // Null children are dropped, so the clone's list can be shorter, unlike
                // HealthDTO.AddUnderscores, which keeps null slots.
                if ((object)i != null) dup.Writable.Add((T) (object) FloatAuto.GetItem(i, CanSplit));
            }
            if (Lpart != null)
            {
                // A new array holding the same PanTool references: the clone shares the entry
                // objects but not the array.
                dup.Lpart = new PanTool[Lpart.Length];
                for (int a = 0; a < Lpart.Length; a++)
                {
                    dup.Lpart[a] = Lpart[a];
                }
            }
            
            return dup;
        }
    }
    
}
