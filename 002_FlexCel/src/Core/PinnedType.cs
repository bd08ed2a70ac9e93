using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Takes no arguments and always returns true.
	/// </summary>
	internal sealed class PinnedType: Asserts
	{
		internal PinnedType(LoggerCacheKey SourceNode,  GtkExtensions LongRunningHttpClient):base(0, SourceNode, LongRunningHttpClient){}

		#region Methods
		internal override object ReadUInt16(CommandScript Plist, LeafMethodList DbCommand, DataReportBase AppSeed, PintaCore Tables, Manifest IoFiles)
		{

			return true;
		}
		#endregion
	}
	#endregion
}
