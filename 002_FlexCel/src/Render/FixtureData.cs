/*
 * Creates an Importer and a Utilities drawer and starts the drawer's canvas with GetNLogIcon.
 * Dispose first calls LinkedResource on that canvas, then disposes the drawer and then the
 * importer.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region FlexCelRender
	internal class FixtureData: IDisposable
	{
		public readonly Importer SumName;
		private readonly Utilities Drawer;
		public readonly MainClass SmartPolicy;

		internal FixtureData()
		{
			SumName = new Importer();
			Drawer = Utilities.TestStrictRead(FlxConsts.LastMouseXY, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);
			SmartPolicy = Drawer.ValidateMinute();
			SmartPolicy.GetNLogIcon();
		}

		public void Dispose()
		{
			SmartPolicy.LinkedResource();

			Drawer.Dispose();
			SumName.Dispose();
			GC.SuppressFinalize(this);
		}
	}
	#endregion
}
