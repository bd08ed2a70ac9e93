/*
 * A value key of a string, a font style and a number, compared field by field; FindButton clears
 * the string, drops the Italic bit while keeping Bold, and sets the number to -1.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct SampleWcf2
    {
        internal void FindButton()
        {
            RegexGreedy = "";
            FakeDnsJson &= ~TUIFontStyle.Italic;
            ExSubject = -1;
        }
        public string RegexGreedy;
        public TUIFontStyle FakeDnsJson;
        public double ExSubject;
        public SampleWcf2(string IsPrivate, TUIFontStyle Connection, double RemotePath)
        {
            RegexGreedy = IsPrivate;
            FakeDnsJson = Connection;
            ExSubject = RemotePath;
        }
        /// <summary>
        /// Equality uses == on the double, so two values whose ExSubject is NaN never compare
        /// equal.
        /// </summary>
        public override bool Equals(object MaxLevel)
        {
            if (!(MaxLevel is SampleWcf2))
                return false;

            var ResizeWithGrip = (SampleWcf2)MaxLevel;
            return (RegexGreedy == ResizeWithGrip.RegexGreedy) && (FakeDnsJson == ResizeWithGrip.FakeDnsJson) && (ExSubject == ResizeWithGrip.ExSubject);
        }

        public override int GetHashCode()
        {
            // A null string contributes 0 to the hash instead of throwing.
            return SimpleList.CreatePipeline(RegexGreedy==null ? 0 : RegexGreedy.GetHashCode(), ((int)FakeDnsJson).GetHashCode(), ExSubject.GetHashCode());
        }

        public static bool operator ==(SampleWcf2 MaxValueCount, SampleWcf2 ResizeWithGrip)
        {
            return MaxValueCount.Equals(ResizeWithGrip);
        }

        public static bool operator !=(SampleWcf2 MaxValueCount, SampleWcf2 ResizeWithGrip)
        {
            return !(MaxValueCount==ResizeWithGrip);
        }
    }
}
