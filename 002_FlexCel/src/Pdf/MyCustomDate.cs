#if (WPF)
#endif
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class MyCustomDate
    {
        internal ushort EndValue;
        internal ushort DoUntil;
        internal GenderEncoder[] ReadInsights;

        #region Private Methods

        public void AddService(int IsLast)
        {
            ReadInsights = new GenderEncoder[IsLast];
        }

        public void CtorNullType(int MisfireTime, GenderEncoder AsBsonMaxKey)
        {
            ReadInsights[MisfireTime] = AsBsonMaxKey;
        }

        public bool DownloadText(bool IsStruct)
        {
            return IsStruct && this.EndValue == 8;
        }

        #endregion
    }
}
