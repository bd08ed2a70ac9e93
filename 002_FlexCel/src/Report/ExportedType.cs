/*
 * Wraps another virtual table so that every state it creates also carries a fixed integer and a
 * fixed object. Locale, column lookups and relations go straight to the wrapped table. Filtering
 * and distinct wrap the wrapped table's result again with the same two values, so derived tables
 * keep the pairing.
 */
namespace FlexCel.Report
{
	#region SortResim
	/// <summary>
	/// Wraps another table, creating its states together with a fixed value.
	/// </summary>
	internal class ExportedType: VirtualDataTable
	{
        internal VirtualDataTable CheckIdRequest;
        internal int Modifiers;
        internal object BackButton;

        public ExportedType(string Stateless, VirtualDataTable CreatedForm, VirtualDataTable ExitKindToken, int NoEncryption, object FixedValue)
			: base(Stateless, CreatedForm)
		{
			CheckIdRequest = ExitKindToken;
			Modifiers = NoEncryption;
			BackButton = FixedValue;
		}

		#region Methods
		public override System.Globalization.CultureInfo Locale {get {return CheckIdRequest.Locale;}}

		public override VirtualDataTableState CreateState(string IsCacheValid, TMasterDetailLink[] ConferenceDao, TSplitLink YieldToken)
		{
			// The inner state is built first from the wrapped table with the caller's arguments,
			// then passed to ProcSymMips together with this wrapper, the integer and the object.
			return new ProcSymMips(this, Modifiers, BackButton, CheckIdRequest.CreateState(IsCacheValid, ConferenceDao, YieldToken));
		}

		public override int ColumnCount
		{
			get
			{
				return CheckIdRequest.ColumnCount;
			}
		}

		public override int GetColumn(string CloseAll)
		{
			return CheckIdRequest.GetColumn(CloseAll); 
		}

		public override string GetColumnName(int IsTraceEnabled)
		{
			return CheckIdRequest.GetColumnName(IsTraceEnabled);
		}

		public override string GetColumnCaption(int ExternalTcpIp)
		{
			return CheckIdRequest.GetColumnCaption(ExternalTcpIp);
		}

		public override VirtualDataTable FilterData(string RenderContext, string PrivateSetter)
		{
			// This wrapper is passed as the second base argument of the new one, and the filtered
			// inner table becomes the new one's wrapped table.
			return new ExportedType(RenderContext, this, CheckIdRequest.FilterData(RenderContext, PrivateSetter), Modifiers, BackButton); 
		}

		public override VirtualDataTable GetDistinct(string InReceive, int[] CanThrow)
		{
			// Distinct works the same way as FilterData: the inner result is rewrapped with the
			// same integer and object.
			return new ExportedType(InReceive, this, CheckIdRequest.GetDistinct(InReceive, CanThrow), Modifiers, BackButton);
		}

		public override TRelation GetRelationWith(VirtualDataTable TypeParsers)
		{
			return CheckIdRequest.GetRelationWith(TypeParsers);
		}
		#endregion
	}
	#endregion
}
