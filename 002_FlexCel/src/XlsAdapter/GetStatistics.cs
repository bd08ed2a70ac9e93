/*
 * Plain holder for three strings and a byte array, with no behavior of its own.
 */
using FlexCel.Core;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.XlsAdapter
{
	internal class GetStatistics
	{
        internal string NotModified304;
        internal string WholeDocument;
        internal byte[] StreamVersion;
        internal string ReadInt;
 
    }

}
