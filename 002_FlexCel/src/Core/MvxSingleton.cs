namespace FlexCel.Core
{
	internal class MvxSingleton: ActionOption
	{
		internal MvxSingleton(int ptgPos, LoggerCacheKey wwCounterType, GtkExtensions wwShowLogo)
			: base(ptgPos, wwCounterType, wwShowLogo, 0, true, false)
		{
		}

		/// <summary>
		/// Passes EncodeMethod.LastPartition and true to BindBlob; this mode value is the only
		/// difference from DoubleConstant.
		/// </summary>
		internal override object ReadUInt16(CommandScript wwBaseType, LeafMethodList wwWarningAssert, DataReportBase wwDateTime3, PintaCore wwFieldOfView, Manifest wwNearest)
		{
			return BindBlob(wwBaseType, wwWarningAssert, EncodeMethod.LastPartition, wwFieldOfView, wwNearest, true);
		}
	}
}
