/*
 * Holds a string, a font style and a double as one value-type key, compared field by field so it
 * works in equality checks and hashed collections; it also has a method that partly resets those
 * fields.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct MongoMinKey
    {
        public string Margin;
        public TUIFontStyle RequestUri;
        public double DiskFull;

        public MongoMinKey(string CurrentNode, TUIFontStyle FormattingMode, double AccelGroup)
        {
            Margin = CurrentNode;
            RequestUri = FormattingMode;
            DiskFull = AccelGroup;
        }

		public override bool Equals(object TestString)
		{
			if (!(TestString is MongoMinKey))
			{
				return false;
			}
			MongoMinKey KeyRecord = (MongoMinKey)TestString;
			// Equality requires all three fields to match exactly, and any object that is not a
			// boxed key returns false.
			return (this.Margin == KeyRecord.Margin && this.RequestUri == KeyRecord.RequestUri && this.DiskFull == KeyRecord.DiskFull);
		}

		public override int GetHashCode()
		{
			// A null string contributes 0 instead of calling GetHashCode on null.
			return ReadDirection.SimplePInvoke(Margin == null ? 0 : Margin.GetHashCode(), RequestUri.GetHashCode(), DiskFull.GetHashCode());
		}

		public static bool operator ==(MongoMinKey PrefSize, MongoMinKey CallMethod)
		{
			// Delegates to Equals, which boxes the argument.
			return PrefSize.Equals(CallMethod);
		}

		public static bool operator !=(MongoMinKey PrefSize, MongoMinKey CallMethod)
		{
			return !(PrefSize == CallMethod);
		}

        internal void TestFindByName()
        {
            Margin = "";
            // Clears only the Italic bit and keeps any other style flags.
            RequestUri &= ~TUIFontStyle.Italic;
            DiskFull = -1;
        }
		
	}
}
