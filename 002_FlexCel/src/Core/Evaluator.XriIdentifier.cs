/*
 * Gives ListLayoutAuto an IsKeyDown that maps a value against a limit. With limit 5, 2 becomes -3,
 * -2 becomes 3, and 5 or -5 becomes 0.
 */
using System;

namespace FlexCel.Core
{
	sealed class XriIdentifier : ListLayoutAuto
	{
		#region Constructor
		internal XriIdentifier(int TypeRequested, TParsedTokenKind Steppers, TFunctionAndCache LazyLoading) :
			base(TypeRequested, Steppers, LazyLoading) {}
		#endregion

		protected override int IsKeyDown(int AssetsDir, int RegularExit)
		{
			if (Math.Abs(AssetsDir) >= RegularExit)
			{
				return 0;
			}
			else if (AssetsDir > 0)
			{
				return checked(AssetsDir - RegularExit);
			}
			else
			{
				return checked(RegularExit + AssetsDir);
			}
		}
	}
}
