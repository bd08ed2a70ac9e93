/*
 * Holds MethodPattern entries that ReadBlob creates afresh. FindColumn returns the UInt16 list of
 * the first entry whose FileType equals the given BsonElement. It returns null when no entry
 * matches or ReadBlob has not run, since Uppercase is zero then.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    #endregion

    #region Class StatusList

    internal class StatusList
    {
        private MethodPattern[] TextView;
        public int Uppercase
        {
            get
            {
                return TextView == null ? 0 : TextView.Length;
            }
        }


        internal void ReadBlob(int BodyEnd)
        {
            TextView = new MethodPattern[BodyEnd];
            for (int i = 0; i < BodyEnd; i++) TextView[i] = new MethodPattern();
        }

        public MethodPattern this[int GlobalReadLock] { get { return TextView[GlobalReadLock]; } }

        public UInt16[] FindColumn(BsonElement IsStartTag)
        {
            for (int i = 0; i < Uppercase; i++)
            {
                if (TextView[i].FileType == (uint)IsStartTag) return TextView[i].Unidentified;
            }
            return null;
        }
    }
    #endregion
}
