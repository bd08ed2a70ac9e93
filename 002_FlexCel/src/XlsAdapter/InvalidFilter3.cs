/*
 * Packs two small integers into one 32-bit field next to an ActionCall reference, and exposes that
 * reference through several typed views. IsZero reads bits 16–29 and BaseCodec reads bits 0–15;
 * the constructor masks both inputs, so out-of-range values wrap instead of spilling into the
 * other field. Because this is a struct, each transforming method returns a new value built from
 * the current fields. The methods that take a FooLayout also pass the reference through
 * MvxSetupState.TestIndexOf. SetText and UnloadClass write the packed numbers to an ExistsCommand
 * or OAuthWorkflow and then hand off to the referenced object, and most other members forward
 * straight to that object.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct InvalidFilter3
    {
        /// <summary>
        /// Bits 0–15 hold BaseCodec and bits 16–29 hold IsZero; bits 30–31 stay zero because the
        /// constructor masks the upper value with 0x3fff.
        /// </summary>
        private uint RoundTripping;

        /// <summary>
        /// Shared target of every typed view below; it is null in InvLogMax.
        /// </summary>
        ActionCall GetFilteredName;

        public int IsZero
        {
            get { return (int)((RoundTripping >> 16) & 0x3fff); }
        }

        public int BaseCodec
        {
            get { return (int)(RoundTripping & 0xffff); }
        }

        public MockData Member3
        {
            // Uses as, so a reference of another type yields null instead of an exception;
            // IsCSSHack and SchemaDefinition use a direct cast and throw InvalidCastException on a
            // mismatch.
            get { return GetFilteredName as MockData; }
        }

        public PushOperation IsCSSHack
        {
            get { return (PushOperation)GetFilteredName; }
        }

        DebuggerObject SchemaDefinition
        {
            // Each method that goes through this property needs the reference to be a
            // DebuggerObject, which TestDataPath checks; otherwise the cast throws.
            get { return (DebuggerObject)GetFilteredName; }
        }

        public Int64JsonToken MisfireTime
        {
            get { return GetFilteredName as Int64JsonToken; }
        }

        public bool TestDataPath
        {
            get { return GetFilteredName is DebuggerObject; }
        }

        public bool OverloadedData
        {
            get { return GetFilteredName is StringLiteral; }
        }

        public bool IsOnProvider
        {
            get { return GetFilteredName is CommandBuilder; }
        }

        public InvalidFilter3(int ValueToCompare, int LabelIndent, ActionCall AuthType)
        {
            // Example: (5, 300) packs as (5 << 16) | 300 = 0x5012C. An input of -1 becomes 0x3fff
            // (16383) in the upper field and 0xffff (65535) in the lower one, and 0x4001 in the
            // upper field wraps to 1.
            RoundTripping = (((ushort)ValueToCompare) & 0x3fffu) << 16 | ((ushort)LabelIndent) & 0xffffu;
            GetFilteredName = AuthType;
        }

        internal InvalidFilter3 PutBlockAsync(FooLayout AsBsonNull)
        {
            // Keeps both packed numbers and only replaces the reference with the TestIndexOf
            // result for the given FooLayout, cast back to ActionCall.
            return new InvalidFilter3 { RoundTripping = RoundTripping, GetFilteredName = (ActionCall)MvxSetupState.TestIndexOf(GetFilteredName, AsBsonNull) };
        }

        internal InvalidFilter3 RenewLeaseImpl(FooLayout IsDesktopWin32, int EmployerIds)
        {
            // Replaces the upper field with EmployerIds, keeps BaseCodec, and maps the reference
            // the same way as PutBlockAsync.
            return new InvalidFilter3(EmployerIds, BaseCodec, (ActionCall)MvxSetupState.TestIndexOf(GetFilteredName, IsDesktopWin32));
        }
        /// <summary>
        /// The all-zero value with no reference, for which BeginCount and Counter2 are both true.
        /// </summary>
        public static InvalidFilter3 InvLogMax = new InvalidFilter3(0, 0, null);

        internal InvalidFilter3 InvokePartial(FooLayout XmlEncode, int FileChunks, int Altitude)
        {
            return new InvalidFilter3(FileChunks, Altitude, (ActionCall)MvxSetupState.TestIndexOf(GetFilteredName, XmlEncode));
        }

        internal static InvalidFilter3 InsertScanbeam(int Rating, int LeaseId)
        {
            return new InvalidFilter3(Rating, LeaseId, StringLiteral.Tooltip);
        }

        internal InvalidFilter3 SyncBookmarks(int KeyFile)
        {
            return new InvalidFilter3(IsZero, KeyFile, GetFilteredName);
        }

        internal InvalidFilter3 TryMoveNext(int Guilty)
        {
            return new InvalidFilter3(Guilty, BaseCodec, GetFilteredName);
        }

        internal InvalidFilter3 IsBranch(int SequenceNumber)
        {
            // Adds to the upper field, and the constructor's 14-bit mask wraps the sum, so 16383 +
            // 1 becomes 0.
            return new InvalidFilter3(IsZero + SequenceNumber, BaseCodec, GetFilteredName);
        }

        internal void SetText(ExistsCommand UrlPath, FubuRuntime NickNames, int AccessCode, int HistorySize)
        {
            // Both calls run before the DotToken branch, so they happen on either output path.
            InvalidLogger.CachePassword(AccessCode);
            InvalidLogger.ConfirmYesOrNo(IsZero);

            // When DotToken is set, the fixed header (517, 8) is written instead of one taken from
            // the reference, and Download is not called.
            if (GetFilteredName.DotToken) 
            {
                FillListAcc(UrlPath, NickNames, AccessCode, HistorySize);
                return;
            }

            UrlPath.ShowWidget((ushort)GetFilteredName.OnceProp, (ushort)GetFilteredName.EmitContainer());
            // The low 16 bits carry AccessCode and the high 16 bits carry the upper field:
            // AccessCode 3 with IsZero 2 writes 3 + (2 << 16) = 131075.
            UrlPath.BuildCreator((ushort)AccessCode + (((uint)(ushort)IsZero) << 16));
            // HistorySize 1 writes the value looked up for BaseCodec, -1 writes 0, and any other
            // value writes nothing here.
            if (HistorySize == 1)
                UrlPath.TestNameUnique(NickNames.StylesheetData(BaseCodec));
            else if (HistorySize == -1)
                UrlPath.TestNameUnique(0);

            GetFilteredName.Download(UrlPath, NickNames, AccessCode);
        }
        private void FillListAcc(ExistsCommand IsBigEndian, FubuRuntime T2, int AccessOperation, int VarKind)
        {
            IsBigEndian.ShowWidget(517, 8);
            IsBigEndian.BuildCreator((ushort)AccessOperation + (((uint)(ushort)IsZero) << 16));
            if (VarKind == 1)
                IsBigEndian.TestNameUnique(T2.StylesheetData(BaseCodec));
            else if (VarKind == -1)
                IsBigEndian.TestNameUnique(0);

            // A trailing fixed value is written here in place of the reference's Download output.
            IsBigEndian.TestNameUnique(292);
        }

        internal bool MediaBubbling5(int CreatedOnUtc)
        {
            // The 255 limit on IsZero keeps the checked byte cast in UnloadClass from throwing;
            // 16383 equals the 14-bit mask 0x3fff.
            return CreatedOnUtc <= 16383 && (IsZero <= 255);
        }

        internal void UnloadClass(OAuthWorkflow IsEmptyElement, int TimeFormatHour, AddressType NewItems, bool HasConstant, int ShowLogo)
        {
            // Values that fail the range check are skipped silently, so nothing is written for
            // them.
            if (!MediaBubbling5(TimeFormatHour)) return;
		    // Code 6 hands the whole write to the MockData, and the direct cast throws if the
		    // reference has any other type.
		    if (GetFilteredName.Equality4() == 6)
		    {
			    ((MockData) GetFilteredName).GetDockTarget(IsEmptyElement, TimeFormatHour, IsZero, BaseCodec, NewItems);
                return;
		    }

		    IsEmptyElement.CreateAction(GetFilteredName.Equality4());
            IsEmptyElement.GenerateCall(checked((ushort) TimeFormatHour));
            // The upper field is written as one byte only when HasConstant is set; the guard above
            // has already capped it at 255.
            if (HasConstant) IsEmptyElement.CreateAction(checked((byte) IsZero));
            if (ShowLogo == 1) IsEmptyElement.GenerateCall(NewItems.DeleteLayer(BaseCodec));
            // The reference appends its own data after the header fields written above.
            GetFilteredName.ActiveFormTest(IsEmptyElement, TimeFormatHour, NewItems);
        }

        public bool BeginCount
        {
            // True only for the all-zero state, such as InvLogMax.
            get { return RoundTripping == 0 && GetFilteredName == null; }
        }

        internal bool TraceFailTest(InvalidFilter3 GetIsSpecified, int TextMarkers)
        {
            // The other value's upper field must be exactly one higher and must not exceed
            // TextMarkers. Example: this 3, other 4 and TextMarkers 10 passes both checks.
            if (GetIsSpecified.IsZero != IsZero + 1) return false;
            if (GetIsSpecified.IsZero > TextMarkers) return false;
            // Both references must be of the same one of the two checked types, so a
            // CommandBuilder paired with a StringLiteral does not match.
            return (IsOnProvider && GetIsSpecified.IsOnProvider) || (OverloadedData && GetIsSpecified.OverloadedData);
        }

        internal void GetHTMLLog(ExistsCommand FillShape, FubuRuntime SymbolStream, int InMemory, int SelectedItem)
		{
			SchemaDefinition.XmlEncodeTest1(FillShape, SymbolStream, InMemory, IsZero, BaseCodec, SelectedItem);
		}

        internal void LoadEditText(ExistsCommand LastSegment, FubuRuntime LabelText)
		{
			SchemaDefinition.TestOneSecond(LastSegment, BaseCodec, LabelText);
		}

        internal void HandleLineEnd(ExistsCommand ListDatabases, FubuRuntime MessageList)
		{
			SchemaDefinition.CreateHmac(ListDatabases, IsZero, BaseCodec, MessageList);
		}

        internal void FormatLabel(TXlsCellRange WebMethod, int IsIdentity, int SomeField2, int ValuePlusTwo, FooLayout LOGOUT)
        {
            GetFilteredName.TestAsInt64(WebMethod, IsIdentity, SomeField2, ValuePlusTwo, LOGOUT);
        }

        internal void GetChildren()
        {
            GetFilteredName.RouteUrl();
        }

        internal int VariadicArgs3b()
        {
            return GetFilteredName.SimplePInvoke();
        }

        internal int GetInstance()
        {
            return GetFilteredName.EmitContainer();
        }

        internal bool IsGroupJoin
        {
            get { return GetFilteredName.Between; }
        }

        public bool MarkerColor
        {
            get { return GetFilteredName != null; }
        }

        public bool Counter2
        {
            get { return GetFilteredName == null; }
        }

        [return: Alias("TCellValue")]
        internal object TriggerResumed(NLogApiMerger LastRecord, ref LateBoundCtor ThreadLocks)
        {
            return SchemaDefinition.PutCodePage(LastRecord, ref ThreadLocks);
        }

        internal double GetNamedValue(out TCellType LiteralValue, out TFlxFormulaErrorValue DBProvider)
        {
            return SchemaDefinition.InstanceMethod(out LiteralValue, out DBProvider);
        }

        internal void BatchInsert(StatController PreviousLevel, int RevertToSelf, ObjectName JoinConditions, TimeExtensions CultureNames)
        {
            SchemaDefinition.FindMin(PreviousLevel, RevertToSelf, JoinConditions, CultureNames);
        }

        internal int MoveNext()
        {
            return SchemaDefinition.JsonInput2();
        }

        internal int EmptyUrl()
        {
            return SchemaDefinition.TestTwoDoubles();
        }

        internal int UnscaleSize()
        {
            return SchemaDefinition.Commands2();
        }

        public bool GetChangesTo()
        {
            return GetFilteredName.OnceProp == 516;
        }
    }
}
