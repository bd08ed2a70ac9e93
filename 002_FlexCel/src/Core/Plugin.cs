/*
 * Adds an XmlModule array to a StateRange. FindSeatTypes makes a memberwise copy and clones the
 * array, so replacing elements in the copy leaves the original array alone, although the elements
 * themselves are shared. TrickyCast6 compares only the array lengths after the base check.
 */
namespace FlexCel.Core
{
	internal class Plugin: StateRange
	{
		internal XmlModule[] Master;

		internal Plugin(SourceMethod BottomFrames, XmlModule[] FromAssetPath, int IsShiftMasked)
			: base(BottomFrames, IsShiftMasked)
		{
			Master = FromAssetPath;
		}
		internal override ReadAllResult FindSeatTypes()
		{
			Plugin res = (Plugin)MemberwiseClone();
			res.Master = (XmlModule[])Master.Clone();
			return res;
		}

		internal override bool TrickyCast6(ReadAllResult MessageLength)
		{
			if (!base.TrickyCast6(MessageLength)) return false;
			Plugin dt = MessageLength as Plugin;
			if (dt == null) return false;

			if (dt.Master.Length != Master.Length) return false;
			return true;
		}
	}
}
