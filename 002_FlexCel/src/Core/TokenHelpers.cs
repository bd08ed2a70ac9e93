/*
 * Computes a guide value from a guide kind and a drawing rectangle, scaled by the ratio
 * ChecksumSize / EQUALS. Equality and hashing use all three fields. The text members fail with an
 * internal error.
 */
using System;

namespace FlexCel.Core
{
	internal class TokenHelpers: NotifyChange
	{
		internal TShapePresetGuideType AuthOffset;
		private readonly double ChecksumSize;
		private readonly double EQUALS;

        internal TokenHelpers(TShapePresetGuideType SmartInterior, double Flags64, double RouteIndex)
		{
			AuthOffset = SmartInterior;
			ChecksumSize = Flags64;
			EQUALS = RouteIndex;
		}

		protected override double InsertUser(int IsInternalCall, TDrawingRelativeRect LocalBinding, Guid CryptoKeyStore)
		{
			// Width and height come from the rectangle edges, so a flipped rectangle yields
			// negative values.
			var wdth = LocalBinding.Right - LocalBinding.Left;
			var hch = LocalBinding.Bottom - LocalBinding.Top;

			switch (AuthOffset)
			{
				case TShapePresetGuideType.Pr_cd:
					// The only case independent of the rectangle: with both factors 1 it is
					// 21,600,000.
					return 21600 * 1000d * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_b:
					// These are double divisions, so a zero EQUALS gives infinity or NaN instead
					// of an exception.
					return hch * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_h:
					return hch * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_hc:
					return wdth / 2.0 * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_hd:
					return hch * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_l:
					// Left and top edges are always 0 whatever the factors.
					return 0.0 * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_ls:
					// A 200 by 100 rectangle with factors 1 and 2 gives 100 here and 50 for the
					// Pr_ss case.
					return Math.Max(wdth, hch) * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_r:
					return wdth * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_ss:
					return Math.Min(wdth, hch) * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_t:
					return 0.0 * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_vc:
					return hch / 2.0 * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_w:
					return wdth * ChecksumSize / EQUALS;
				case TShapePresetGuideType.Pr_wd:
					return wdth * ChecksumSize / EQUALS;
				default:
					// Kinds not listed yield 0.
					return 0;
			}
		}

		internal override string ClearDirtyFlag()
		{
			// Calls ThrowException with ErrInternal instead of producing text.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		internal override string GetRole()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		public override bool Equals(object IsWildcard)
		{
			var overlap = IsWildcard as TokenHelpers;
			if (overlap == null) return false;
			// The same three fields feed the hash, so equal instances hash alike.
			if (!Equals(AuthOffset, overlap.AuthOffset)) return false;
			if (!Equals(ChecksumSize, overlap.ChecksumSize)) return false;
			if (!Equals(EQUALS, overlap.EQUALS)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(AuthOffset, ChecksumSize, EQUALS);
		}

        public override NotifyChange ClearPages(CV_cookietype Modifiers)
        {
            // The argument is ignored; the copy repeats the kind and both factors.
            return new TokenHelpers(AuthOffset, ChecksumSize, EQUALS);
        }
    }

}
