/*
 * Holds a font name, style flags and size as one value with field-by-field equality, so two
 * instances compare and hash equal only when all three match, which makes the struct usable as a
 * dictionary key.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct CFLAGSYM_FLAGS
	{
		public string AddMoreTask;
		public FlexCel.Core.TUIFontStyle ExtraQuery;
		public double MaxDataSize;

		public CFLAGSYM_FLAGS(string name, FlexCel.Core.TUIFontStyle style, double size)
		{
			AddMoreTask = name;
			ExtraQuery = style;
			MaxDataSize = size;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is CFLAGSYM_FLAGS)) return false;
			CFLAGSYM_FLAGS other = (CFLAGSYM_FLAGS)obj;
			return AddMoreTask == other.AddMoreTask && ExtraQuery == other.ExtraQuery && MaxDataSize == other.MaxDataSize;
		}

		public override int GetHashCode()
		{
			// A null name hashes as 0, so a null-named key can still be hashed.
			return FlexCel.Core.LeafLabel.AssignRenderer(AddMoreTask == null? 0: AddMoreTask.GetHashCode(), ((int)ExtraQuery).GetHashCode(), MaxDataSize.GetHashCode());
		}

		public static bool operator == (CFLAGSYM_FLAGS First, CFLAGSYM_FLAGS Second)
		{
			return First.Equals(Second);
		}

		public static bool operator != (CFLAGSYM_FLAGS First, CFLAGSYM_FLAGS Second)
		{
			return !(First == Second);
		}

        internal void WithResolver()
        {
            AddMoreTask = null;
            // Removes only the Italic bit; any other style flags stay set, while the name is
            // cleared and the size becomes -1.
            ExtraQuery &= ~FlexCel.Core.TUIFontStyle.Italic;
            MaxDataSize = -1;
        }
	}
}
