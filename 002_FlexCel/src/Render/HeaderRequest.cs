/*
 * Creates an EofReached, an AdapterBase built from fixed arguments and, from that adapter, a
 * ScaleFactor on which GetConverter is called.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region HeaderRequest
	class HeaderRequest : IDisposable
	{
		public readonly EofReached Transparency;
		readonly AdapterBase NLogLogger;

		public readonly ScaleFactor Hasher;

		internal HeaderRequest()
		{
			Transparency = new EofReached();
			NLogLogger = AdapterBase.StylesheetData(FlxConsts.SelectionMode, TUISmoothingMode.FlexCelDefault, true, TUIInterpolationMode.FlexCelDefault, TUIColor.Empty, 1, 1);

			Hasher = NLogLogger.DeleteFromSEL();
			Hasher.GetConverter();
		}

		public void Dispose()
		{
			// Reverses construction order: FormatDocument on the ScaleFactor first, then the
			// adapter it came from, then the EofReached.
			Hasher.FormatDocument();
			NLogLogger.Dispose();
			Transparency.Dispose();
			GC.SuppressFinalize(this);
		}

	}
	#endregion HeaderRequest

}
