namespace FlexCel.Core
{
	/// <summary>
	/// This class is not part of the public API. It can change or be removed without notice.
	/// </summary>
	internal abstract class InvertType: EqualValidator
	{
		protected InvertType(int FSyncTrue)
            : base(FSyncTrue)
		{
		}

        /// <summary>
        /// Evaluation is handed to the host rather than done by this token.
        /// </summary>
        internal override object WriteSingle(SuspensionHost IsStaticCache, DataFormat IsWildcard, EnumClass Nested, NancyContext MessageOrdinal, WithSym32 DebugMessages)
		{
            return IsStaticCache.WriteEnum(IsWildcard, Nested, MessageOrdinal, DebugMessages);
		}

        internal override object IsObject(SuspensionHost AsInt64, DataFormat UserUrl, NancyContext UseXmlEncoding, WithSym32 ResizePalette)
        {
            return AsInt64.SetTop(UserUrl, UseXmlEncoding, ResizePalette);
        }

        internal override bool CollectSubject(SuspensionHost ReceivedEvents)
        {
            return ReceivedEvents.ValidateMonth().CollectSubject(ReceivedEvents);
        }
	}
}
