/*
 * Provides bounds-checked offset arithmetic and copying across ComboBoxWidget buffers linked
 * through Delicious. CreateWindow shifts a stored 16-bit value and ContainsN shifts an int, each
 * by a delta, throwing the given XlsErr when the result leaves 0..limit. OpenFiles copies a byte
 * count that may span several linked buffers, updating the caller's buffer and position.
 * OpenQueryScope fills a whole array from index 0.
 */
using System;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal static class SelectClause
    {
        internal static void CreateWindow(byte[] DifferentProp, int Issuer, int SerializedType, int RangeValidator, XlsErr NewRangeStop)
        {
            int Temp = (checked(FlexCel.Core.LittleEndian.GetUInt16(DifferentProp, Issuer) + SerializedType));
            // Example: a stored 65530 plus 10 with limit 65535 gives 65540, which throws and is
            // reported as 65541 against 65536.
            if (Temp < 0 || Temp > RangeValidator) XlsMessages.ThrowException(NewRangeStop, checked(Temp + 1), checked(RangeValidator + 1));
            FlexCel.Core.LittleEndian.SetUInt16(DifferentProp, Issuer, checked((ushort)Temp));
        }
        internal static void ContainsN(ref int Column1, int DefaultLocator, int MenuIcon, XlsErr ResizeWithGrip)
        {
            long Temp = checked(Column1 + DefaultLocator);
            if (Temp < 0L || Temp > MenuIcon) XlsMessages.ThrowException(ResizeWithGrip, checked(Temp + 1L), checked(MenuIcon + 1));
            Column1 = checked((int)Temp);
        }
        internal static void OpenFiles(ref ComboBoxWidget Devices, ref int MinimumValue, byte[] FinallyToken, int AsGuid, int ImExplicit, EnableAll RegistrantName)
        {
            int TempDstIndex = AsGuid;
            int SrcRemaining = 0;

            // The body runs once even for a zero count, copying nothing and leaving the position
            // unchanged.
            do
            {
                SrcRemaining = checked(Devices.Levels - MinimumValue);
                if (SrcRemaining < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);

                // The current buffer is used up while bytes remain, so reading moves to the next
                // buffer at position 0.
                if (SrcRemaining == 0 && ImExplicit > 0) //Read next buffer
                {
                    MinimumValue = 0;
                    int currLen = Devices.MaxDepth;
                    Devices = Devices.Delicious;
                    // At the end of the chain, RegistrantName can supply another buffer. It must
                    // have the same MaxDepth, and when MaxDepth is 2150 its first 14 bytes are
                    // skipped.
                    if (Devices == null && RegistrantName != null)
                    {
                        Devices = RegistrantName.InactiveIf();
                        if (Devices == null || currLen != Devices.MaxDepth) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                        if (Devices.MaxDepth == 2150) MinimumValue = 14;
                    }
                    if (Devices == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                }

                SrcRemaining = checked(Devices.Levels - MinimumValue);
                // Copies only what this buffer holds. For example, with 10 bytes wanted and 4
                // left, it copies 4 and loops for the remaining 6.
                int ToCopy = Math.Min(ImExplicit, SrcRemaining);
                // A null destination only advances the read position, which skips ImExplicit
                // bytes.
                if (FinallyToken != null) Array.Copy(Devices.ConsumerId, MinimumValue, FinallyToken, TempDstIndex, ToCopy);
                MinimumValue = checked(MinimumValue + ToCopy);
                TempDstIndex = checked(TempDstIndex + ToCopy);
                ImExplicit = checked(ImExplicit - ToCopy);
            }
            while (ImExplicit > 0);
        }
        internal static void OpenQueryScope(ref ComboBoxWidget LastExpr, ref int OutputCache, byte[] PreviousPage)
        {
            OpenFiles(ref LastExpr, ref OutputCache, PreviousPage, 0, PreviousPage.Length, null);
        }
    }
}
