/*
 * Abstract base for series data, holding two sequence counters, an Authenticator, shape properties
 * and an InputMessage. BuildLambda clones by asking the subclass for a blank instance through
 * NullableValue and then filling it with AddNextItems, which overrides can extend. The
 * Legend-region hooks forward to Input.SEMICOLON and do nothing when Input or SEMICOLON is null.
 * Subclasses supply GetScopeUri and VisitMember, and RequestGC is a standalone static helper.
 */
using System;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal abstract class Configurations
	{
        internal long OrigSeq;
        internal long CntUsage;
		internal Authenticator Input;
		internal TObjectProperties Caption;
		public InputMessage IpBoth;

        protected Configurations() { }

		/// <summary>
		/// RangeValidator must be non-null. The counters are copied by value, Input through
		/// DeleteNonce and Caption through ICloneable only when set, and IpBoth through
		/// InputMessage.TestDecimal, which is called even when IpBoth is null.
		/// </summary>
		public virtual void AddNextItems(Configurations RangeValidator)
		{
            RangeValidator.OrigSeq = OrigSeq;
            RangeValidator.CntUsage = CntUsage;
			if (Input != null) RangeValidator.Input = Input.DeleteNonce(); 
			if (Caption != null) RangeValidator.Caption = (TObjectProperties)((ICloneable)Caption).Clone(); 
			RangeValidator.IpBoth = InputMessage.TestDecimal(IpBoth);
		}

		public abstract Configurations NullableValue();
		
		#region Legend
		public Configurations BuildLambda() 
		{
			Configurations NewObj = NullableValue();
			AddNextItems(NewObj);
			return NewObj;
		}

		internal void InstallService(WhereChildA AssertUser)
		{
			// IpBoth is passed by ref, so AddStatement may replace the field itself.
			InputMessage.AddStatement(ref IpBoth, AssertUser);
		}

		internal virtual void EscapedQuote(TXlsCellRange QueueCount, int ClientState, int IsEndOfStream, CoreTick FloatValue)
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.SetToken(QueueCount, ClientState, IsEndOfStream, FloatValue);
		}

		internal virtual void FromSlaveOk(TXlsCellRange NeedTime, int DeleteRole, int Probability, CoreTick IdCodeKey)
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.Explain(NeedTime, DeleteRole, Probability, IdCodeKey);
		}

		internal virtual void RemoveTail(string ForToken, string Information)
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.TransferToCall(ForToken, Information);
		}

		internal virtual void Grouping1(CoreTick FavoriteSiteId)
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.ReaderSkip(FavoriteSiteId);
		}

		internal virtual void ExplicitType()
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.LayerPush();
		}

		internal virtual void InterfaceNames(int MediaPath, int ShowIcon, CoreTick LinkMetaData)
		{
			if (Input != null && Input.SEMICOLON != null) Input.SEMICOLON.GetBlobRequest(MediaPath, ShowIcon, LinkMetaData);
		}

		internal virtual bool RemoveAt()
		{
			// False whenever Input or SEMICOLON is missing; the && chain stops before
			// AssignRenderer is reached.
			return (Input != null && Input.SEMICOLON != null && Input.SEMICOLON.AssignRenderer());
		}


        #endregion

		public abstract ChartSeries GetScopeUri(ExcelFile ProgressSpeed, Placemark LineId, int IsUnique, bool PageEnumerator, bool Brands, bool UserUrl, double TextViewState, ResourceLoader KeyType, bool RelativePath, int IntRange);

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		public virtual ChartBubbleSeries HandleJoins(ExcelFile ActionMethod, Placemark ReleaseDate, int UpdateObject, bool VisibilityMask, bool NullOne, ResourceLoader SchedulerName, bool Expand)
		{
			return null;
		}

		public abstract void VisitMember(ExcelFile IsSecure, int NotIgnored, ChartSeries SchemaProvider, int ImageAlign);

		public static ModuleWriter RequestGC(ExcelFile InfoLink, int ReplyEmails, string ShortValue)
		{
			// InfoLink must be non-null, because its sheet name for ReplyEmails is read here.
			// OnInvertCase runs on the builder before ParseBuffer, and that result is wrapped in a
			// ModuleWriter.
			FlexCel.Core.AdoConstants ProcessType = new FlexCel.Core.AdoConstants(InfoLink, ReplyEmails, true, ShortValue, true, false, true, InfoLink.GetSheetName(ReplyEmails), TFmReturnType.Ref, true);
			ProcessType.OnInvertCase();
			return new ModuleWriter(ProcessType.ParseBuffer());
		}

	}
}
