/*
 * Bundles a name, an arbitrary value and an integer index, all set at construction.
 */
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal class SourceFile
	{
		internal string Trials;
		internal object Listener;
		internal int ClusterDnsEnv;

		internal SourceFile(string name, object value, int index)
		{
			Trials = name;
			Listener = value;
			ClusterDnsEnv = index;
		}
	}
}
