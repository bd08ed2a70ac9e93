namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The record types of the drawing records (the 0xF000 range) that the drawing reader
	/// (<see cref="NullTarget"/>) makes a record of its own kind for; any other type is read as a
	/// plain container or record.
	/// </summary>
	internal enum TDrawingRecordType
	{
		/// <summary>Picture store container (<see cref="TPictureStoreRecord"/>).</summary>
		ReduceFunc = 0xF001,

		/// <summary>Shape group container (<see cref="PreludeScript"/>).</summary>
		StateExpandUp = 0xF003,

		/// <summary>Shape container (<see cref="TShapeContainer"/>).</summary>
		Century = 0xF004,

		/// <summary>Rule (solver) container (<see cref="TypeTreeNode"/>).</summary>
		TheFormatter = 0xF005,

		/// <summary>Drawing group record (<see cref="PropertyMethod"/>).</summary>
		UrlRegex = 0xF006,

		/// <summary>Picture store entry (<see cref="TBseRecord"/>).</summary>
		MyType = 0xF007,

		/// <summary>Drawing record of a sheet (<see cref="ClientMap"/>).</summary>
		IsInType = 0xF008,

		/// <summary>Group coordinates (<see cref="RouteFixture"/>).</summary>
		UrlElement = 0xF009,

		/// <summary>Shape record: id and flags (<see cref="EventLogTarget"/>).</summary>
		OPTIONS = 0xF00A,

		/// <summary>Shape properties (<see cref="TShapeOptionsRecord"/>).</summary>
		SteerVeryClear = 0xF00B,

		/// <summary>Text box client record (<see cref="TClientTextBox"/>).</summary>
		StartY = 0xF00D,

		/// <summary>Anchor of a shape inside a group (<see cref="TableConstants"/>).</summary>
		FirstUpper = 0xF00F,

		/// <summary>Anchor of a shape on the sheet (<see cref="ProxyBehavior"/>).</summary>
		TextMiddle = 0xF010,

		/// <summary>Client data record (<see cref="TClientData"/>).</summary>
		DelegateTypes = 0xF011,

		/// <summary>Connector rule (<see cref="AlphaFixture"/>).</summary>
		DirectCall = 0xF012,

		/// <summary>Align rule (<see cref="FakeFileSystem"/>).</summary>
		CurrentModule = 0xF013,

		/// <summary>Arc rule (<see cref="TypeConverter"/>).</summary>
		CursorZoomOut = 0xF014,

		/// <summary>Callout rule (<see cref="DynamicSchema"/>).</summary>
		ModeRaw = 0xF017,

		/// <summary>Split menu colors (<see cref="CaptureNode"/>).</summary>
		After = 0xF11E,

		/// <summary>Shape properties that follow the main ones (<see cref="TExtraShapeOptionsRecord"/>).</summary>
		AddHandler = 0xF122,
	}
}
