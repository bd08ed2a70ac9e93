/*
 * Describes a stitching (type 3) PDF function built from sub-functions plus Bounds and Encode
 * arrays. When the dictionary is written, FromInt64 is first called on each sub-function with the
 * shared DifferentItem2, and only then is its RepeatCount written as a reference. The Functions
 * array therefore lists the sub-functions in stored order.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	class GsaslContext : MvxCoordinates
	{
		internal GsaslContext(double[] UnknownSender, double[] BuildLogger, MvxCoordinates[] IsLeaf, double[] IsoDateUtc, double[] EmptyContent) : base(3, UnknownSender, BuildLogger)
		{
			TotalHeight = IsLeaf;
			YieldReturn = IsoDateUtc;
			AnyString = EmptyContent;
		}

		#region IComparable Members
		/// <summary>
		/// Orders by the base fields, then the sub-function count, then each sub-function in turn,
		/// then Bounds and Encode. Two instances compare equal only if all of these match.
		/// </summary>
		public override int CompareTo(object obj)
		{
			int res = base.CompareTo(obj);
			if (res != 0) return res;

			GsaslContext o = obj as GsaslContext;
			res = TotalHeight.Length.CompareTo(o.TotalHeight.Length);
			if (res != 0) return res;

			for (int i = 0; i < TotalHeight.Length; i++)
			{
				res = TotalHeight[i].CompareTo(o.TotalHeight[i]);
				if (res != 0) return res;
			}

			res = FlxUtils.CompareArray(YieldReturn, o.YieldReturn);
			if (res != 0) return res;

			res = FlxUtils.CompareArray(AnyString, o.AnyString);
			return res;
		}

		public override int GetHashCode()
		{
			return Genders.CreateResponse(CartIdReprompt,
			  MvxCoordinates.Route6(AllowPre),
			  MvxCoordinates.Route6(InlineArg),
			  TotalHeight.Length,
			  MvxCoordinates.Route6(YieldReturn),
			  MvxCoordinates.Route6(AnyString));
		}
		#endregion

		protected override void FormCulture(Widget1 SourceMember, DifferentItem2 MyCookie, bool IsAggregate)
		{
			SourceMember.EditSeat(TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray) + SendEof(SourceMember, MyCookie) + TPdfTokens.GetString(TPdfToken.CloseArray));
			SourceMember.EditSeat(TPdfToken.BoundsName, LeafSkip.WithinCircle(YieldReturn, true));
			SourceMember.EditSeat(TPdfToken.EncodeName, LeafSkip.WithinCircle(AnyString, true));
		}

		private string SendEof(Widget1 AutoCreate, DifferentItem2 XriResolver)
		{
			// The capacity assumes about ten characters per reference; it is only a hint.
			StringBuilder sb = new StringBuilder(TotalHeight.Length * 10);
			foreach (MvxCoordinates f in TotalHeight)
			{
				// Must run before RepeatCount is read, because the reference written below comes
				// from it.
				f.FromInt64(XriResolver);

				sb.Append(IconCache.MapWithRemap2(f.RepeatCount));
				sb.Append(' ');
			}
			return sb.ToString();
		}

		#region Private Members
		/// <summary>
		/// Sub-functions in the order they appear in the Functions array.
		/// </summary>
		readonly MvxCoordinates[] TotalHeight;
		readonly double[] YieldReturn;

		readonly double[] AnyString; //2k numbers defining how the subdomains are encoded in the combined domain.
		#endregion
	}
}
