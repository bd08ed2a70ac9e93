/*
 * Read-only record view that exposes one integer, read by ToEntry at position 4 of the record
 * data.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class ProviderTypes : RegistryImport
	{
		internal ProviderTypes(int OldReference, byte[] WeeklyToken, MongoGridFS ShouldShow):base(OldReference, WeeklyToken, ShouldShow)
		{	
		}	

		#region Internal properties
		internal int SigningHost
		{
			get {return ToEntry(4);}
		}
		#endregion
	}
}
