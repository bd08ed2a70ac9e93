/*
 * Owns an array of MyCustomDate entries that TestSerializer replaces with NewStartTime fresh
 * instances. DoubleProperty reports 0 until that call, and the indexer throws before it or for an
 * index out of range.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TcpService
    {
        private MyCustomDate[] Jersey;

        #region Private Methods

        public void TestSerializer(int NewStartTime)
        {
            this.Jersey = new MyCustomDate[NewStartTime];
            for (int i = 0; i < NewStartTime; i++)
                this.Jersey[i] = new MyCustomDate();
        }

        #endregion

        public int DoubleProperty
        {
            get
            {
                if (Jersey == null) return 0;
                return Jersey.Length;
            }
        }

        public MyCustomDate this[int FlyWeight]
        {
            get { return Jersey[FlyWeight]; }
        }
    }
}
