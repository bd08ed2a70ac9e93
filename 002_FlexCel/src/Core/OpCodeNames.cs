using System;

namespace FlexCel.Core
{
	#region UInt16
	/// <summary>
	/// Random number in [0,1). One Random instance is kept per function object so that repeated
	/// calls are not reseeded.
	/// </summary>
	internal sealed class OpCodeNames: Asserts
	{
		internal readonly Random AllowedSchemes = new Random(); internal OpCodeNames(LoggerCacheKey CspCompliance2,  GtkExtensions Manufacturer):base(0, CspCompliance2, Manufacturer){}

		#region Methods
		internal override object ReadUInt16(CommandScript Philosophy10, LeafMethodList DescEn, DataReportBase BrokenDisplay3, PintaCore ExchangeSchema, Manifest ModificationType)
		{
			return (AllowedSchemes).NextDouble();
		}
		#endregion
	}
	#endregion
}
