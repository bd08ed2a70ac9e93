/*
 * Holds five doubles, assigned from the constructor arguments in the order the fields are
 * declared.
 */
namespace FlexCel.Render
{
	internal struct CloneStampTool
	{
		public double ProviderPrompt;
		public double Preferred;
		public double SymbolFile;
		public double ProvRsaFull;
		public double IpNone;

		public CloneStampTool(double first, double second, double third, double fourth, double fifth)
		{
			this.ProviderPrompt = first;
			this.Preferred = second;
			this.SymbolFile = third;
			this.ProvRsaFull = fourth;
			this.IpNone = fifth;
		}
	}
}
