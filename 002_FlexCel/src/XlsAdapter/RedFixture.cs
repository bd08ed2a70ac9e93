/*
 * Thin wrapper over a TextReader that hands out one character (-1 at the end) or one line (null at
 * the end).
 */
using FlexCel.Core;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class RedFixture
	{
		private readonly TextReader Targets;

		internal RedFixture(TextReader BinaryValue)
		{
			Targets = BinaryValue;
		}

		internal int InitEntities()
		{
			return Targets.Read();
		}

		internal string GetListRoot()
		{
			return Targets.ReadLine();
		}
	}	
}
