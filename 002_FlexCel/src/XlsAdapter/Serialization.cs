/*
 * Keeps lists of items and passes notifications and XML output through them. AtomController holds
 * DateTimeUtils items and forwards three notifications, each taking a cell range and integers, to
 * every non-null item. Each item then forwards the notification to its own non-null children.
 * DateTimeUtils also keeps stored entries, which MarkErrorLines fills and GetContexts writes out
 * along with the children. Both classes copy themselves item by item through TryGetMember.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class AtomController<K, T> where K : WriteFn where T : DateTimeUtils<K>
    {
        internal AtomController()
        {
            #region ' Instance variables/constructor '

            ServerInfo = new List<T>();

            #endregion ' Instance variables/constructor '
        }

        /// <summary>
        /// Desription exposes this same list, so callers that add to it change what the forwarding
        /// loops visit.
        /// </summary>
        private List<T> ServerInfo;

        #region ' Public methods '

        internal List<T> Desription { get { return ServerInfo; } }

        internal void BeginingOfLine(TXlsCellRange Employer, int IsUnpausing, int WriteCount3, PersonRaw IsRejected)
        {
            int lMax = Desription.Count;
            // The count is read once before the loop, so items appended during the loop are not
            // visited.
            for (int i = 0; i < lMax; i++)
            {
                T item = Desription[i];
                if (item != null)
                {
                    item.GetSplitValues(Employer, IsUnpausing, WriteCount3, IsRejected);
                }

            }
        }

        internal void StartedOn(TXlsCellRange TileHeight, int SourceVersion, int LowerDashes, PersonRaw ConfigManager)
        {
            int lMax = Desription.Count;
            for (int i = 0; i < lMax; i++)
            {
                T item = Desription[i];
                if (item != null) item.GetLines1(TileHeight, SourceVersion, LowerDashes, ConfigManager);
            }
        }

        /// <summary>
        /// Appends a copy of every item to the target list without clearing it first, so copying
        /// into a non-empty controller keeps its existing items. A null entry is copied as null.
        /// </summary>
        internal virtual void Returns(AtomController<K, T> IsFooBarred, PersonRaw VarianceToken)
        {
            int Max = ServerInfo.Count;
            for (int i = 0; i < Max; i++)
            {
                IsFooBarred.ServerInfo.Add(ServerInfo[i] == null ? default(T) : (T)ServerInfo[i].TryGetMember(VarianceToken));
            }
        }

        internal void ParseVersion(int FormIndex, int UpdatedTime, HueFixture SelectionEnd)
        {
            int lMax = Desription.Count;
            for (int i = 0; i < lMax; i++)
            {
                T item = Desription[i];
                if (item != null) item.ScanChildren(FormIndex, UpdatedTime, SelectionEnd);
            }
        }

        #endregion // Public Methods
    }


    internal abstract class DateTimeUtils<T> where T : WriteFn
    {
    #region ' Instance variables/constructor '

    /// <summary>
    /// Stored entries to write out. While this is null, GetContexts writes nothing; only
    /// MarkErrorLines and TryGetMember set it.
    /// </summary>
    PdbSlot[] ReturnCode;


        protected DateTimeUtils()
        {
            RxObject = new List<T>();
        }

    #endregion // Instance variables/constructor

    #region ' Public Methods '

    protected List<T> RxObject;

    /// <summary>
    /// Creates an empty instance of the concrete type, which TryGetMember fills to produce a copy.
    /// </summary>
    internal abstract DateTimeUtils<T> FindIdMember();

    /// <summary>
    /// Value written for a cacheId entry in place of the stored one.
    /// </summary>
    internal abstract long LongPrimitive {get;}

    internal void GetContexts(DtoBase BaseAdress, string ColonToken, bool ExceptionCode)
    {
        // The early return skips every write, including the MapVirtualKey call and the children.
        if (ReturnCode == null) return;
        BaseAdress.MapVirtualKey(ColonToken, true);

        foreach (PdbSlot md in ReturnCode)
        {
            // Entries in the XML namespace-declaration namespace are skipped.
            if (md.RsaSha1 == "http://www.w3.org/2000/xmlns/")
                continue;

            // cacheId is always written from LongPrimitive, never from the stored entry's value.
            if (md.MarkerPen == "cacheId")
            {
                BaseAdress.LoadXshd("cacheId", LongPrimitive);
            }
            else
            {
                BaseAdress.SetIdGenerator(md.UIntLogTable, md.RsaSha1, md.MarkerPen, md.Minfos);
            }

        }
        // MarkErrorLines filters these two flags out, so they are written only when requested
        // here.
        if (ExceptionCode)
        {
            BaseAdress.PreserveTag("refreshOnLoad", true);
            BaseAdress.PreserveTag("upgradeOnRefresh", true);
        }

        // Children are written after the entries and before the final GetSqlDbType call.
        foreach (T item in RxObject)
            item.MembersMatch(BaseAdress);

        BaseAdress.GetSqlDbType();
    }

    internal void GetSplitValues(TXlsCellRange ScrolledWindow, int TimeLocked, int PathResolver, PersonRaw EndpointFilter)
    {
        int lMax = RxObject.Count;
        for (int i = 0; i < lMax; i++)
        {
            T item = RxObject[i];
            if (item != null)
            {
                item.FromBgra(ScrolledWindow, TimeLocked, PathResolver, EndpointFilter);
            }
        }
    }

    internal void GetLines1(TXlsCellRange IsSentinel, int IsResuming, int SourceTypes, PersonRaw OnSerialized)
    {
        int lMax = RxObject.Count;
        for (int i = 0; i < lMax; i++)
        {
            T item = RxObject[i];
            if (item != null) item.VisitNamedNode(IsSentinel, IsResuming, SourceTypes, OnSerialized);
        }
    }

    internal void ScanChildren(int SiteUrl, int Relation, HueFixture LogOutput)
    {
        int lMax = RxObject.Count;
        for (int i = 0; i < lMax; i++)
        {
            T item = RxObject[i];
            if (item != null)  item.GetEvents(SiteUrl, Relation, LogOutput);
        }
    }

    /// <summary>
    /// Rebuilds ReturnCode from the entries of ValuePlusOne and drops id, invalid, refreshOnLoad
    /// and upgradeOnRefresh. When DefaultCreator is set, invalid comes back first with the value
    /// true. The result is non-null even when empty, so a later GetContexts call will write.
    /// </summary>
    protected void MarkErrorLines(HelpActions ValuePlusOne, bool DefaultCreator)
    {
        List<PdbSlot> lMdList = new List<PdbSlot>();
        if (DefaultCreator) lMdList.Add(new PdbSlot(String.Empty, "invalid", "true", string.Empty));


        PdbSlot[] arr = ValuePlusOne.AddProfileArgs();
        foreach (PdbSlot md in arr)
        {
            if (md.MarkerPen != "id" && md.MarkerPen != "invalid" && md.MarkerPen != "refreshOnLoad" && md.MarkerPen != "upgradeOnRefresh")
                lMdList.Add(md);
        }

        ReturnCode = lMdList.ToArray();
        
    }

    internal virtual DateTimeUtils<T> TryGetMember(PersonRaw IsZeroInteger)
    {
        DateTimeUtils<T> Result = FindIdMember();

        int lMax = RxObject.Count;
        for (int i = 0; i < lMax; i++)
        {
            T item = RxObject[i];
            // Children are copied through BindingAuto.TryGetKeyInput, and null children are
            // dropped, whereas AtomController.Returns keeps nulls.
            if (item != null) Result.RxObject.Add((T)BindingAuto.TryGetKeyInput(item, IsZeroInteger));
        }

        if (ReturnCode != null)
        {
            // The copy gets its own array holding the same entries, and its ReturnCode stays null
            // when the source has none.
            Result.ReturnCode = new PdbSlot[ReturnCode.Length];
            for (int i = 0; i < ReturnCode.Length; i++) Result.ReturnCode[i] = ReturnCode [i];
        }

        return Result;
    }

    #endregion // Public Methods


    }
}
