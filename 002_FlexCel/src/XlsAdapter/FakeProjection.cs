/*
 * Copies a FakeProjection: ChangePassword fills the inherited part, then both doubles (default
 * 1.5) and TildeRole are set on the new object.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter 
{
	internal class FakeProjection: OcticonPaths 
	{
		internal double ReturnUrlKey = 1.5;
		internal double ItemChanged = 1.5;
		internal LinearClamped TildeRole;

		public FakeProjection GenCode()
		{
			var Lamp = new FakeProjection();
			this.ChangePassword(Lamp);
			Lamp.ReturnUrlKey = ReturnUrlKey;
			Lamp.ItemChanged = ItemChanged;
			Lamp.TildeRole = TildeRole;

			return Lamp;
		}

		public override DebugType Whitespace2()
		{
			return this.GenCode();
		}
	}
}
