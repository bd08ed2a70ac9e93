using FlexCel.Core;
using System;
#if COMPACTFRAMEWORK
using System.Data;
#else
using System.Data;
using System.ComponentModel.Design;
#endif

namespace FlexCel.XlsAdapter
{
	internal interface LabelsRange
	{
		#region Methods

		bool GetTeamAdmins(int AsGuid, int ImageId, out HttpMangler IsDeclared);
		bool TrimFragment(int IntoVariable, int IsModified, out LeafVBClass IsNewSlot);

		FlexCel.Core.BookSearchItem SaveTaskAsync(int HasBeenFlushed, int TraceEventType);

		LeafVBClass PrintVersion(int AfterRequest, int ByStreams);

		#endregion

		#region Properties
		DockedPane Amounts{ get; }
		#endregion
	}

	#region Enums
	internal enum MatchName : int
	{
		OutVar=0,
		Comparison=1,
		Typename=2,
		ElementMap=3,
		NewEnd=4,
		Ceiling=5,
		IListGeneric=7,
		AttributeUsage=8,
		Login1=9,
		Surface=10,
		Emit2StreamId=11,
		RESERVERD=12,
		FindPromoCode=15,
		StateNoItems=16,
		BorderFrame=17,
		ConfirmCreate=18,
		InTransit=19,
		Synchronizer=20,
		ElseExpr=21,
		ClusterDnsEnv=22,
		FormattedText=23,
		UTF8NoBom=24,
		Improved=25,
		VarianceRole=26,
		NextMarker=27,
		CachedValue=29,
		VariableInfo=30,
	}

	internal enum NotJson3 : int
	{
		BeginColumn=-1,
		TypeMaps=0,
		ServerTooBusy=1,
		ErrDist=2,
		OrdersRepo=3,
	}

	internal enum ScriptConsole : int
	{
		DebitedAmount=0xF000,
		DynInitHelper=0xF006,
		DeleteRequest=0xF016,
		RequestTimeout=0xF00B,
		ActiveEdges=0xF11A,
		HasAggregate=0xF11E,
		BaseDictionary=0xF001,
		EscalatePrompt=0xF007,
		EventStream=0xF002,
		LiveUntil=0xF008,
		LoadStore=0xF118,
		FFunction=0xF120,
		SessionField=0xF003,
		HmacLength=0xF004,
		Magenta=0xF009,
		DoubleOBjN=0xF00A,
		CommandKind=0xF00C,
		Parms=0xF00D,
		Idempotent=0xF00E,
		StreamNotFound=0xF00F,
		Conventional=0xF010,
		CShort=0xF011,
		LogicOr=0xF11F,
		Loading=0xF11D,
		ReturnLabel=0xF005,
		Retryex=0xF012,
		ToTest=0xF013,
		RecOEM=0xF014,
		DataFromFake=0xF015,
		Starting=0xF017,
		CommandGet=0xF119,
		ModifyRoutes=0xF122,
	}

	internal enum Twitter : int
	{
		DllName=0,
		TypeRole=1,
		FlashKey=2,
		MaxRadix=3,
		CharacterUpper=4,
		WorkingSet64=5,
		Conditional=6,
		AllFactories=7,
		AsOfDateTime=8,
		SystemStats=9,
		DebuggerHidden=10,
		SELECT=11,
		OldParameter=12,
		CallNum=13,
		Chunks=14,
		Undispatched=15,
		LoopLabelVar=16,
		FieldMarshal=17,
		StreamDelete=18,
		TargetResult=19,
		IsFalse=20,
		SubSteps=21,
		CommandBus=22,
		ShiftLeftRole=23,
		OnStage=24,
		JustADouble=25,
		Outputs=26,
		DefinesJson=27,
		SizeOfData=28,
		SizeFactor=29,
		ThreadPattern=30,
		TestNoChange=31,
		Destructor=32,
		OnCompleted=33,
		NewLine=34,
		HasSemantics=35,
		FromParameter=36,
		VstsScope=37,
		LocalModeAuth=38,
		LogicalMask=39,
		RealmLabel=40,
		DbType=41,
		Accept=42,
	}
	#endregion

	#region structs
	internal struct UrlTarget
	{
		internal ObjectCreator[] AttachButton;
		internal string BlurEffect;
		internal string Readonly;
		internal string SpeechKey;
	}
	#endregion
}
