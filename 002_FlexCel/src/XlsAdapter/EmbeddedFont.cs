/*
 * Declares a plain HexFixture subclass and a derived one that reads a count and then that many
 * fixed-size entries from a HexFixture. Each entry is decoded into a LeafCmplx80 and handed to a
 * SampleEnum.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal class PTableHeader: HexFixture
    {
        internal PTableHeader(int SpriteList, byte[] ShowLogo, BindingInit NavigatePage)
            :base(SpriteList, ShowLogo, NavigatePage)
        {
        }
    }


    #region Classes
    internal class AssocFn: PTableHeader
    {
        internal AssocFn(int Privacy, byte[] ContextColumn, BindingInit IsCompound)
            :base(Privacy, ContextColumn, IsCompound)
        {
        }

        internal void LeftShift(HexFixture ILStart, SampleEnum Sensors)
        {
            int position = 0;
            HexFixture current = ILStart;
            byte[] countData = new byte[2];
            // ToXmlDocument fills the buffer and advances current and position by reference, so
            // each later read continues where the previous one stopped.
            BaseEntity.ToXmlDocument(ref current, ref position, countData);

            // One buffer is reused for every entry, so each entry is decoded from it before the
            // next read overwrites it.
            byte[] entryData = new byte[SettingsObject.ModifierTokens];
            // The count is the two bytes read as an unsigned 16-bit value. A count of zero reads
            // no entries.
            for (int i = 0; i < BitConverter.ToUInt16(countData, 0); i++)
            {
                LeafCmplx80 entry = new LeafCmplx80();
                BaseEntity.ToXmlDocument(ref current, ref position, entryData);
                entry.NumberConst(entryData, false);
                Sensors.WriteToTargets(entry);
            }
        }
    }
    #endregion
}
