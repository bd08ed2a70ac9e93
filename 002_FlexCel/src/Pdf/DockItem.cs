#pragma warning disable 109

namespace FlexCel.Pdf
{
	/// <summary>
	/// Each nonzero member is a single distinct bit, so any combination can be stored in one int
	/// without collisions.
	/// </summary>
	[System.FlagsAttribute]
	enum DockItem
	{
		/// <summary>
		/// The zero member sets no bits, so HasFlag(UTF8NoBom) is always true; test for it with
		/// equality instead.
		/// </summary>
		UTF8NoBom = 0x00000000, // UTF8NoBom
		OriginalStream = 0x00000001, // OriginalStream
		RemoveMethod = 0x00000002, // RemoveMethod
		STRING = 0x00000004,
		Initialized = 0x00000008,
		Conflict = 0x00000010,
		TimerHandle = 0x00000020, // TimerHandle
		MessageBus = 0x00000040, // MessageBus
		Bootstrapper = 0x00000080, // Bootstrapper
	} ; // DockItem
} // namespace FlexCel.Pdf
