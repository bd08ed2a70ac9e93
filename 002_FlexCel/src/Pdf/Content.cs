/*
 * Static helpers that measure and split glyph runs: InsertOrMerge packs a glyph pair into a
 * kerning key, ToEnumerables reads a clamped width, ReadFileRecord sums widths plus kerning scaled
 * by 1000 over a size, and OnFrameEnter cuts text into runs at each kerned pair.
 */
using System;

namespace FlexCel.Pdf
{
    internal static class Content
    {
        /// <summary>
        /// Puts the previous glyph in the high bits and the current one in the low bits: (3, 5)
        /// gives 3*65536+5 = 196613, and the uint cast keeps only the low 32 bits.
        /// </summary>
        static public uint InsertOrMerge(long JobFactory, long Sub2ProperName)
        {
            return (uint)((JobFactory << 16) + Sub2ProperName);
        }

        /// <summary>
        /// Clamps the index into the array, so 10 on a four-entry array reads entry 3 and -2 reads
        /// entry 0; an empty array yields 0.
        /// </summary>
        static public double ToEnumerables(int ShadowSize, int[] Attendance)
        {
            if (ShadowSize >= Attendance.Length) ShadowSize = (int)Attendance.Length - 1;
            if (ShadowSize < 0) ShadowSize = 0;
            if (ShadowSize >= Attendance.Length) return 0;
            return Attendance[ShadowSize];
        }

        /// <summary>
        /// IsEndElement is read at every index of IsResolved, and kerning for a pair counts only
        /// when its second glyph is not flagged; with SomeString 2048, a width of 1024 adds 500.
        /// </summary>
        static public double ReadFileRecord(int[] IsResolved, int[] FieldOfView, EventReference AffectedEntity, double SomeString, bool[] IsEndElement)
        {
            double value = 0;
            if (IsResolved.Length <= 0) return value;

            int PreviousCodePoint = IsResolved[0];
            if (!IsEndElement[0])
                value += (ToEnumerables(PreviousCodePoint, FieldOfView) * 1000) / SomeString;
            for (int i = 1; i < IsResolved.Length; i++)
            {
                int CurrentCodePoint = IsResolved[i];
                double addValue = 0;
                uint kern = InsertOrMerge(PreviousCodePoint, CurrentCodePoint);

                if (AffectedEntity != null && AffectedEntity.ContainsKey(kern))
                {
                    addValue = (AffectedEntity[kern] * 1000) / SomeString;
                }
                if (!IsEndElement[i])
                    value += (ToEnumerables(CurrentCodePoint, FieldOfView) * 1000) / SomeString + addValue;
                PreviousCodePoint = CurrentCodePoint;
            }
            return value;
        }

        static public BsonArray[] OnFrameEnter(string PrivateBinPath, int[] HasDefault, EventReference AddComments, double Create)
        {
            if (HasDefault.Length <= 0) return new BsonArray[0];

            System.Collections.Generic.List<BsonArray> list = new System.Collections.Generic.List<BsonArray>();
            int PreviousAdvance = 0;
            int i0 = 1;
            int CumAdvance = 0;
            for (; i0 < HasDefault.Length; i0++)
            {
                // The key puts the previous glyph first and the current one second, as in
                // ReadFileRecord.
                uint kern = InsertOrMerge(HasDefault[i0 - 1], HasDefault[i0]);
                if (AddComments != null && AddComments.ContainsKey(kern))
                {
                    // Closes the run before the kerned glyph; the first run gets offset 0 and each
                    // later run gets the rounded kerning of the pair that opened it.
                    list.Add(new BsonArray(CumAdvance, PrivateBinPath.Substring(PreviousAdvance, i0 - PreviousAdvance)));
                    CumAdvance = (int)System.Math.Round(AddComments[kern] * 1000 / Create);
                    PreviousAdvance = i0;
                }

            }
            if (PreviousAdvance < HasDefault.Length) list.Add(new BsonArray(CumAdvance, PrivateBinPath.Substring(PreviousAdvance, HasDefault.Length - PreviousAdvance)));

            return list.ToArray();
        }
    }
}
