/*
 * Keeps a list of items of type T together with a captured set of extra attribute entries, and
 * passes operations on to the items. IsDerivedFrom must run first to capture the entries from a
 * ToplevelBlock; until it does, WithName writes nothing. WithName opens an element, writes the
 * captured entries with some of them replaced or skipped, has each item write itself, and closes
 * the element. ToHttpCall builds a copy on an empty instance that the subclass supplies through
 * GetLoggerTest.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    abstract class APersistentSet<T> where T: Flattening
    {
        /// <summary>
        /// Null until IsDerivedFrom runs; WithName treats null as nothing to write.
        /// </summary>
        private FeedReader[] ErrorOnInit;
        protected List<T> Matchers;

        /// <summary>
        /// Written in place of whatever value the captured cacheId entry held.
        /// </summary>
        internal abstract long ImageSource { get;}
        internal abstract APersistentSet<T> GetLoggerTest();
        
        protected APersistentSet()
        {
            Matchers = new List<T>();
        }

        /// <summary>
        /// Keeps every entry except id, invalid, refreshOnLoad and upgradeOnRefresh. So invalid
        /// comes back only through IsPassive, and the last two only through WithName's flag; e.g.
        /// entries id, cacheId, x leave cacheId, x.
        /// </summary>
        protected void IsDerivedFrom(ToplevelBlock _tuple, bool IsPassive)
        {
            List<FeedReader> autoList = new List<FeedReader>();

            if (IsPassive)
            {
                autoList.Add(new FeedReader("", "invalid", "true", ""));
            }

            foreach(FeedReader ri in _tuple.FillProperty())
            {
                if (ri.LockErr != "id" && ri.LockErr != "invalid" && ri.LockErr != "refreshOnLoad" && ri.LockErr != "upgradeOnRefresh") autoList.Add(ri);
            }

            ErrorOnInit = autoList.ToArray();
        }

        internal void WithName(LazyInit _tagProject, string sortm, bool verifyMemberPath)
        {
            // Returning here also skips the items, so a set that never captured entries writes no
            // element at all.
            if (ErrorOnInit == null) return;

            // The element opened here is closed by RemoveDocument at the end; the two calls must
            // stay paired.
            _tagProject.AddTypeDefs(sortm, true);

            foreach (FeedReader reconfirm_state in ErrorOnInit)
            {
                if (reconfirm_state.HandlePackage == "http://www.w3.org/2000/xmlns/") continue;
                if (reconfirm_state.LockErr == "cacheId")
                {
                    _tagProject.GetHandler("cacheId", ImageSource);
                    continue;
                }
                _tagProject.TestUpdateMD5(reconfirm_state.SourceBundle, reconfirm_state.HandlePackage, reconfirm_state.LockErr, reconfirm_state.MaxValue);
            }

            if (verifyMemberPath)
            {
                _tagProject.IsFatRange("refreshOnLoad", true);
                _tagProject.IsFatRange("upgradeOnRefresh", true);
            }

            // Items write after all entries, inside the same element.
            foreach (T item in Matchers)
            {
                item.ValidateXml(_tagProject);
            }

            _tagProject.RemoveDocument();
        }

        internal void TwoJoins(FlexCel.Core.TXlsCellRange _leftId, int _memberId, int PasswordTypeId,
            TwoSettings _errorflags)
        {
            for(int i = 0; i < Matchers.Count; i++)
            {
                T member = Matchers[i];
                if (member != null) member.TypeResult(_leftId, _memberId, PasswordTypeId, _errorflags);
            }
        }

        internal void MarshalParamTo(FlexCel.Core.TXlsCellRange interpId, int _elemtId, int _consumerTypeId,
            TwoSettings _UserToken)
        {
            for(int i = 0; i < Matchers.Count; i++)
            {
                T member = Matchers[i];
                if (member != null) member.ParseTimeSpan(interpId, _elemtId, _consumerTypeId, _UserToken);
            }
        }

        internal void MsgtryRef(string _keys, string _newName)
        {
            foreach (T SearchString in Matchers)
            {
                SearchString?.Directive(_keys, _newName);
            }
        }

        internal void FreezeInternal(int AliasTag, int parserId2, MainProgram ManuallyAdd)
        {
            foreach (T Matcher in Matchers)
            {
                Matcher?.SetMemberValue(AliasTag, parserId2,  ManuallyAdd);
            }
        }

        /// <summary>
        /// The copy holds a converted copy of each non-null item, so it can be shorter than the
        /// source. Each item must be a ThreadIDHelper at runtime, or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal virtual APersistentSet<T> ToHttpCall(TwoSettings ToolToUse)
        {
            APersistentSet<T> _owner = GetLoggerTest();

            foreach (T _nextStat in Matchers)
            {
                if (_nextStat != null) _owner.Matchers.Add((T)(object)ThreadIDHelper.UrlEncodeChar((ThreadIDHelper)(object)_nextStat, ToolToUse));
            }

            if (ErrorOnInit != null)
            {
                // A new array is made, so later changes to either set's array don't reach the
                // other.
                _owner.ErrorOnInit = new FeedReader[ErrorOnInit.Length];

                for (int i = 0; i < ErrorOnInit.Length; i++)
                {
                    _owner.ErrorOnInit[i] = ErrorOnInit[i];
                }
            }
            return _owner;
        }
    } 
}
