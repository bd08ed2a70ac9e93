/*
 * Models records that hold raw bytes, a formula or both, and that can be written, sized, copied
 * and asked for their kind. AzureADHeader fixes that contract: Analyze writes to a PlainStylizer,
 * GuessAstType reports a byte size, Rollback returns an independent copy and Religion returns the
 * kind. ParserContext edits 16-bit fields of its own byte buffer in place. ThreadSym32 writes its
 * kind, a leading byte block, a WithClause formula and a trailing block, and forwards the hooks to
 * that formula.
 */
using System;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal abstract class AzureADHeader
	{
		protected AzureADHeader()
		{
		}

		internal abstract void Analyze(PlainStylizer CharValue, ProdTypeB IsProtected, int NamespaceToken);

		internal abstract int GuessAstType();

		internal abstract AzureADHeader Rollback();

		public abstract GetGuidFunc Religion { get; }

		internal abstract bool StopTimer();

		/// <summary>
		/// Returns a new array with the same bytes, or null for null, so copies made by Rollback
		/// and GetFieldSig never share a buffer with their source.
		/// </summary>
		internal static byte[] FailureSupport(byte[] Rulers)
		{
			if (Rulers == null) return null;
			byte[] Result = new byte[Rulers.Length];
			Array.Copy(Rulers, 0, Result, 0, Rulers.Length);
			return Result;
		}

		/// <summary>
		/// These hooks do nothing by default; ParserContext keeps the defaults, while ThreadSym32
		/// overrides all six and passes its formula to CompileSass or SetData.
		/// </summary>
		internal virtual void ParseGitConfig(int MyMessages, int ABoolean, MvxImageCache ToAbsolute)
		{
		}

		internal virtual void GetLocalVarSig(FlexCel.Core.TXlsCellRange NewToken, int NamespaceID, int UrlReferrer, MvxImageCache Border)
		{
		}

		internal virtual void TryReadFirst(FlexCel.Core.TXlsCellRange MarshalInfo, int ListTypeIds, int Highlight, MvxImageCache MacKey)
		{
		}

		internal virtual void BindCommand(string AdjustLocation, string HttpServer)
		{
		}

		internal virtual void InitMembers(MvxImageCache Values5)
		{
		}

		internal virtual void FixAllTypes(GcStats FakeContainer)
		{
		}
	}
    /// <summary>
    /// Owns a copy of ResultUrl bytes taken from SensorId at RefNum, so in-place edits never reach
    /// the source; Array.Copy throws if that slice runs past SensorId's end.
    /// </summary>
    internal class ParserContext : AzureADHeader
    {
		internal byte[] CurrentMembers;

		internal ParserContext(byte[] SensorId, int RefNum, int ResultUrl)
		{
			CurrentMembers = new byte[ResultUrl];
			Array.Copy(SensorId, RefNum, CurrentMembers, 0, ResultUrl);
		}

		internal override AzureADHeader Rollback()
		{
			return new ParserContext(CurrentMembers, 0, CurrentMembers.Length);
		}

		internal override int GuessAstType()
		{
			// CurrentMembers is an internal, writable field, so a null buffer reports size 0 here
			// and PrettyPrinter from Religion.
			if (CurrentMembers == null) return 0;
			return CurrentMembers.Length;
		}

        internal override void Analyze(PlainStylizer SelectedThread, ProdTypeB AStringArray, int ShortValue)
        {
            // GetTicks runs first and may rewrite fields in CurrentMembers, so writing a record
            // also changes its stored bytes.
            GetTicks(AStringArray.CloudOwnerSync, AStringArray.Silent);
            SelectedThread.GetLastLine2(CurrentMembers, CurrentMembers.Length);
        }

        /// <summary>
        /// Only a Prepayment record is changed. The field at 10 above 32767 is reset to 0. The
        /// field at 12 is clamped into JsRange..32767 first, because the field at 8 is then clamped
        /// into JsRange..field 12. Example: 10=100, 12=50, 8=200 gives 12=100, then 8=100.
        /// </summary>
        internal void GetTicks(double ImageId, bool TheInt1)
        {
            ParserContext aVar = this;
            if (aVar.Religion == GetGuidFunc.Prepayment)
            {
                int JsRange = aVar.GetTableOk(10);
                if (JsRange < 0 || JsRange > 32767)
                {
                    JsRange = 0;
                    aVar.ParseGuid(10, 0);
                }

                if (aVar.GetTableOk(12) < JsRange) aVar.ParseGuid(12, JsRange);
                if (aVar.GetTableOk(12) > 32767) aVar.ParseGuid(12, 32767);

                if (aVar.GetTableOk(8) < JsRange) aVar.ParseGuid(8, JsRange);
                if (aVar.GetTableOk(8) > aVar.GetTableOk(12)) aVar.ParseGuid(8, aVar.GetTableOk(12));

                // For example, ImageId 1000 stores floor(1000 / 193) = 5 at 16; Convert.ToInt32
                // throws OverflowException past int range.
                if (TheInt1 && ImageId > 0)
                {
                    int EndPoint = Convert.ToInt32(Math.Floor(ImageId / 193.0));
                    aVar.ParseGuid(16, EndPoint);
                }
            }
        }

		public override GetGuidFunc Religion 
		{ 
			get
			{
				// The kind is the UInt16 at byte 0; a value that matches no named GetGuidFunc
				// member is still returned as the cast enum.
				if (CurrentMembers == null) return GetGuidFunc.PrettyPrinter;
				return (GetGuidFunc)FlexCel.Core.LittleEndian.GetUInt16(CurrentMembers, 0);
			}
		}

		internal override bool StopTimer()
		{
			return false;
		}

		/// <summary>
		/// GetTableOk reads and ParseGuid writes the unsigned 16-bit field at a byte index,
		/// directly in CurrentMembers.
		/// </summary>
		internal int GetTableOk(int ILRange)
		{
			return FlexCel.Core.LittleEndian.GetUInt16(CurrentMembers, ILRange);
		}

		internal void ParseGuid(int SpanColor, int Venues)
		{
			FlexCel.Core.LittleEndian.SetUInt16(CurrentMembers, SpanColor, Venues);
		}

		/// <summary>
		/// Sets (SomeInt true) or clears (false) the MaxPageSize bits of the field at AsBsonNull,
		/// leaving other bits alone: 0x0005 with mask 0x0004 and false gives 0x0001.
		/// </summary>
		internal void ParseNull(int AsBsonNull, int MaxPageSize, bool SomeInt)
		{
			if (SomeInt)
			{
				FlexCel.Core.LittleEndian.SetUInt16(CurrentMembers, AsBsonNull, FlexCel.Core.LittleEndian.GetUInt16(CurrentMembers, AsBsonNull) | MaxPageSize);
			}
			else
			{
				FlexCel.Core.LittleEndian.SetUInt16(CurrentMembers, AsBsonNull, FlexCel.Core.LittleEndian.GetUInt16(CurrentMembers, AsBsonNull) & ~MaxPageSize);
			}
		}
	}
    /// <summary>
    /// Pairs a parsed formula (DispatchFn) with raw bytes that followed it in its block
    /// (AppendText, null when none), and writes both back as one size-prefixed block padded to an
    /// even length.
    /// </summary>
    internal class WithClause
    {
		private FlexCel.Core.ChangePassword DispatchFn;
		private byte[] AppendText;

		/// <summary>
		/// Parses a block at IsObjectId and leaves IsObjectId past what it consumed; a zero total
		/// length yields an empty formula after consuming only 2 bytes.
		/// </summary>
		public WithClause(byte[] PackageVersion, ref int IsObjectId, DateAuto CalendarBase, FlexCel.Core.TextMap AdjustTime)
        {
			int ehlen = FlexCel.Core.LittleEndian.GetUInt16(PackageVersion, IsObjectId);
            IsObjectId += 2;

			if (ehlen == 0) 
			{
				DispatchFn = new FlexCel.Core.ChangePassword(FlexCel.Core.PersonalInfo.ToHttpCall<FlexCel.Core.NotFound>());
				return;
			}

			// Only the low 15 bits give the formula byte count; the 6-byte step covers this count
			// word and 4 more bytes before the formula data.
			int ThroughMsg = FlexCel.Core.LittleEndian.GetUInt16(PackageVersion, IsObjectId) & 0x7FFF;
            IsObjectId += 6;

			var root = CompileSass.LoadCardJson(CalendarBase, 0, 0, PackageVersion, IsObjectId, ThroughMsg, false, AdjustTime);
            DispatchFn = root;
            IsObjectId += ThroughMsg;

			// Declared bytes beyond the header and formula are kept raw. Example: total 20 and
			// formula 10 give 4 extra bytes, and IsObjectId advances 2+6+10+4 = 22 in all.
			if (ehlen > ThroughMsg + 2 + 4)
			{
				AppendText = new byte[ehlen - (ThroughMsg + 2 + 4)];
				Array.Copy(PackageVersion, IsObjectId, AppendText, 0, AppendText.Length);
                IsObjectId += AppendText.Length;
			}
        }

        public WithClause(FlexCel.Core.ChangePassword UnexpectedType) 
		{ 
			DispatchFn = UnexpectedType; 
			AppendText = null;
		}

		public WithClause(FlexCel.Core.ChangePassword PublicProperty, byte[] IndentXml)
		{
			DispatchFn = PublicProperty;
			AppendText = IndentXml;
		}

        public FlexCel.Core.ChangePassword Maximumspeed
        {
            get { return DispatchFn; }
        }

        /// <summary>
        /// Writes the size rounded up to even; if the size is not zero it then writes the formula
        /// length, TryResolve(0), the formula, any extra bytes and a zero pad when the size was
        /// odd. Example: a 9-byte formula gives 15, written as 16. The checked casts throw above
        /// 65535.
        /// </summary>
        internal void DoDecompile(PlainStylizer HttpCache, ProdTypeB MaxColor)
        {
            int GuidKey;
            byte[] MessageInfo = AtomController.IsSatisfiedBy(MaxColor.PtMaxPosition.VolumeInfo, Maximumspeed, TypeSpecTable.ProbingMode, out GuidKey);

            int FormModes2 = SerializeValue(MessageInfo, false);

            HttpCache.MakeUsingScope(checked((ushort)(FormModes2 + (FormModes2 % 2))));
            if (FormModes2 > 0)
            {
                HttpCache.MakeUsingScope(checked((ushort)(MessageInfo.Length)));
                HttpCache.TryResolve(0);
                HttpCache.GetLastLine2(MessageInfo, MessageInfo.Length);
                if (AppendText != null) HttpCache.GetLastLine2(AppendText, AppendText.Length);
                if (FormModes2 % 2 != 0) HttpCache.GetLastLine2(new byte[]{0}, 1);                
            }
        }

		internal int IsReplica()
		{
            int GuidKey;
            byte[] MessageInfo = AtomController.IsSatisfiedBy(null, Maximumspeed, TypeSpecTable.ProbingMode, out GuidKey);
			return SerializeValue(MessageInfo, true) + 2;
		}

		/// <summary>
		/// A formula that is not empty, or any extra bytes, adds 6 bytes of header. The padding is only included when
		/// IdCodeKey is set, which happens when sizing.
		/// </summary>
		private int SerializeValue(byte[] CalendarName, bool IdCodeKey)
		{
			int FormModes2 = CalendarName.Length;
			// An empty formula with no extra bytes stays 0, so only the size word is written.
			if (FormModes2 > 0 || (AppendText != null && AppendText.Length > 0)) FormModes2 = checked(FormModes2 + 6);
			if (AppendText != null) FormModes2 = checked(FormModes2 + AppendText.Length);
			if (IdCodeKey) FormModes2 = checked(FormModes2 + (FormModes2 % 2));
			return FormModes2;
		}

		/// <summary>
		/// The object initializer replaces the null AppendText that the one-argument constructor
		/// sets with a private copy.
		/// </summary>
		internal WithClause GetFieldSig()
		{
			return new WithClause(Maximumspeed.DeleteTeam()) { AppendText = AzureADHeader.FailureSupport(AppendText) };
		}

		internal void AddAssemblies(FlexCel.Core.ChangePassword OriginalBar)
		{
			DispatchFn = OriginalBar;
		}

		/// <summary>
		/// Top-left corner of FilterEndpoint's range, or null when it finds none.
		/// </summary>
		internal TCellAddress TestGreen(ExcelFile SignUpCommand)
		{
			var aRange = FilterEndpoint(SignUpCommand);
			if (aRange == null) return null;
			return aRange.TopLeft;
		}

        /// <summary>
        /// Maps the value ResetImports yields (after FindProperty) to a range. ConfigGraph and
        /// SessionState need a sheet index in 1..SheetCount; RootAuto and NoopConsumer carry no
        /// sheet. ConfigGraph and RootAuto give equal corners. Stored row and column indices get 1
        /// added; any other type yields null.
        /// </summary>
        internal TCellAddressRange FilterEndpoint(ExcelFile FeatureArgs)
        {
            Maximumspeed.FindProperty();
            NotFound result = Maximumspeed.ResetImports();
            if (result is FlexCel.Core.ConfigGraph)
            {
                FlexCel.Core.ConfigGraph iref = (FlexCel.Core.ConfigGraph)result;

                string IgnoreCase;
                int BlockBitmapAddress, LastChar;
                iref.GetCastType(FeatureArgs, out IgnoreCase, out BlockBitmapAddress, out LastChar);
                if (BlockBitmapAddress <= 0 || BlockBitmapAddress > FeatureArgs.SheetCount) return null;
                string ClosedBy = FeatureArgs.GetSheetName(BlockBitmapAddress);

                return new TCellAddressRange(new TCellAddress(ClosedBy, iref.QuickEdit + 1, iref.Continuation + 1, iref.Scientific, iref.CNOTCount),
                    new TCellAddress(ClosedBy, iref.QuickEdit + 1, iref.Continuation + 1, iref.Scientific, iref.CNOTCount));
            }

            if (result is FlexCel.Core.SessionState)
            {
                FlexCel.Core.SessionState iref = (FlexCel.Core.SessionState)result;

                string CorsConfig;
                int CorsAllowAll, ElIndex;
                iref.GetCastType(FeatureArgs, out CorsConfig, out CorsAllowAll, out ElIndex);
                if (CorsAllowAll <= 0 || CorsAllowAll > FeatureArgs.SheetCount) return null;
                string FullPath = FeatureArgs.GetSheetName(CorsAllowAll);

                return new TCellAddressRange(new TCellAddress(FullPath, iref.ColumnLockName + 1, iref.EventUpdated + 1, iref.DisableCaches, iref.GreaterOrEqual),
                    new TCellAddress(FullPath, iref.NotSerialized + 1, iref.FirstString + 1, iref.Assemblies, iref.GoBack));
            }

            if (result is FlexCel.Core.RootAuto)
            {
                FlexCel.Core.RootAuto iref = (FlexCel.Core.RootAuto)result;
                return new TCellAddressRange(new TCellAddress(iref.QuickEdit + 1, iref.Continuation + 1, iref.Scientific, iref.CNOTCount),
                    new TCellAddress(iref.QuickEdit + 1, iref.Continuation + 1, iref.Scientific, iref.CNOTCount));
            }

            if (result is FlexCel.Core.NoopConsumer)
            {
                FlexCel.Core.NoopConsumer iref = (FlexCel.Core.NoopConsumer)result;
                return new TCellAddressRange(new TCellAddress(iref.ColumnLockName + 1, iref.EventUpdated + 1, iref.DisableCaches, iref.GreaterOrEqual),
                    new TCellAddress(iref.NotSerialized + 1, iref.FirstString + 1, iref.Assemblies, iref.GoBack));
            }

            // The named range at index Chunk3 is rejected when its Top is below 1 or its sheet
            // index is outside 1..SheetCount; its bounds are used without adding 1.
            if (result is NLogger)
            {
                NLogger iref = (NLogger)result;
                TXlsNamedRange xlsNamedRange = FeatureArgs.GetNamedRange(iref.Chunk3);
                if ((int)xlsNamedRange.Top < 1) return null;
                if ((int)xlsNamedRange.SheetIndex < 1 || (int)xlsNamedRange.SheetIndex > FeatureArgs.SheetCount) return null;
                string MergeField = FeatureArgs.GetSheetName((int)xlsNamedRange.SheetIndex);
                return new TCellAddressRange(new TCellAddress(MergeField, (int)xlsNamedRange.Top, (int)xlsNamedRange.Left, false, false),
                    new TCellAddress(MergeField, (int)xlsNamedRange.Bottom, (int)xlsNamedRange.Right, false, false));
            }

            return null;
        }

		internal bool OnCreated()
		{
            return Maximumspeed.PostComments == 1 && Maximumspeed.Equality2(0).Geography == FlexCel.Core.OAuthProvider.IgnoredObject;
		}
	}
    /// <summary>
    /// Record of kind ExactBinding built from a leading byte block (LocalCount), a formula
    /// (ReqArity) and a trailing block (ActiveEvals); either block may be null.
    /// </summary>
    internal class ThreadSym32 : AzureADHeader
    {
		protected GetGuidFunc ExactBinding;
		protected WithClause ReqArity;
		protected byte[] LocalCount;
		protected byte[] ActiveEvals;

        /// <summary>
        /// Stores the arrays as given, without copying; Rollback makes the independent copies.
        /// </summary>
        public ThreadSym32(GetGuidFunc Trigger, WithClause FinalValue,
            byte[] InvertedList, byte[] NextTableName)
		{
            ExactBinding = Trigger;
			LocalCount = InvertedList;
			ActiveEvals = NextTableName;
            ReqArity = FinalValue;
		}

        internal FlexCel.Core.ChangePassword TypeProperty { get { return ReqArity.Maximumspeed; } }

        /// <summary>
        /// Writes the kind as a UInt16 (the checked cast throws outside 0..65535); UnmapProperty
        /// patches LocalCount before it is written, then come the formula and ActiveEvals, in the
        /// order GuessAstType counts them.
        /// </summary>
        internal override void Analyze(PlainStylizer Exporter, ProdTypeB FormKey, int BodyString)
        {
            Exporter.MakeUsingScope(checked((ushort)(int)ExactBinding));
            UnmapProperty(BodyString);
            if (LocalCount != null) Exporter.GetLastLine2(LocalCount, LocalCount.Length);
            ReqArity.DoDecompile(Exporter, FormKey);
            if (ActiveEvals != null) Exporter.GetLastLine2(ActiveEvals, ActiveEvals.Length);
        }

		internal override int GuessAstType()
		{
			int FormModes = LocalCount == null? 0: LocalCount.Length;
			int FormModes1 = ActiveEvals == null? 0: ActiveEvals.Length;
			// Example: 4 leading bytes, 10 trailing bytes and 18 from IsReplica give 2+4+10+18 =
			// 34.
			int FormModes2 = 2 + FormModes + FormModes1 + ReqArity.IsReplica();
			return FormModes2;

		}
        
        internal override AzureADHeader Rollback()
		{
            return new ThreadSym32(ExactBinding, ReqArity.GetFieldSig(), AzureADHeader.FailureSupport(LocalCount), AzureADHeader.FailureSupport(ActiveEvals));
		}

		public override GetGuidFunc Religion { get { return ExactBinding; } }

        internal override bool StopTimer()
        {
            return CompileSass.HasValidClaims(TypeProperty, false);
        }

        /// <summary>
        /// True only for a FalseStatement record whose ActiveEvals byte 4 has its low bit set and
        /// byte 5 equals 3; ExtractOrderBy instead accepts any non-zero byte 5. Both index bytes 4
        /// and 5, so ActiveEvals needs at least 6 bytes.
        /// </summary>
        internal bool FromHexChar()
        {
            if (ExactBinding != GetGuidFunc.FalseStatement) return false;
            if (ActiveEvals == null) return false;
            int aPtr = 4;
            bool hasEvent = (ActiveEvals[aPtr] & 1) != 0;
            int EventCategories = ActiveEvals[aPtr + 1];
            if (!hasEvent || EventCategories != 3) return false;
            return true;
        }

        internal bool ExtractOrderBy()
        {
            if (ExactBinding != GetGuidFunc.FalseStatement) return false;
            if (ActiveEvals == null) return false;
            int aPtr = 4;
            bool hasValue = (ActiveEvals[aPtr] & 1) != 0;
            int Val = ActiveEvals[aPtr + 1];
            if (!hasValue || Val == 0) return false;
            return true;
        }

        /// <summary>
        /// ParseGitConfig gives CompileSass.ExitThread the range (0, 0, -1, -1) with its ints
        /// placed later in the argument list; GetLocalVarSig and TryReadFirst pass the caller's
        /// range.
        /// </summary>
        internal override void ParseGitConfig(int CallbackPath, int FullLength, MvxImageCache OnSerialized)
        {
            CompileSass.ExitThread(TypeProperty, new FlexCel.Core.TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, CallbackPath, FullLength, OnSerialized, true, null);
        }

        internal override void GetLocalVarSig(FlexCel.Core.TXlsCellRange TextEditor, int SpriteImage, int NotBetween, MvxImageCache DownloadedPath)
        {
            CompileSass.ExitThread(TypeProperty, TextEditor, -1, -1, SpriteImage, NotBetween, 0, 0, DownloadedPath, true, null);
        }

        internal override void TryReadFirst(FlexCel.Core.TXlsCellRange TheItems, int BtmRightPoint, int HttpsRequired, MvxImageCache MinVersion)
        {
            CompileSass.AwaitAwait(TypeProperty, TheItems, -1, -1, BtmRightPoint, HttpsRequired, MinVersion, null);
        }

        internal override void BindCommand(string SpaceId, string Restaurants)
        {
            TypeProperty.SetData(SpaceId, Restaurants);
        }

        internal override void InitMembers(MvxImageCache IsSentinel)
        {
            CompileSass.OnAnyFailure(TypeProperty, IsSentinel);
        }

        internal override void FixAllTypes(GcStats RotationZ)
        {
            CompileSass.RoundUp(TypeProperty, RotationZ);
        }

		internal int ToThisAssembly(int IsMandatory)
		{
			return FlexCel.Core.LittleEndian.GetUInt16(ActiveEvals, IsMandatory);
		}

		internal void ReadAndResolve(int SomeProp, int Flags64)
		{			
			FlexCel.Core.LittleEndian.SetUInt16(ActiveEvals, SomeProp, Flags64);
		}

		internal void GetDockTarget(int LoginRequired, int NavigatePage, bool Optimization)
		{
			if (Optimization)
			{
				FlexCel.Core.LittleEndian.SetUInt16(ActiveEvals, LoginRequired, FlexCel.Core.LittleEndian.GetUInt16(ActiveEvals, LoginRequired) | NavigatePage);
			}
			else
			{
				FlexCel.Core.LittleEndian.SetUInt16(ActiveEvals, LoginRequired, FlexCel.Core.LittleEndian.GetUInt16(ActiveEvals, LoginRequired) & ~NavigatePage);
			}
		}

        /// <summary>
        /// Both lookups return null for an empty formula (PostComments 0) and otherwise defer to
        /// ReqArity.
        /// </summary>
        internal virtual TCellAddress OutputJson2(ExcelFile SelectedNodes)
        {
            if (TypeProperty.PostComments == 0) return null;
            return ReqArity.TestGreen(SelectedNodes);
        }

        internal virtual TCellAddressRange CreateFromType(ExcelFile MinimumLength)
        {
            if (TypeProperty.PostComments == 0) return null;
            return ReqArity.FilterEndpoint(MinimumLength);
        }

        internal void NewLines2(FlexCel.Core.ChangePassword WriteTimeout)
        {
            ReqArity.AddAssemblies(WriteTimeout);
        }

        /// <summary>
        /// Only for FalseStatement: the first UInt16 of LocalCount becomes 8220 minus TotalAmount,
        /// e.g. 100 gives 8120, so that kind needs a LocalCount of at least 2 bytes.
        /// </summary>
        protected virtual void UnmapProperty(int TotalAmount)
        {
            if (ExactBinding == GetGuidFunc.FalseStatement)
            {
                FlexCel.Core.LittleEndian.SetUInt16(LocalCount, 0, 8220 - TotalAmount);
            }
        }

        internal bool CreateHardLink()
        {
            return ActiveEvals == null && LocalCount == null;
        }

        /// <summary>
        /// Swaps in an empty formula built as WithClause builds one for a zero-length block;
        /// AppendText is kept.
        /// </summary>
        internal void BeginRead()
        {
            FlexCel.Core.ChangePassword TIndex321 = new FlexCel.Core.ChangePassword(FlexCel.Core.PersonalInfo.ToHttpCall<FlexCel.Core.NotFound>());
            NewLines2(TIndex321);
        }
    }

}
#pragma warning restore CS1591
