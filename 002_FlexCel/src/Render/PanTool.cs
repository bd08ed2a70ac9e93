/*
 * Defines a numbered set of record kinds and a dispatcher that passes three of them, with their
 * record size, to per-kind handlers.
 */
namespace FlexCel.Render
{
	internal class PanTool
	{
        public void AtHourOfDay(byte[] data, FlexCel.Core.StopHost graphics)
        {
        }

        #region Private Methods
        /// <summary>
        /// Routes a record by kind: ExternKeyword, TfPos and AssemblyTable each go to their own
        /// handler with the record size, and any other kind falls to the default case and is
        /// skipped.
        /// </summary>
        private static void ProcessRecord(PixelateData recordType, long position, int recordSize)
        {
            PixelateData kind = recordType;
            switch (kind)
            {
                case PixelateData.ExternKeyword:
                    HandleFirstRecord(recordSize);
                    break;
                case PixelateData.TfPos:
                    HandleSecondRecord(recordSize);
                    break;
                case PixelateData.AssemblyTable:
                    HandleThirdRecord(recordSize);
                    break;
                default:
                    break;
            }
        }

        private static void HandleFirstRecord(int recordSize)
        {
        }

        private static void HandleSecondRecord(int recordSize)
        {
        }

        private static void HandleThirdRecord(int recordSize)
        {
        }
        #endregion
	}

	/// <summary>
	/// Members count up by one from ExternKeyword = 1 except where a value is set explicitly, so
	/// AttributeRole is 68.
	/// </summary>
	internal enum PixelateData
	{
		/// <summary>
		/// The first three values, 1 to 3, are the only kinds ProcessRecord acts on.
		/// </summary>
		ExternKeyword = 1,
		TfPos,
		AssemblyTable,
		Queues,
		DefaultExpr,
		Vector,
		SessionState,
		StateReadOnly,
		ContractType,
		IsShutdown,
		CbStkMax,
		Configurator,
		HalfBlock,
		ReadBufferSize,
		SysInfo,
		WriteHandlers,
		GetAgeButton,
		TypeRef,
		ForcedBreak,
		SourceCopy,
		WholeDocument,
		OAKLEY1536,
		MonitorExitSym,
		StringField,
		Graph2,
		Filter3,
		RecoveryAction,
		Hseparator4,
		SecondEventId,
		Services,
		Validator,
		StartIndex,
		Discard,
		Delimiters,
		StackDepth,
		BitwiseOr,
		RemoveBraces,
		D2sLookupY,
		Disconnected,
		BuildRequest,
		SecretUri,
		DragStarted,
		NotResolved,
		BlueChannel,
		Edited,
		RequestBodyKey,
		CurrentCall,
		ContextMock2,
		ThePattern,
		MHWNDSource,
		YubicoBox,
		SomeLocalTime,
		MaxForwards,
		FrameIndex,
		OrderBys,
		EolMarker,
		CntThreads,
		IsDBNullMethod,
		Birthday,
		IsSystemObject,
		ActualPos,
		SmartPolicy,
		ExternAlias,
		RelyingParty,
		TheEtagRequest,
		Senders,
		UnexpectedEOF,
		AttributeRole,
		/// <summary>
		/// Set to 70, which leaves 69 without a member; counting resumes from here, so
		/// FtCreationTime is 106.
		/// </summary>
		Called = 70,
		NullableOfT,
		Dict1,
		Tparams,
		DateTimeUpper,
		RaiseEventRole,
		EventMessage,
		ColorInHigh,
		FindLoops,
		SignedMessages,
		ShardRouter,
		SendStream,
		Compatibles,
		ArgNamesCache,
		Animating,
		Salt1,
		GroupHasItems,
		CompiledType,
		AllLower,
		ReorderEvents,
		NoBody,
		LocalMarkA,
		TheUrlResolver,
		FnDo14,
		NEButton,
		Lookup36,
		ResourceXsd,
		Delete,
		Foldings,
		LeftParen,
		TestModelJson,
		DeviceName,
		Ellipsized,
		VerMajor,
		BottomHeight,
		SetMemberCall,
		FtCreationTime,
		/// <summary>
		/// Set to 108, skipping 107; the run continues to Confirmed at 116.
		/// </summary>
		PropertyTest = 108,
		GetExpression,
		Ldsflda,
		TpSize,
		HasPaddingLeft,
		AllSpecInt,
		Detail,
		RequestContext,
		Confirmed,
		/// <summary>
		/// Set to 118, skipping 117; XamlCodeBehind, the last member, is 122.
		/// </summary>
		ServerError = 118,
		STACKALLOC,
		MatchRegex,
		ParamId,
		XamlCodeBehind
	}
}
