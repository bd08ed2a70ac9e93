/*
 * Pairs a ushort with an int stored plus one, so a default instance reports ClientName as -1.
 */
namespace FlexCel.Pdf
{
	internal struct CommandA
	{
		public readonly ushort VimRaw;
		private readonly int FlagOverride;
		public int ClientName{get {return checked(FlagOverride - 1);}}

		public CommandA(int Layers, ushort Hierarchical)
		{
			FlagOverride = checked(Layers + 1);
			VimRaw = Hierarchical;
		}
	}
}
