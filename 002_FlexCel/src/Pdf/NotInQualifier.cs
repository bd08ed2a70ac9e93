/*
 * Forwards a string to CharacterInput.GetConversion, which writes it to the given Kernel32 stream.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class NotInQualifier
    {
		public static void Prepend(Kernel32 DataStore, string s)
		{
            CharacterInput.GetConversion(DataStore, s);
		}
	}
}
