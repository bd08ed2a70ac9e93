namespace FlexCel.Core
{
	/// <summary>
	/// Placeholder for a function the engine cannot evaluate.
	/// </summary>
	internal sealed class Binary : IsTypeFunction
	{
		private LoggerCacheKey Resolving;

		internal Binary(int SystemFlags, LoggerCacheKey Tracks):
			base(SystemFlags)
		{
			Resolving = Tracks;
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return Resolving;
			}
		}


		/// <summary>
		/// Changes the token kind on this instance and returns it, so any holder of this object
		/// sees the change.
		/// </summary>
		internal override IsTypeFunction CountCommit(LoggerCacheKey ScopeOption, OpenIdButton SecondOne)
		{
			Resolving = ScopeOption;
			return this;
		}


		/// <summary>
		/// Every evaluation records a FormulaTooComplex issue on the context and returns #N/A.
		/// </summary>
		internal override object ReadUInt16(CommandScript Commands, LeafMethodList ResponseCodec, DataReportBase LineContent, PintaCore MainWindowBusy, Manifest UrlReferrer)
		{
			ResponseCodec.CleanName(TUnsupportedFormulaErrorType.FormulaTooComplex, string.Empty);
			return TFlxFormulaErrorValue.ErrNA;
		}


		internal override bool TimeEncode(IsTypeFunction LastMessage)
		{
			if (!base.TimeEncode(LastMessage)) return false;

			Binary b = LastMessage as Binary;
			if (b == null) return false;
			// The argument count and the token kind must both match.
			return b.ExternalIpEnv == this.ExternalIpEnv && b.Resolving == this.Resolving;

		}
	}

}
