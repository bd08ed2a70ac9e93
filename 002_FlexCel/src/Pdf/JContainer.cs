/*
 * Holds three collaborators and an id fixed at construction, which is exposed read-only as Value1;
 * CommitsRate and Child stay -1 until assigned.
 */
namespace FlexCel.Pdf
{
	internal class JContainer
	{
		internal CsrfFixture Layers;
		internal PowFunction RawImports;
		internal ChainImported Position2;

		private int ConfigMember;
		internal int CommitsRate = -1;
		internal int Child = -1;
		internal JContainer(int CallMethod, CsrfFixture IndentString, PowFunction SecretLength)
		{
			ConfigMember = CallMethod;
			Layers = IndentString;
			RawImports = SecretLength;
			Position2 = new ChainImported();
		}

		internal int Value1
		{
			get { return ConfigMember; }
		}

	}
}
