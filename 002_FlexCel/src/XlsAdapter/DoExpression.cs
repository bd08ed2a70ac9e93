/*
 * Keeps a list of T children and a filtered set of entries taken from a LeafProc, then writes both
 * through a CachedResponse. AlreadyTracked must run before ReadBlobIndex for anything to be
 * written. Other methods forward a call to each non-null child, and InitializeNew copies through
 * SetFixture.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class DoExpression<T>
		where T : ConsoleLogger
	{
		Wrapper3[] ShowPins;
		protected List<T> ARGLIST;

		/// <summary>
		/// Written in place of any stored cacheId entry's value.
		/// </summary>
		internal abstract long ActualPolicies {get;}

		protected DoExpression()
		{
            ARGLIST = new List<T>();
		}

        protected void AlreadyTracked(LeafProc ReadState, bool PaddingRight)
        {
            List<Wrapper3> l = new List<Wrapper3>();
            // An invalid entry set to true goes first; any invalid entry read below is dropped, so
            // the list never holds two of them.
            if (PaddingRight)
            {
                l.Add(new Wrapper3("", "invalid", "true", ""));
            }

            Wrapper3[] TxCookie = ReadState.CopyDatabase();
            foreach (Wrapper3 o in TxCookie)
            {
                // refreshOnLoad and upgradeOnRefresh are dropped so ReadBlobIndex writes them only
                // from its flag.
                if (o.Incoming != "id" && o.Incoming != "invalid" && o.Incoming != "refreshOnLoad" && o.Incoming != "upgradeOnRefresh")
                {
                    l.Add(o);
                }
            }

            ShowPins = l.ToArray();
        }

        internal void ReadBlobIndex(CachedResponse IsPublicAPI, string OriginalXri, bool ValuePlusTwo)
        {
            // Returns before ParseNullText, so nothing is written when AlreadyTracked never ran.
            if (ShowPins == null) return;

            IsPublicAPI.ParseNullText(OriginalXri, true);
            foreach (Wrapper3 w in ShowPins)
            {
                // Entries in the xmlns namespace are skipped rather than written as ordinary
                // entries.
                if (w.REMOVE != "http://www.w3.org/2000/xmlns/")
                {
                    if (w.Incoming == "cacheId")
                    {
                        IsPublicAPI.DoNotLog("cacheId", ActualPolicies);
                    }
                    else
                    {
                        IsPublicAPI.AttachDragDrop(w.RedChannel, w.REMOVE, w.Incoming, w.LogicalTime);
                    }
                }
            }

            // These fixed entries follow the stored ones and precede the children and the closing
            // OnDeactivated call.
            if (ValuePlusTwo)
            {
                IsPublicAPI.PassesSource("refreshOnLoad", true);
                IsPublicAPI.PassesSource("upgradeOnRefresh", true);
            }


            foreach (T i in ARGLIST)
            {
                ConsoleLogger l = (ConsoleLogger)i;
                if (l != null) l.SessionCulture(IsPublicAPI);
            }

            IsPublicAPI.OnDeactivated();
        }

        internal void VisitAttribute(TXlsCellRange DBProvider, int HandlesClause, int BlogDate, EpochRecordDto CurrentHeader)
        {
            // Forwards to each child in list order, skipping nulls; NonJsonPartial and
            // AddConstraints do the same.
            for (int SourceObjectKey = 0; SourceObjectKey < ARGLIST.Count; SourceObjectKey++)
            {
                T TDszBind = ARGLIST[SourceObjectKey];
                if (TDszBind != null)  TDszBind.ParseFile(DBProvider, HandlesClause, BlogDate, CurrentHeader);
            }
        }

        internal void NonJsonPartial(TXlsCellRange AssetLinks, int CanTransform, int DefaultOffset, EpochRecordDto AsBsonDateTime)
        {
            for (int TemplateId = 0; TemplateId < ARGLIST.Count; TemplateId++)
            {
                T ServiceParameterBindingType = ARGLIST[TemplateId];
                if (ServiceParameterBindingType != null) ServiceParameterBindingType.CheckError(AssetLinks, CanTransform, DefaultOffset, AsBsonDateTime);
            }
        }

        internal void AddConstraints(int SwitchToken, int Deletetrigger, GsaslContext AllFolders)
        {
            for (int ExpiringFolders = 0; ExpiringFolders < ARGLIST.Count; ExpiringFolders++)
            {
                T TPacket = ARGLIST[ExpiringFolders];
                if (TPacket != null) TPacket.TranslateLast(SwitchToken, Deletetrigger, AllFolders);
            }
        }

        internal virtual DoExpression<T> InitializeNew(EpochRecordDto HttpPrefixes)
        {
            // SetFixture supplies an empty instance of the concrete subclass.
            DoExpression<T> v = SetFixture();

            //Create copy of inner stuff.
            for (int VersionUpdateState = 0; VersionUpdateState < ARGLIST.Count; VersionUpdateState++)
            {
                T TDszBind = ARGLIST[VersionUpdateState];
                // The casts go through object because the compiler does not convert between T and
                // TypeSpecTable directly; a child of another type throws InvalidCastException.
                // Nulls are dropped, so [a, null, b] copies to two items.
                if (TDszBind != null) v.ARGLIST.Add((T)(object)TypeSpecTable.ValidateSecond((TypeSpecTable)(object)TDszBind, HttpPrefixes));
            }

            //Create a copy of display policies
            if (ShowPins != null)
            {
                // A new array, so the copy never shares the array object with the source.
                v.ShowPins = new Wrapper3[ShowPins.Length];
                for (int q = 0; q < ShowPins.Length; q++)
                {
                    v.ShowPins[q] = ShowPins[q];
                }
            }

            return v;
        }

        internal abstract DoExpression<T> SetFixture();

	}
}
