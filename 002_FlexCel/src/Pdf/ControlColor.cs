/*
 * Describes a PDF exponential-interpolation function from color C0 to color C1 with exponent N, on
 * top of the base map's Domain and Range. Its ordering and hash cover every field, so maps with
 * the same values compare equal and hash alike.
 */
using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Exponential interpolation map between two colors.
	/// </summary>
	internal class ControlColor: APersistentMap
	{
		private readonly double[] C0;
		private readonly double[] C1;

		private readonly double Exponent;

		internal ControlColor(double[] theAdded, double[] theRemoved, double[] aC0, double[] aC1, double aExponent): base(2, theAdded, theRemoved)
		{
			C0 = aC0;
			C1 = aC1;
			Exponent = aExponent;
		}

		/// <summary>
		/// Compares two color maps.
		/// </summary>
		public override int CompareTo(object obj)
		{
			// The base order decides first, so only maps with equal type, Domain and Range reach
			// the C0, C1 and exponent checks.
			int result = base.CompareTo(obj);
			if (result != 0) return result;

			ControlColor other = obj as ControlColor;

			result = FlexCel.Core.FlxUtils.CompareArray(C0, other.C0);
			if (result != 0) return result;

			result = FlexCel.Core.FlxUtils.CompareArray(C1, other.C1);
			if (result != 0) return result;

			result = Exponent.CompareTo(other.Exponent);
			return result;
		}

		public override int GetHashCode()
		{
			// Hashes the same fields that CompareTo checks, so maps that compare equal get equal
			// hashes.
			return FlexCel.Core.CastType.PushNS(ItemIndex, GetMaxPosition(IsAdded), GetMaxPosition(InlineString),
				GetMaxPosition(C0), GetMaxPosition(C1), Exponent.GetHashCode());
		}

		protected override void InlineAssembly(SimpleObjectC DataStream, ArraySeq_bool XRef, bool Flag)
		{
			ReplayStorage.ShowNodes(DataStream, TPdfToken.C0Name, OAuthProvider.IsMember(C0, true));
			ReplayStorage.ShowNodes(DataStream, TPdfToken.C1Name, OAuthProvider.IsMember(C1, true));
			ReplayStorage.ShowNodes(DataStream, TPdfToken.NName, OAuthProvider.OnErrorMessage(Exponent));
		}
	}

}
