/*
 * Bundles a data adapter, a culture and a flag passed to the constructor, with no logic of its
 * own.
 */
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
	internal class PersonError
	{
		internal IDbDataAdapter Unsafe;
		
		internal CultureInfo Conical;

		internal bool Instance;

		internal PersonError(IDbDataAdapter CustomMapper, CultureInfo DefaultCharset, bool EraseSelection)
		{			
			Unsafe = CustomMapper;
			Conical = DefaultCharset;
			Instance = EraseSelection;
		}
	}
}
