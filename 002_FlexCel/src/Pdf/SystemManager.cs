/*
 * Maps a ushort to a stored value by its offset from UnknownType. For example, with UnknownType 10
 * and three entries, 12 gives ContentMode[2], while 9 and 13 give 0.
 */
using System;

using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class SystemManager : ReactiveList

    {

        internal UInt16 UnknownType;
        internal ushort[] ContentMode;
        /// <summary>
        /// Must be called before GetIdentifier fills slots.
        /// </summary>
        internal void IsMaxima(int BuildLogger)
        {
            ContentMode = new UInt16[BuildLogger];
        }

        internal void GetIdentifier(int Policies, UInt16 KeysAsRegexs)
        {
            ContentMode[Policies] = KeysAsRegexs;
        }

        internal override UInt16 GetTableOk(UInt16 FileNames)
        {
            if (FileNames < UnknownType || FileNames - UnknownType >= ContentMode.Length) { return 0; }
            return ContentMode[FileNames - UnknownType];
        }


    }

}
