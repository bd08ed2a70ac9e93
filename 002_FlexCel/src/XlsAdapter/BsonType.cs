/*
 * Keeps a list of InMemoryCache records together with one cell range and handles them as a group.
 * ReadFixedArg copies the group, OnRowDeleting writes the range data first and then each record in
 * list order, and AddToBounds sums the sizes of those same parts. OpenAsync fills in whichever of
 * the three record kinds, read from EmSize, are missing.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BsonType
    {
        private List<InMemoryCache> lst;
        internal TXlsCellRange IndentStack;

        internal BsonType(TXlsCellRange range)
        {
            lst = new List<InMemoryCache>();
            IndentStack = range;
        }

        internal void MakeLevelsAuto(InMemoryCache rec)
        {
            this.lst.Add(rec);
        }

        internal BsonType ReadFixedArg(TwoSettings value)
        {
            // A null range becomes a new empty range in the copy; otherwise the range is cloned
            // rather than shared.
            BsonType result = new BsonType(IndentStack == null ? new TXlsCellRange() : (TXlsCellRange)IndentStack.Clone());

            foreach (InMemoryCache item in this.lst)
            {
                result.lst.Add((InMemoryCache)ThreadIDHelper.UrlEncodeChar(item, value));
            }

            return result;
        }

        internal void OnRowDeleting(XrdElement stream, UnCheckedExpr saveData)
        {
            Generics.ApplyPaging(stream, saveData, IndentStack);

            for (int i = 0; i < this.lst.Count; i++) this.lst[i].TestMinKey(stream, saveData, 0);
        }

        internal long AddToBounds()
        {
            long result = Generics.CommandName;
            for (int i = 0; i < lst.Count; i++)
            {
                result += this.lst[i].InitMainMenu();
            }

            return result;
        }

        internal void OpenAsync()
        {
            if (IndentStack == null) IndentStack = new TXlsCellRange();
            // Only lists with fewer than three records are filled. For example, a list whose
            // single record has EmSize 2 gets new records of kinds 1 and 3, and EmSize values
            // outside 1 to 3 are ignored.
            if (this.lst.Count >= 3) return;

            bool[] dummy = new bool[3];
            for (int i = 0; i < this.lst.Count; i++)
            {
                int j = (int)this.lst[i].EmSize - 1;
                if (j >= 0 && j < dummy.Length) dummy[j] = true;
            }

            for (int i = 0; i < dummy.Length; i++)
            {
                if (!dummy[i]) this.lst.Add(new InMemoryCache((PropertyMethod)(i + 1)));

            }
        }

        internal void OnParsed(int CompiledPath)
        {
            for (int i = 0; i < this.lst.Count; i++)
            {
                this.lst[i].MakeTypedRef(CompiledPath - 1);
            }
        }
    }
}
