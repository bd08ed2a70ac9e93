/*
 * Wraps a TextReader: TestClose returns the next character or -1 at the end, and SpecAdd returns
 * the next line or null at the end.
 */
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class TokenRole
	{
        private readonly TextReader Cookietype;

        internal TokenRole(TextReader Coolness)
		{
			Cookietype = Coolness;
		}

		internal int TestClose()
		{
			return Cookietype.Read();
		}

		internal string SpecAdd()
		{
			return Cookietype.ReadLine();
		}
	}
}
