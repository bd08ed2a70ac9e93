/*
 * Keeps a bool array beside the base record's data. FromSource builds a new instance by passing
 * each stored part through TestHours, PdbWriter.TestMethod1 or ToSpeakString.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ConfigOption: XmlModeInfo
    {
        internal bool[] RawMap;

        public ConfigOption(GmailUtil OptionName, byte[] SpecialVersion, byte[] Expand, bool[] Errors)
            :base(TDelegate.NButton, OptionName, SpecialVersion, Expand)
        {
            RawMap = Errors;
        }

        /// <summary>
        /// A null input returns null. Otherwise the result is a new array with the same values, so
        /// later writes to one array leave the other unchanged.
        /// </summary>
        internal static bool[] ToSpeakString(bool[] ForwardMessage)
        {
            if (ForwardMessage == null) return null;

            bool[] ret = new bool[ForwardMessage.Length];
            Array.Copy(ForwardMessage, 0, ret, 0, ForwardMessage.Length);
            return ret;
        }
        internal override PdbWriter FromSource()
        {
            return new ConfigOption (OrderBys.TestHours(), PdbWriter.TestMethod1(OriginalStart), PdbWriter.TestMethod1(ProxyTypes), ToSpeakString(RawMap));
        }
    }
}
