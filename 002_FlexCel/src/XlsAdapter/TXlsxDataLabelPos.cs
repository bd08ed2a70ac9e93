namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Where the data labels of an xlsx chart stand (the dLblPos element). The first value is a
	/// position the file does not give: it is not written, and the chart shows it as automatic.
	/// </summary>
	internal enum TXlsxDataLabelPos
	{
		/// <summary>No position in the file, or one not known.</summary>
		e948bd0c6e5584330ad88772799101f34,
		/// <summary>"bestFit": automatic placement, which only pie charts have.</summary>
		vba2bd1730acf46968115583ddc2f63c5,
		/// <summary>"b": below the point.</summary>
		hb87531dd65944d6d9799cd5c049731d1,
		/// <summary>"ctr": centered on the point.</summary>
		cb2d9d05dc91c4b66b03674ebb8436efa,
		/// <summary>"inBase": inside the base of the bar or slice.</summary>
		v39e074c842ad49ef82856d5dd9e87722,
		/// <summary>"inEnd": inside the end of the bar or slice.</summary>
		a5f540c3b1cd44a8d84d02d907f244693,
		/// <summary>"l": left of the point.</summary>
		xf8a8cb744c8d49d0a9fb00dab024e1f0,
		/// <summary>"outEnd": outside the end of the bar or slice.</summary>
		k7077c73e19f74f349e57452de4834e4d,
		/// <summary>"r": right of the point.</summary>
		u23c2edd582684e25abd32f3466814e1f,
		/// <summary>"t": above the point.</summary>
		ned9c3c8b55174fb986f643fa5bafb27e,

		/// <summary>The position the file does not give, under the name the xlsx writer checks.</summary>
		DotNetCreateLock = e948bd0c6e5584330ad88772799101f34,
	}
}
