/*
 * Pairs an unlicensed-font action with a font name whose getter falls back to "Arial" when the
 * name is null or empty. Also declares a string-to-string dictionary type.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal struct ComLogManager
	{
		internal string GetQueryOrForm()
		{
			return (!string.IsNullOrEmpty(FastSerializer)) ? FastSerializer : "Arial";
		}

		internal static ComLogManager SetRange()
		{
			return new ComLogManager { Discriminator = TUnlicensedFontAction.Error, FastSerializer = null };
		}

		#region Variables

		public TUnlicensedFontAction Discriminator;
		public string FastSerializer;
		#endregion
	}

	internal class CallMethod : Dictionary<string, string>
	{
	}
}
