/*
 * Holds four optional numbers, several optional tag references and an AnyActionMatch, and can copy
 * them into a new instance. ExpectInt32 assigns every field directly except BaseMethod, which goes
 * through AnyActionMatch.InstanceMethod.
 */
namespace FlexCel.XlsAdapter
{
	#region CacheAttribute
	internal class CacheAttribute
	{
        internal double? SpeechRegion;
        internal double? EnumVal;
        internal double? PageWrite;
        internal double? Initiated;

        internal QnADialog? CActions;
        internal AXmlTag? ObjectType;
        internal AXmlTag? SystemFilename;
        internal AXmlTag? TotalCommits;
        internal AXmlTag? RequestPathKey;

        public AnyActionMatch BaseMethod;

        internal CacheAttribute()
		{
		}

		internal CacheAttribute ExpectInt32()
		{
			return new CacheAttribute() { CActions = CActions, ObjectType = ObjectType, SystemFilename = SystemFilename, TotalCommits = TotalCommits, RequestPathKey = RequestPathKey, SpeechRegion = SpeechRegion, EnumVal = EnumVal, PageWrite = PageWrite, Initiated = Initiated, BaseMethod = AnyActionMatch.InstanceMethod(BaseMethod)};
		}

		internal void CreateMiniNode(AutoHideBox SomeField2)
		{
            // BaseMethod is passed by reference, so ShowDialog may replace the stored value.
            AnyActionMatch.ShowDialog(ref BaseMethod, SomeField2);
		}
	}
	#endregion
}
