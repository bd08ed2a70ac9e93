namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The kind of value a shape option holds (DockToolButton): the typed getters of an option throw
	/// when asked for another kind than the one it was made with.
	/// </summary>
	internal enum TShapeOptionKind
	{
		/// <summary>No value (an option made with DockToolButton(false)).</summary>
		NullHandle,

		/// <summary>A picture reference to no picture (DockToolButton.EmptyBlip).</summary>
		FCVTCIL,

		/// <summary>A number (IntValue).</summary>
		ImageWidth,

		/// <summary>A picture of the picture store (Blip, a TBseRecord).</summary>
		Regions,

		/// <summary>Bytes of a complex option (BytesValue), flagged when they hold a picture id (IsBlipId).</summary>
		Occurs
	}
}
