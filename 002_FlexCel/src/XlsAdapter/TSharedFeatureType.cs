namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The kind of shared feature a FEAT record of a sheet holds (its isf field, at byte 12 of the record).
	/// </summary>
	internal enum TSharedFeatureType
	{
		/// <summary>Enhanced protection of the sheet (ISFPROTECTION).</summary>
		MyImmortal = 2,

		/// <summary>Ignored formula errors (ISFFEC2).</summary>
		ComErrorMask = 3,

		/// <summary>Smart tags (ISFFACTOID).</summary>
		DocA2 = 4,

		/// <summary>A list (table) (ISFLIST).</summary>
		HttpFactory = 5
	}
}
