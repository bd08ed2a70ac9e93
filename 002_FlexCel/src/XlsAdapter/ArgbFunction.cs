/*
 * Holds the settings for one direction of a series' error bars. DerivedDto.HttpUrl4 fills it, and
 * DerivedDto.GetFile turns it back into TChartErrorBars. It stores the direction, bar type, error
 * type, the inverse of the T-shape flag, the numeric value, an optional line format, and two
 * optional custom value sources: AsyncWaitEvent for the plus side and IsParams for the minus side.
 * CreateChildEnv builds a duplicate entry. The remaining methods forward one call to both sources,
 * skipping whichever is null.
 */
using FlexCel.Core;
using FlexCel.Charts;


namespace FlexCel.XlsAdapter
{
	internal class ArgbFunction
	{
		internal DbiHeader RenamedField;
		internal MemberAccess InMeasure;
		/// <summary>
		/// Isrestrict is what a FixedValue error type maps to, so an entry whose PollRate is never
		/// set converts back as FixedValue.
		/// </summary>
		internal BsonException PollRate = BsonException.Isrestrict;
		/// <summary>
		/// Stored as the negation of TChartErrorBars.IsTShaped, so true means not T-shaped; GetFile
		/// negates it again.
		/// </summary>
		internal bool ShowScheduled;
		internal ImageMetadata AsyncWaitEvent;
		internal ImageMetadata IsParams;
		internal double ConsumerKey;
		internal TObjectProperties NumLdloc;
		public AudienceScope MdSpecialName;

		internal ArgbFunction CreateChildEnv()
		{
			ArgbFunction res = new ArgbFunction();
			res.RenamedField = this.RenamedField;
			res.InMeasure = this.InMeasure;
			res.PollRate = this.PollRate;
			res.ShowScheduled = this.ShowScheduled;
	
			// A null source stays null in the new entry; otherwise the new entry takes what
			// Comeback() returns rather than having the field assigned directly.
			if (this.AsyncWaitEvent != null) res.AsyncWaitEvent = this.AsyncWaitEvent.Comeback();
			if (this.IsParams != null) res.IsParams = this.IsParams.Comeback();
	
			res.ConsumerKey = this.ConsumerKey;

			if (this.NumLdloc != null) res.NumLdloc = (TObjectProperties)this.NumLdloc.Clone();
					
	        res.MdSpecialName = AudienceScope.ObjectEquals(this.MdSpecialName);
	
	        return res;
		}


		internal void CanSubstitute(XmlBamlReader xr)
		{
			AudienceScope.IsElement(ref MdSpecialName, xr);
	    }

        internal void MoveViewUp(TXlsCellRange maxRange, int oldSameName, int quewide, FooLayout Analoge)
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.CreateThunk(maxRange, oldSameName, quewide, Analoge);
            if (IsParams != null) IsParams.CreateThunk(maxRange, oldSameName, quewide, Analoge);
        }

        internal void ProcessOne(TXlsCellRange prev, int mostRestrictiveDurationType, int newSameName, FooLayout Additional_Queries)
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.ExpectInt32(prev, mostRestrictiveDurationType, newSameName, Additional_Queries);
            if (IsParams != null) IsParams.ExpectInt32(prev, mostRestrictiveDurationType, newSameName, Additional_Queries);
        }

        internal void EndWritePages(string questBegin, string questEnd)
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.BackquotesWork(questBegin, questEnd);
            if (IsParams != null) IsParams.BackquotesWork(questBegin, questEnd);
        }

        internal void GetImageUrl(FooLayout visible)
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.CopyStream(visible);
            if (IsParams != null) IsParams.CopyStream(visible);
        }

        internal void TryGetService()
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.AddPartCommand();
            if (IsParams != null) IsParams.AddPartCommand();
        }

        internal void CtorDefault(int Width, int con, FooLayout Password)
        {
            if (AsyncWaitEvent != null) AsyncWaitEvent.CreateAssetUrl(Width, con, Password);
            if (IsParams != null) IsParams.CreateAssetUrl(Width, con, Password);
        }

        internal bool ItemQuestion3()
        {
            // Short-circuits: the plus source is asked first, and IsParams is not called when that
            // already returned true.
            if (AsyncWaitEvent != null && AsyncWaitEvent.Create2DArray()) return true;
            if (IsParams != null && IsParams.Create2DArray()) return true;
            return false;
        }
    }
}
