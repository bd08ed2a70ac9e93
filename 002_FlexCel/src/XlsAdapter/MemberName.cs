/*
 * Holds a number-format entry as an id plus its format text, read from a byte buffer or built from
 * a string. Its methods check the id range, write the entry, report its size and compare entries
 * by both fields.
 */
namespace FlexCel.XlsAdapter
{
	internal class MemberName : OrderDtoString
	{
		private readonly int InlinePhi;
		private readonly string JsClustered;
		
		/// <summary>
		/// The id comes from the first bytes, and the text is decoded starting at offset 2.
		/// </summary>
		internal MemberName(int equalsKeyword, byte[] baseInput)
		{
			InlinePhi = FlexCel.Core.HexFixture.ApplyWith(baseInput, 0);
			long newPos;
			QueueStats.EmitEquality(true, baseInput, 2, false, 0, out JsClustered, out newPos);
		}

		/// <summary>
		/// A null text or one longer than 255 characters throws, unless recovery is requested. In
		/// that case it is only traced when tracing is on, and the text is still stored. A negative
		/// id always throws.
		/// </summary>
		internal MemberName(string ListingContext, int JobStoreType, bool CommitStampEnd, string ContentVisible)

		{
			if (ListingContext == null || ListingContext.Length > 255) 
			{
				if (CommitStampEnd) 
				{
					if (FlexCel.Core.FlexCelTrace.HasVariables)
					{
						string CodeContent = ListingContext == null?"":ListingContext;
						FlexCel.Core.FlexCelTrace.TestNotEquals(new FlexCel.Core.TRecoveryInvalidFormat(
							XlsMessages.GetString(XlsErr.RecoveryInvalidFormat), ContentVisible, CodeContent));
					}
				} 
				else XlsMessages.ThrowException(XlsErr.ErrInvalidFormatStringLength, ListingContext);
			}

			if (JobStoreType < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);
			this.InlinePhi = JobStoreType;
			this.JsClustered = ListingContext;
		}


		internal int RequiredList {get {return InlinePhi;}}
		internal string IsWrapper {get {return JsClustered;}}

		internal override void CreateEdge(JsonFormatter NumberScanned, int CanExecute, LeafFriendFcn PropertyFunc)
		{
			// Ids outside 0..0x17E (382) are rejected before anything is written; AddRange uses
			// the same check.
			if (InlinePhi < 0 || InlinePhi > 0x17E)
				XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);
			base.CreateEdge (NumberScanned, CanExecute, PropertyFunc);
			NumberScanned.WriteToElement(0x1E);
			NumberScanned.InlineAssembly(IsWrapper);
		}

		protected override OrderDtoString ASeqIEnumWorks(TConditionalFormatList StringA)
		{
			// The copy has recovery off, so a text that was accepted only under recovery makes
			// this copy throw.
			return new MemberName(JsClustered, InlinePhi, false, "");
		}

		internal override void AddRange(OemSymbol BufferState, LogEnabler TokenScope, int SourceFilePath)
		{
			if (InlinePhi < 0 || InlinePhi > 0x17E)
				XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId);

			MongoException cs = new MongoException(MvxStoreSetup.CurrentNSVar, IsWrapper, (FlexCel.Core.TRTFRun[])null, false);
			byte[] csbin = new byte[cs.PutDefault()];
			cs.GetImageUrl(csbin, 0);

			// The record length is the encoded text plus 2 for the id, which is written first.
			BufferState.IsHostInList(xlr.FORMAT, (ushort)(csbin.Length+2));
			BufferState.AddRight((ushort)InlinePhi);
			BufferState.AddNonceRow(csbin, 0, csbin.Length);
		}

		/// <summary>
		/// For example, text encoding to 10 bytes gives 12 here, and OnToolAdded adds the 4 header
		/// bytes for 16.
		/// </summary>
		internal override int SetFlag()
		{
			MongoException cs = new MongoException(MvxStoreSetup.CurrentNSVar, IsWrapper, (FlexCel.Core.TRTFRun[])null, false);
			return 2 + cs.PutDefault();
		}

		internal override int OnToolAdded() 
		{ 
			return 4 + SetFlag(); 
		}

		internal override int Callstack
		{
			get
			{ 
				return (int)xlr.FORMAT;
			}
		}

		/// <summary>
		/// Two entries are equal only when both the id and the text match, which keeps this
		/// consistent with GetHashCode.
		/// </summary>
		public override bool Equals(object MessageBuilder)
		{
			MemberName xfe = MessageBuilder as MemberName;
			if (xfe == null) return false;

			return xfe.JsClustered == this.JsClustered && xfe.InlinePhi == this.InlinePhi;
		}

		public override int GetHashCode()
		{
			// The hash combines the id with the text hash; a null text hashes as 0.
			return FlexCel.Core.QSimCNOT.BitwiseOr(InlinePhi, JsClustered == null ? 0 : JsClustered.GetHashCode());
		}
	}
}
