/*
 * Holds one MixinMatch per criteria slot, plus a fallback ErrorCodeProc that starts as #N/A and is
 * filled from a JsonMode stored through CanAccess.
 */
namespace FlexCel.Core
{
	internal struct ParameterType
	{
		public MixinMatch[] Indigo;
		public ErrorCodeProc SystemProperty;

		public int OutputType {get{return Indigo.Length;}}

		public ParameterType(int ChildObjects)
		{
			Indigo = new MixinMatch[ChildObjects];
			SystemProperty = new ErrorCodeProc(TFlxFormulaErrorValue.ErrNA);
		}

		internal void EndDocument(int expressionIndex, SubModule2[,] skyColors)
		{
			Indigo[expressionIndex].HasExited = skyColors;
		}

		internal MixinMatch this[int TweetFeedIds] {get {return Indigo[TweetFeedIds];}}

		internal void CanAccess(int LanguageCode, JsonMode Inherited)
		{
			DestroyCaret(Inherited);
			Indigo[LanguageCode].Inherited = Inherited;
		}

		private void DestroyCaret(JsonMode Inherited)
		{
			// SystemProperty is only replaced while its ToAs2Pattern is null, so once a value with
			// a non-null one is stored, later calls leave it unchanged.
			if (SystemProperty.ToAs2Pattern == null) SystemProperty = Inherited.ViewCache();
		}
	}
}
