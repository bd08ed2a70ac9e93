using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Takes no arguments and returns pi as a double constant.
	/// </summary>
	internal sealed class ArrayBuilder: Asserts
	{
		internal ArrayBuilder(LoggerCacheKey CanAccess2,  GtkExtensions Package2):base(0, CanAccess2, Package2){}

		#region Methods
		internal override object ReadUInt16(CommandScript Philosophy2, LeafMethodList DataToken, DataReportBase BrokenDictionary, PintaCore ConsoleOutput, Manifest AccessToken)
		{
			return 3.141592653589793d;
		}
		#endregion
	}
	#endregion
}
