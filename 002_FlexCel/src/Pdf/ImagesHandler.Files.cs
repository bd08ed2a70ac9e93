/*
 * TestInitialize succeeds only when GroupName finds the item at position 0. It then passes the
 * sequence and position 0 to TypeMap.DoMouseUp.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Friend : OAuthStrings
	{
		#region Variables
		public FooModel TypeMap;
		#endregion

		#region ObjectBinder
		public override bool TestInitialize(ZoomTool FileFound, PartialFilter LocationImage, int Values6, int[] ClientUsername, int Gender, NewLineFinder ParsedName, ushort FinallyBlock)
		{
			if (GroupName.EvenPow(FileFound.WriteDateTime(0)) < 0)
			{
				return false;
			}
			TypeMap.DoMouseUp(FileFound, 0);
			return true;
		}
		#endregion
	}
}
