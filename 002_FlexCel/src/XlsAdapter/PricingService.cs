/*
 * An int enum of codes forming a contiguous block from 0xF000 to 0xF017, plus a sparse set between
 * 0xF118 and 0xF122.
 */
namespace FlexCel.XlsAdapter
{
	internal enum PricingService
	{
		DefaultHeight = 0xF005,
		EmptyIndexMap = 0xF000,
		/// <summary>
		/// The decimal members fill gaps in the hex sequence: 61441, 61442, 61444 and 61449 equal
		/// 0xF001, 0xF002, 0xF004 and 0xF009, so no value repeats.
		/// </summary>
		Chars = 61441,
		SecureToken = 61442,
		BackwardReader = 0xF003,
		IsCompleted = 61444,
		Adjustment = 0xF007,
		NonExactMatch = 0xF008,
		SchemeField = 61449,
		PInvokeMethod = 0xF00A,
		NewBsonInt32 = 0xF00B,
		EnumKeyword = 0xF00C,
		ShortInlineI = 0xF00D,
		UShort = 0xF00E,
		Initializers = 0xF00F,
		TopicClient = 0xF010,
		LoopLocals = 0xF011,
		RefKeywordRole = 0xF012,
		EditorOptions = 0xF013,
		RealMemberName = 0xF014,
		ABSTRACT = 0xF015,
		LengthTable = 0xF016,
		Success = 0xF017,
		Headers = 0xF006,
		LabelOutput = 0xF11D,
		SpinInHigh = 0xF11E,
		CacheEntries = 0xF11F,
		ExternalUrl = 0xF120,
		Schema = 0xF11A,
		FakeDnsIpsEnv = 0xF118,
		DbgStart = 0xF119,
		DynamicErasure = 0xF122
	}
}
