/*
 * Bundles a string, a font style and a number into one value whose equality and hash code depend
 * on all three fields, so equal field sets compare equal.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct ConfigGraph
	{
		public string InternalStore;
		public TUIFontStyle StreamContents;
		public double CorEval;

		public ConfigGraph(string Warnings,
			TUIFontStyle NotMapped2,
			double ShippingCode)
		{
			InternalStore = Warnings;
			CorEval = ShippingCode;
			StreamContents = NotMapped2;
		}

		public override bool Equals(object OffsetWidth)
		{
			// Null or any other type is never equal.
			if (!(OffsetWidth is ConfigGraph)) return false;
			ConfigGraph cc = (ConfigGraph)OffsetWidth;
			return (InternalStore == cc.InternalStore && StreamContents == cc.StreamContents && CorEval == cc.CorEval);
		}

		public override int GetHashCode()
		{
			// A null string hashes as 0, so hashing never throws.
			int nameHash = InternalStore == null ? 0 : InternalStore.GetHashCode();
			return ReadDirection.DeleteCore(new int[] { nameHash, ((int)StreamContents).GetHashCode(), CorEval.GetHashCode() });
		}

		public static bool operator ==(ConfigGraph Personal, ConfigGraph Writers)
		{
			return Personal.Equals(Writers);
		}
		public static bool operator !=(ConfigGraph Personal, ConfigGraph Writers)
		{
			return !(Personal == Writers);
		}

		internal void LoadModule()
		{
			InternalStore = null;
			// Clears only the flag with value 2 and keeps every other style bit.
			StreamContents &= (TUIFontStyle)~2;
			CorEval = -1;
		}

	}
}
