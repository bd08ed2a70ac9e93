/*
 * Struct that stores a ushort array by reference, together with a separate ushort value.
 */
namespace FlexCel.Pdf
{
	internal struct CommandWrapper
	{
		private ushort AppSettings;
		private ushort[] Level2;
		public CommandWrapper(ushort[] SearchFor, ushort KeyUpdates)
		{
			AppSettings = KeyUpdates;
			Level2 = SearchFor;
		}
	}
}
