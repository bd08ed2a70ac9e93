namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The kind of value a shape option holds (DockToolButton): the typed getters of an option throw
	/// when asked for another kind than the one it was made with.
	/// </summary>
	internal enum FakeBehavior
	{
		/// <summary>No value (an option made with DockToolButton(false)).</summary>
		NullHandle,

		/// <summary>No value, and the option may be dropped (DockToolButton(true), DockToolButton.AppDomain).</summary>
		FCVTCIL,

		/// <summary>A number.</summary>
		ImageWidth,

		/// <summary>A picture of the picture store (PdbScope).</summary>
		Regions,

		/// <summary>Bytes (a complex option), with a flag.</summary>
		Occurs
	}
}
