/*
 * Defines a value-type key made of font name, style and size with field-by-field equality, and a
 * string-keyed dictionary that carries an extra list of strings.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct LogWriterUtils
    {
        public string RequestMock;
        public TUIFontStyle CommandClear;
        public double SingleThread;

        public LogWriterUtils(string fontName, TUIFontStyle style, double size)
        {
            RequestMock = fontName;
            CommandClear = style;
            SingleThread = size;
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is LogWriterUtils)) return false;
            LogWriterUtils other = (LogWriterUtils)obj;
            // All three fields must match; the name comparison is ordinal and case-sensitive.
            return (RequestMock == other.RequestMock && CommandClear == other.CommandClear && SingleThread == other.SingleThread);
        }

        public override int GetHashCode()
        {
            // A null name contributes 0 to the combined hash, so keys with null names can still be
            // hashed.
            return Genders.ProviderTest(RequestMock == null ? 0 : RequestMock.GetHashCode(), CommandClear.GetHashCode(), SingleThread.GetHashCode());
        }

        public static bool operator ==(LogWriterUtils left, LogWriterUtils right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(LogWriterUtils left, LogWriterUtils right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Clears the name to empty, removes only the italic bit while keeping bold, and sets the
        /// size to -1.
        /// </summary>
        internal void FindSetting()
        {
            RequestMock = "";
            CommandClear &= ~TUIFontStyle.Italic;
            SingleThread = -1;
        }
    }


    internal sealed class QueueStats : Dictionary<string, IdMap4>
    {
        /// <summary>
        /// Null until IsChildChainOf runs; each call replaces it with a new empty list.
        /// </summary>
        internal List<string> Controller;

        internal void IsChildChainOf()
        {
            Controller = new List<string>();
        }
    }


}
