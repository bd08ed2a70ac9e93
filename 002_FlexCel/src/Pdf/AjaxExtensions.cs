/*
 * Stores a string array with an int, and converts a flag integer into a font style.
 */
#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
	#region AjaxExtensions
	internal struct AjaxExtensions
	{
		#region Tags
		public string[] RightShiftRole;
		public int Properties;

		#endregion

		#region Ctor
		public AjaxExtensions(string[] roles, int formId)
		{
			RightShiftRole = roles;
			Properties = formId;
		}
		#endregion

		/// <summary>
		/// Starts from Regular and ORs in styles per bit: 0x00040000 adds Bold and 64 adds Italic,
		/// so 0x00040040 gives Bold|Italic and 0 stays Regular.
		/// </summary>
		internal static TUIFontStyle GrabChunk(int fontflags)
		{
			TUIFontStyle result = TUIFontStyle.Regular;
			if ((fontflags & 0x00040000) != 0) result |= TUIFontStyle.Bold;
			if ((fontflags & 64) != 0) result |= TUIFontStyle.Italic;
			return result;
		}	
	}
	#endregion
}
