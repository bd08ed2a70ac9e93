/*
 * Plain data holder with no logic: four point arrays, two flag arrays, one number and a drop-bars
 * setting.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class AllUsersReader
	{
		internal TPointF[] HorizJoins;
		internal TPointF[] Sha1Secret;
		internal TPointF[] MdPrivate;
		internal TPointF[] UnicodeClass;
		internal bool[] RowSize;
		internal bool[] Required1;
		internal double Setupv1;
		internal TChartDropBars Prepares3;
    }
}
