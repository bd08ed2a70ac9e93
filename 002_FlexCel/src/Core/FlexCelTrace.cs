using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Reports the errors that FlexCel can work around, such as a damaged image or a name it could not read, without
/// stopping what it is doing. Subscribe to <see cref="OnError"/> to see them.
/// </summary>
public static class FlexCelTrace
{
	private static bool FEnabled = true;

	/// <summary>
	/// Raised for each error reported with <see cref="Write"/> while <see cref="Enabled"/> is true.
	/// </summary>
	public static event Action<TFlexCelErrorInfo> OnError;

	/// <summary>
	/// When false, errors are not reported. True by default.
	/// </summary>
	public static bool Enabled
	{
		get { return FEnabled; }
		set { FEnabled = value; }
	}

	/// <summary>
	/// True when reporting is enabled and someone listens to <see cref="OnError"/>. Callers test it before they
	/// build the message of an error.
	/// </summary>
	public static bool HasListeners => FEnabled && OnError != null;

	/// <summary>
	/// Reports an error to the listeners of <see cref="OnError"/>, when reporting is enabled.
	/// </summary>
	public static void Write(TFlexCelErrorInfo e)
	{
		if (!FEnabled) return;
		Action<TFlexCelErrorInfo> handler = OnError;
		if (handler != null) handler(e);
	}

	#region Other names
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool AccessorFirst => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool AdapterType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool AsObjectId => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Cached => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool ChunksCount => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool CollectionType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool CommentUri => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Condition => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool ControllerType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool CreatedOnUtc => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool CurrentPath => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool CustomerÆøå => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool DelegateType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool DeletedSize => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool HasVariables => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool ImageSize => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool IndexSize => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool InitialValue => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool IsAtLineBegin => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool IsLeaf => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool JsonResponses => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Language => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool LineCount => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool LogOnType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool MainToolBar => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool MenuBar => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool MimeType => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool NoConflicts => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Offset => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool OtherIds => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Process => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool Product => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool RankCodeKey => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool SubProperty1 => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool TitlebarHeight => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool UseV1MD5 => HasListeners;
	/// <summary>Same as <see cref="HasListeners"/>.</summary>
	public static bool VarianceToken => HasListeners;
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void AddWithAlias(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void AsImage(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void AssertHelper(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void ComputeSum(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void CronSchedule(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void Defiddler(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void EchoValue(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void GetGetMethod(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void GetMetaInfo(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void GetUnvisited(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void IsBaseOf(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void IsExtension(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void IsRedirectable(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void LineBreak(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void NewLines2(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void NodeStart(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void RSeqCountWorks(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void ReadInt8(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void RebuildBundles(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void ReleaseContext(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void SetCursor(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void SetMaxSize(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void ShortDateTest(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void StoreDurably(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void Substitute9(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TestLengthTwo(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TestNotEquals(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TestOutReplace(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TestSkip(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TestSkipWhile(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TextInput(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void ToBsonDocument(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void TransStart(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void UnFrameData(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void Unpublish(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void VarWrapsVar(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void WarningDisable(TFlexCelErrorInfo e) { Write(e); }
	/// <summary>Same as <see cref="Write"/>.</summary>
	public static void WriteNull(TFlexCelErrorInfo e) { Write(e); }
	#endregion
}
