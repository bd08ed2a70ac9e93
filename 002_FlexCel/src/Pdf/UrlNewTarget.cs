/*
 * Drives lookups over a DbiHeader. For each key the header supplies, SimpleService yields a list
 * of indices into the ValueConverter, and each indexed entry's subtables are tried at every
 * position of a pass over the header. ObjMethod calls ClearImpl and picks one of two pass styles
 * per entry from SomeAction(true), while ScopedCulture always uses the ResetNotebook pass and
 * calls OutputTypes. DiskIo's defaults return false for both calls, which callers read as no match
 * before moving to the next subtable.
 */
namespace FlexCel.Pdf
{
    internal abstract class UrlNewTarget
    {
        public NotHandled DirectoryName = new NotHandled();
        public SimpleService ValuesSet = new SimpleService();
        public ValueConverter CacheLock = new ValueConverter();
    }
    internal class ObjMethod : UrlNewTarget
    {
        internal void PerformCut(DbiHeader EpochId, VenueResponse RequestCount)
        {
            SortTypeFlag[] seqCtrs = EpochId.UseExplict;
            // A header that supplies no keys is left untouched.
            if (seqCtrs == null || seqCtrs.Length == 0) return;

            for (int i = 0; i < seqCtrs.Length; i++)
            {
                ushort[] ctrs = ValuesSet.GetExpression(seqCtrs[i]);
                if (ctrs == null) continue;
                for (int j = 0; j < ctrs.Length; j++)
                {
                    ToolEventArgs c = CacheLock[ctrs[j]];
                    // SomeAction(true) chooses which of the header's two iteration sequences runs
                    // for this entry. Each full pass finishes before the next index in ctrs is
                    // taken, so the order of ctrs is the order in which the passes run.
                    if (c.SomeAction(true))
                    {
                        for (EpochId.IsValueClass(); EpochId.AskForName(); EpochId.CreateOutput())
                            for (int k = 0; k < c.FdFamORAssem.Length; k++)
                            {
                                // Depth starts at 0 at this top level. The first subtable that
                                // returns true ends the work at this position.
                                if (c.FdFamORAssem[k] != null && c.FdFamORAssem[k].ClearImpl(EpochId, CacheLock, 0, RequestCount, c.MovedToPath)) break;
                            }
                    }
                    else
                    {
                        for (EpochId.ResetNotebook(); EpochId.GetIntensity(); EpochId.ParseEquals())
                            for (int k = 0; k < c.FdFamORAssem.Length; k++)
                            {
                                if (c.FdFamORAssem[k] != null && c.FdFamORAssem[k].ClearImpl(EpochId, CacheLock, 0, RequestCount, c.MovedToPath)) break;
                            }
                    }
                }
            }
        }
    }

    internal class ScopedCulture : UrlNewTarget
    {
        internal void FieldTests(DbiHeader QueueId, int[] SourceProjects, int SecondOne, VenueResponse LogOnProvider)
        {
            SortTypeFlag[] seqCtrs = QueueId.RememberMe;
            if (seqCtrs == null || seqCtrs.Length == 0) return;

            for (int i = 0; i < seqCtrs.Length; i++)
            {
                ushort[] ctrs = ValuesSet.GetExpression(seqCtrs[i]);
                if (ctrs == null) continue;
                for (int j = 0; j < ctrs.Length; j++)
                {
                    // The entry is fetched again at each position, but its index is fixed, so it
                    // is the same entry throughout the pass.
                    for (QueueId.ResetNotebook(); QueueId.GetIntensity(); QueueId.ParseEquals())
                    {
                        ToolEventArgs c = CacheLock[ctrs[j]];
                        for (int k = 0; k < c.FdFamORAssem.Length; k++)
                        {
                            if (c.FdFamORAssem[k] != null && c.FdFamORAssem[k].OutputTypes(QueueId, CacheLock, 0, SourceProjects, SecondOne, LogOnProvider, c.MovedToPath)) break;
                        }
                    }
                }
            }
        }
    }

    internal class SimpleService
    {
        private TCoverageFormat1[] StringCache;
        /// <summary>
        /// Stays 0 until WithTotalCount sizes the table.
        /// </summary>
        public int CalendarBase { get { return (StringCache == null) ? 0 : StringCache.Length; } }
        internal void WithTotalCount(int VerifyMD5)
        {
            StringCache = new TCoverageFormat1[VerifyMD5];
            for (int i = 0; i < VerifyMD5; i++)
            {
                StringCache[i] = new TCoverageFormat1();
            }
        }
        public TCoverageFormat1 this[int OtherValue] { get { return StringCache[OtherValue]; } }
        /// <summary>
        /// Linear search in which the first entry whose DumpResponse equals the key wins. Null
        /// means no entry has that key.
        /// </summary>
        public ushort[] GetExpression(SortTypeFlag Resident)
        {
            for (int i = 0; i < CalendarBase; i++)
            {
                if (StringCache[i].DumpResponse == (uint)Resident) return StringCache[i].FtrCtr;
            }
            return null;
        }
    }

    internal class ValueConverter 
    {
        private ToolEventArgs[] MainTryCatch;

        public void MarkTaskTest(int SpaRoom6)
        {
            MainTryCatch = new ToolEventArgs[SpaRoom6];
            for (int i = 0; i < SpaRoom6; i++)
            {
                MainTryCatch[i] = new ToolEventArgs();
            }
        }
        /// <summary>
        /// Stays 0 until MarkTaskTest runs. MyObject uses it to skip nested indices that are out of
        /// range.
        /// </summary>
        public int Mapped3 { get { return MainTryCatch == null ? 0 : MainTryCatch.Length; } }
        public ToolEventArgs this[int Beaker] { get { return MainTryCatch[Beaker]; } }
    }

    internal abstract class DiskIo
    {
        /// <summary>
        /// Maximum nesting depth that MyObject enforces.
        /// </summary>
        public const int HasSetter = 100;
        /// <summary>
        /// Both defaults return false, which callers treat as no match, so a subclass overrides
        /// only the calls it supports.
        /// </summary>
        public virtual bool ClearImpl(DbiHeader ConnectFailure, ValueConverter EndDateTime, int RootClass, VenueResponse QueryOperators, ushort CausedBy)
        {
            return false;
        }

        public virtual bool OutputTypes(DbiHeader AlwaysVisible, ValueConverter ArrowVisible, int DefaultAccents, int[] IsValidCss, int InPath, VenueResponse MaxRecursions, ushort Targets)
        {
            return false;
        }
    }
}
