using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EpochManager : SensorData
	{
		private int PrivateMeta;
		internal bool EdgeStatus;
		internal int JobType;
		private readonly string MaxGeneration;
		private readonly int FdReservedMask; 
		private TExcelColor ASSIGN;
		private readonly TFlxFontStyles GcRequested;
		private readonly TFlxUnderline BoxedFalse;
		private readonly byte DarkRed;
		private readonly byte DoRTBootstrap;
		private TFontScheme ExpectedType;
		private readonly bool TimeRange;
		private readonly byte EndDate;
        internal TargetEndpoint ObjectCreation;



        /// <summary>
        /// Reads each field from the bytes through FlashProvider and decodes the name with the
        /// given encoding; the scheme is not read here and keeps its default.
        /// </summary>
        internal EpochManager(int FoldersPath, byte[] Counter9, System.Text.Encoding IsCaptured)
		{
			CanProcess3(FoldersPath);
			FlashProvider f = new FlashProvider(Counter9);
			MaxGeneration = f.GetTop(IsCaptured);
			FdReservedMask = f.FormsService;
			ASSIGN = TExcelColor.PostEvents(f.FamilyName);
			GcRequested = f.GeoNear();
			BoxedFalse = f.WriteGuidHeap();
			DarkRed = f.TimeFormatDay;
			DoRTBootstrap = f.ActivityType;
			TimeRange = f.LastRecord;
			EndDate = f.WaitingForLock;
		}

		/// <summary>
		/// Shared by both constructors and by cloning: it keeps the record id, sets EdgeStatus to
		/// true and sets JobType to -1.
		/// </summary>
		private void CanProcess3(int SourceCodeLine)
		{
			PrivateMeta = SourceCodeLine;
			EdgeStatus = true;
			JobType = -1;
		}


		internal EpochManager(TFlxFont TopFrames)
			: this(TopFrames, true)
		{
		}

		/// <summary>
		/// EdgeStatus is overwritten after CanProcess3; TimeRange and EndDate have no source in
		/// TFlxFont and stay false and 0.
		/// </summary>
		internal EpochManager(TFlxFont OPIdentifier, bool BufferedEvents)
		{
            CanProcess3(49);
			EdgeStatus = BufferedEvents;

			MaxGeneration = OPIdentifier.Name;
			FdReservedMask = OPIdentifier.Size20;
			ASSIGN = OPIdentifier.Color;
			GcRequested = OPIdentifier.Style;
			BoxedFalse = OPIdentifier.Underline;
			DarkRed = OPIdentifier.Family;
			DoRTBootstrap = OPIdentifier.CharSet;
			ExpectedType = OPIdentifier.Scheme;
		}

		private byte[] AtomDigits(IFlexCelPalette RenewalDate)
		{
			BinderNarc fm = new BinderNarc(AuthFlow.TestContainer, MaxGeneration, (TRTFRun[])null, true);

			// The buffer is a fixed part of FlashProvider.MailSourceType bytes followed by the
			// encoded name, which ReplyTryAgain writes at that offset at the end.
			byte[] ret = new byte[FlashProvider.MailSourceType + fm.BeforeStart()];
			FlashProvider f = new FlashProvider(ret);

			// The height is stored as 20 times the font size, so it is clamped to the minimum and
			// maximum sizes times 20; a value below the minimum is raised to it.
			int height = FdReservedMask;
			if (height < FlxConsts.Min_FontSize * 20) height = (int)FlxConsts.Min_FontSize * 20;
			if (height > FlxConsts.Max_FontSize * 20) height = (int)FlxConsts.Max_FontSize * 20;
			f.FormsService = height;

			// Builds the option bits. For example, italic plus shadow gives 0x02 | 0x20 = 0x22;
			// TimeRange adds 0x01, and a single underline also adds 0x04.
			int BCommand = 0;
			if ((GcRequested & TFlxFontStyles.Italic) != 0) BCommand |= 0x02;
			if ((GcRequested & TFlxFontStyles.StrikeOut) != 0) BCommand |= 0x08;
			if ((GcRequested & TFlxFontStyles.Outline) != 0) BCommand |= 0x10;
			if ((GcRequested & TFlxFontStyles.Shadow) != 0) BCommand |= 0x20;
			if ((GcRequested & TFlxFontStyles.Condense) != 0) BCommand |= 0x40;
			if ((GcRequested & TFlxFontStyles.Extend) != 0) BCommand |= 0x80;
			if (TimeRange) BCommand |= 0x01;
			if (BoxedFalse == TFlxUnderline.Single) BCommand |= 0x04;
			f.CreatesType = BCommand;
			// The color is converted against the palette, and ObjectCreation is passed by
			// reference so that call may update it.
			f.FamilyName = IsAutoLayout.ProcessWrites(RenewalDate, TAutomaticColor.Font, ref ObjectCreation);

			// Bold maps to a weight of 700, and anything else to 400.
			if ((GcRequested & TFlxFontStyles.Bold) != 0) f.Expando = 700;
			else f.Expando = 400;

			if ((GcRequested & TFlxFontStyles.Subscript) != 0) f.PROMPT = 2;
			else if ((GcRequested & TFlxFontStyles.Superscript) != 0) f.PROMPT = 1;
			else f.PROMPT = 0;

			// Underline codes: single is 1, double is 2, single accounting is 0x21, double
			// accounting is 0x22, and any other value is 0.
			switch (BoxedFalse)
			{
				case TFlxUnderline.Single:
					f.MainWindowBusy = 1;
					break;
				case TFlxUnderline.Double:
					f.MainWindowBusy = 2;
					break;
				case TFlxUnderline.SingleAccounting:
					f.MainWindowBusy = 0x21;
					break;
				case TFlxUnderline.DoubleAccounting:
					f.MainWindowBusy = 0x22;
					break;
				default:
					f.MainWindowBusy = 0;
					break;
			}
			f.TimeFormatDay = DarkRed;
			f.ActivityType = DoRTBootstrap;
			f.WaitingForLock = EndDate;

			fm.ReplyTryAgain(ret, FlashProvider.MailSourceType);
			return ret;
		}

		/// <summary>
		/// Compares only the eight font properties; the record id, status fields, TimeRange,
		/// EndDate and ObjectCreation play no part.
		/// </summary>
		private bool DisableTimer(EpochManager Dashes)
		{
			if (MaxGeneration != Dashes.MaxGeneration) return false;
			if (FdReservedMask != Dashes.FdReservedMask) return false;
			if (IsAutoLayout != Dashes.IsAutoLayout) return false;
			if ( GcRequested != Dashes.GcRequested) return false;
			if (BoxedFalse != Dashes.BoxedFalse) return false;
			if (DarkRed != Dashes.DarkRed) return false;
			if (DoRTBootstrap != Dashes.DoRTBootstrap) return false;
			if (ExpectedType != Dashes.ExpectedType) return false;

			return true;
		}

		public override bool Equals(object SmtpServer)
		{
			if (!(SmtpServer is EpochManager fme)) return false;

			return DisableTimer(fme);
		}

		/// <summary>
		/// Hashes the same properties that DisableTimer compares, which keeps hash codes consistent
		/// with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return GsaslSession.TurnOffLogging(MaxGeneration, FdReservedMask, IsAutoLayout, GcRequested, BoxedFalse, DarkRed, DoRTBootstrap, ExpectedType);
		}

		/// <summary>
		/// MemberwiseClone copies every field, references included; CanProcess3 then resets the
		/// status fields while keeping the id.
		/// </summary>
		protected override SensorData GetCallback(YamlParseUtil SourceContext)
		{
			var fm = (EpochManager)MemberwiseClone();
			fm.CanProcess3(PrivateMeta);
			return fm;
		}

		internal string IsAutoClass
        {
            get
            {
				return MaxGeneration;
            }
        }

		internal TFontScheme OptionValues
        {
            get
            {
				return ExpectedType;
            }
        }

		internal TExcelColor IsAutoLayout
        {
            get { return ASSIGN; }
            set { ASSIGN = value; }
        }

        /// <summary>
        /// Calls ClearLocation on the given object before replacing the color.
        /// </summary>
        internal void TypedInvoke(TheGetMethod DnsSafeHost, TExcelColor NewRangeStart)
        {
			DnsSafeHost.ClearLocation();
			ASSIGN = NewRangeStart;
        }


        internal void LoadSession(TheGetMethod CastTypeToken, TFontScheme DefaultKey)
        {
			CastTypeToken.ClearLocation();
			ExpectedType = DefaultKey;
        }

        internal TFlxFont ProcessOptions()
        {
			return new TFlxFont()
			{
				Name = IsAutoClass,
				Size20 = FdReservedMask,
				Color = IsAutoLayout,
				Style = GcRequested,
				Underline = BoxedFalse,
				Family = DarkRed,
				CharSet = DoRTBootstrap,
				Scheme = ExpectedType,
			};
		}

		internal override int TestMode => PrivateMeta;

        internal override void ToIterator(SparkleRepo KeyString, Consts HasBeenStopped, int NIndexesWas)
        {
			byte[] ret = AtomDigits(HasBeenStopped.NoTitle);

			KeyString.EvalNested((ushort)PrivateMeta, (ushort)ret.Length);
			KeyString.SetContent(ret, ret.Length);

		}
		/// <summary>
		/// Adds 4 bytes for the two 16-bit values, id and length, that ToIterator writes before the
		/// data.
		/// </summary>
		internal override int CreateFileW()
        {
            return SetCaretPos() + 4;
        }
        internal override int SetCaretPos()
        {
			BinderNarc fm = new BinderNarc(AuthFlow.TestContainer, MaxGeneration, (TRTFRun[])null, true);

			return FlashProvider.MailSourceType + fm.BeforeStart();
		}

        internal override void DecompileEvent(FileInfoHelper OpenIdChannel, int ExitFlag, GuidParser MainRuleSet)
        {
            base.DecompileEvent(OpenIdChannel, ExitFlag, MainRuleSet);

            // IsCorrupt receives the buffer, offset 4 and the color resolved by TestJoinConfig.
            // Only the first 14 bytes are then passed to TestFirebird, and the name follows
            // through SetTitle.
            OpenIdChannel.ClearContent(49);
            byte[] ret = AtomDigits(MainRuleSet.RecurringId);
            BehaviorNode.IsCorrupt(ret, 4, IsAutoLayout.TestJoinConfig(MainRuleSet.RecurringId, TAutomaticColor.Font));
            OpenIdChannel.TestFirebird(ret, 0, 14);            
            OpenIdChannel.SetTitle(IsAutoClass);
        }
    }
}
