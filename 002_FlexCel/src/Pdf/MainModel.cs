/*
 * Builds PDF structure tags for table rows and tables. Rows are grouped into tables of at most
 * VECTOR rows, each row tag lists the content ids recorded for it, and each table tag lists its
 * row tags. PutValue collects ranges per row before ParseScopeSet emits everything through an
 * IPdfTagger.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class MainModel
    {
        public readonly int EqualsArray;
        public readonly int UnlockedValue;
        public readonly int LastUpdated;
        public readonly int VECTOR;
        private List<ListItemFields>[] Minimize;

        public MainModel(int InvalidUri, int IsInternalCall, int Shutdown, int ArchiveEvery, bool AutoScroll)
        {
            EqualsArray = InvalidUri;
            UnlockedValue = IsInternalCall;
            LastUpdated = Shutdown;
            Minimize = new List<ListItemFields>[ArchiveEvery];
            VECTOR = WriteTables(AutoScroll);
        }

        internal void ParseScopeSet(int UseRegexText, IPdfTagger FieldProps)
        {
            int Local_trs = SetSortMode();
            for (int Local_tr = 0; Local_tr < Local_trs; Local_tr++)
            {
                // Example: with VECTOR 8000, row 8005 gets tag id LastUpdated + 8005 and parent
                // EqualsArray + 1, the second table; rows with no recorded ranges get no children.
                FieldProps.AddStructTag(LastUpdated + Local_tr, EqualsArray + Local_tr / VECTOR, InvertCase(Local_tr), "TR", null);
            }

            for (int Local_table = 0; Local_table < UnlockedValue; Local_table++)
            {
                FieldProps.AddStructTag(EqualsArray + Local_table, UseRegexText, ConvertToAst(Local_trs, Local_table), "Table", null);
            }
        }

        private int SetSortMode()
        {
            return Minimize.Length;
        }

        private IEnumerable<int> InvertCase(int InputBindings)
        {
            List<ListItemFields> Local_rngs = Minimize[InputBindings];
            if (Local_rngs == null) yield break;

            foreach (ListItemFields Local_rng in Local_rngs)
            {
                for (int Local_i = 0; Local_i < Local_rng.Configurators; Local_i++)
                    yield return Local_rng.OffParent + Local_i;
            }
        }

       private IEnumerable<int> ConvertToAst(int IndexFilePath, int ByStreams)
		{
		
			// Example: with VECTOR 8000 and 20000 rows, table 2 would end at 24000, which is
			// clipped to 20000, so it covers rows 16000 to 19999.
			int Local_xMaxRow = (ByStreams + 1) * VECTOR;
            if (Local_xMaxRow > IndexFilePath) Local_xMaxRow = IndexFilePath;

			for (int Local_i = ByStreams * VECTOR; Local_i < Local_xMaxRow; Local_i++)
				yield return LastUpdated + Local_i;
		}

        internal void PutValue(int StreamsToSend, int TypExpression, int EmployerIds)
        {
            // TypExpression is a 1-based row number; the row's list is created on first use.
            if (Minimize[TypExpression - 1] == null) Minimize[TypExpression - 1] = new List<ListItemFields>();
            Minimize[TypExpression - 1].Add(new ListItemFields(StreamsToSend, EmployerIds));
        }

        internal static int WriteTables(bool ExternAlias)
        {
            // Without the flag a single table holds every row, since row / int.MaxValue is always
            // 0.
            if (ExternAlias) return 8000;
            return int.MaxValue;
        }
    }
}
