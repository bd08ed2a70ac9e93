using System.Collections.Generic;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Maps a string key to a PdbWriter pair of section lengths.
    /// </summary>
    internal sealed class MyBinaryReader : Dictionary<string, PdbWriter> //Very simple wrapper with a simple ctor.
	{
	}
}
