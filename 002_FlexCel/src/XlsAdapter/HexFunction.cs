/*
 * Groups three optional records and a DotChildC that the constructor always creates.
 * WriteUndefined makes a shallow copy and then replaces each reference field with a copy made for
 * the given HorzJoinRec, while MessageFormat comes across with the shallow copy. FillBuffer writes
 * the parts in a fixed order, and ShowMailList adds one term per part under the same conditions,
 * so the two must change together.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class HexFunction
	{
		internal TableCommand FeedUrl;
		internal IsPartial FullPathName;
		internal bool MessageFormat;
		internal AQueryClause XmlMetadata;
		internal DotChildC CachePath;

		#region Public methods
		public HexFunction()
		{
			CachePath = new DotChildC();
		}
		#endregion

		internal HexFunction WriteUndefined(HorzJoinRec DelegateThread)
		{
			// MemberwiseClone alone would leave the copy sharing its records with this instance,
			// so each reference field is replaced below.
			HexFunction Result = (HexFunction)MemberwiseClone();
			Result.FeedUrl = (TableCommand)SetUpFixture.EmitEmbedded(FeedUrl, DelegateThread);
			Result.FullPathName = (IsPartial)SetUpFixture.EmitEmbedded(FullPathName, DelegateThread);
			Result.XmlMetadata = (AQueryClause)SetUpFixture.EmitEmbedded(XmlMetadata, DelegateThread);
			Result.CachePath = CachePath.OnSending(DelegateThread);
			return Result;
		}

        internal void FillBuffer(RenderStatus Info, BsonInfo Serialize2, bool StackBudgetWork)
        {
            if (FeedUrl != null)  FeedUrl.IsMinima(Info, Serialize2, 0);
            if (FullPathName != null)  FullPathName.IsMinima(Info, Serialize2, 0);
            // The SpecificReader part depends on MessageFormat as well as StackBudgetWork, so
            // ShowMailList must test the same pair.
            if (MessageFormat && !StackBudgetWork)
                SpecificReader.HeaderNameFor(Info);
            if (XmlMetadata != null)  XmlMetadata.IsMinima(Info, Serialize2, 0);
            CachePath.Rulesets(Info, Serialize2);
        }

		internal int ShowMailList(bool StackBudgetWork)
		{
			return (FeedUrl == null ? 0 : FeedUrl.OnEndRequest()) +
				(this.FullPathName == null ? 0 : this.FullPathName.OnEndRequest()) +
				(MessageFormat && !StackBudgetWork ? SpecificReader.SetCultureInfo() : 0) +
				(XmlMetadata == null? 0: XmlMetadata.OnEndRequest()) +
				CachePath.ParseSpan();
		}
		
		internal void MakeName() { }
	}
}
