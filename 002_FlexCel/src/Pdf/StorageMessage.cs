/*
 * Owns a FakePolicy array that ShowDialog fills with new instances. BuildResult finds the first
 * entry whose ShouldRecover equals the tag's numeric value and returns its NotExtended.
 */
using System;





namespace FlexCel.Pdf

{
    internal class StorageMessage

    {

        private FakePolicy[] Property1;

        /// <summary>
        /// 0 before ShowDialog is called.
        /// </summary>
        public int ReplaceMode  { get { return (Property1 == null ) ? 0: Property1.Length; } }

        internal void ShowDialog(int MemoSaveFail)
        {
            Property1 = new FakePolicy[MemoSaveFail];
            for (int i = 0; i < MemoSaveFail; i++)
            {
                Property1[i] = new FakePolicy();

            }
        }

        public FakePolicy this[int BodyString]
        {

            get

            {

                return Property1[BodyString];

            }

        }

        public UInt16[] BuildResult(WeirdType AnotherInt)
        {

            for (int i = 0; i < ReplaceMode; i++)

            {

                // Linear scan: with duplicates the first entry wins, and no match returns null.
                if (Property1[i].ShouldRecover == (uint)AnotherInt)

                {

                    return Property1[i].NotExtended;

                }

            }

            return null;

        }
    }

}
