/*
 * Holds a fixed array of ReadEventsBody entries. InvokeMember must create them before the indexer
 * is used, and calling it again replaces every entry.
 */
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    internal class StatsContainer
    {
        private ReadEventsBody[] data;

        internal void InvokeMember(int i)
        {
            data = new ReadEventsBody[i];

            for (int j = 0; j < data.Length; j++)
                data[j] = new ReadEventsBody();
        }

        public ReadEventsBody this[int index]
        {
            get {return data[index];}
        }


    }
}
