/*
 * A NancySparkView carrying an int.
 */
namespace FlexCel.Core
{
	internal class SparkleUI : NancySparkView
	{
		internal int CallbackSwitch;

		internal SparkleUI(int Platform) : base(0)
		{
			CallbackSwitch = Platform;
		}

		internal override bool AddHorzJoin(LeafUOct SpaFacial)
		{
			// Matches only when the base check passes, the other object is a SparkleUI, and the
			// ints are equal.
			if (!base.AddHorzJoin(SpaFacial)) return false;
			SparkleUI MyT = SpaFacial as SparkleUI;
			if (MyT == null) return false;

			if (MyT.CallbackSwitch != CallbackSwitch) return false;

			return true;
		}
	}
}
