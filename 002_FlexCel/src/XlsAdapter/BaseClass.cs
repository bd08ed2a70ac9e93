/*
 * Holds one record made of an id, a leading byte array, a SingletonCache and a trailing byte
 * array, and sends most other calls to EventsModule on the cache's SetChannel. DeleteTeam writes
 * the parts in a fixed order, and CountAggregate must sum the same parts so the two stay in step.
 * The bit helpers read and patch integers inside the trailing array through MetroImage.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class BaseClass : NetworkTarget
    {
        /// <summary>
        /// Record id, emitted as a ushort by DeleteTeam; EnableRunAs turns on the header patch in
        /// SetMode and the flag checks in Succeed and SetWeights.
        /// </summary>
        protected XshdReference UpdateInterval;
        protected SingletonCache NumOfMessages;
        /// <summary>
        /// Bytes written before the cache. Either array may be null; a null array is then skipped
        /// when writing and counted as zero length.
        /// </summary>
        protected byte[] HTBOTTOMLEFT;
        protected byte[] UploadDate;


        public BaseClass(XshdReference CompensationId, SingletonCache FillShape, byte[] IsConfirmed, byte[] MainModule)
        {
            UpdateInterval = CompensationId;
            HTBOTTOMLEFT = IsConfirmed;
            UploadDate = MainModule;
            NumOfMessages = FillShape;
        }

        internal FlexCel.Core.SetChannel DeleteRole
        {
            get { return NumOfMessages.CreatedOn; }
        }

        internal override void DeleteTeam(PragmaCmd SomeField2, OutlineData PeopleCustom, int IsLiteral)
        {
            // Order matters: SetMode patches HTBOTTOMLEFT before it is written, then the leading
            // bytes, the cache and the trailing bytes follow, and CountAggregate assumes this same
            // layout.
            SomeField2.DecodeRot13((ushort)UpdateInterval);
            SetMode(IsLiteral);
            if (HTBOTTOMLEFT != null) SomeField2.NewLines1(HTBOTTOMLEFT, HTBOTTOMLEFT.Length);
            NumOfMessages.AddResumePoint(SomeField2, PeopleCustom);
            if (UploadDate != null) SomeField2.NewLines1(UploadDate, UploadDate.Length);
        }

        internal override int CountAggregate()
        {
            int HTOPRIGHT = HTBOTTOMLEFT == null ? 0 : HTBOTTOMLEFT.Length;
            int XLEFT7 = UploadDate == null ? 0 : UploadDate.Length;
            // The 2 pairs with the ushort id. For example, arrays of 4 and 6 bytes and a cache
            // Remember() of 10 give 22.
            return 2 + HTOPRIGHT + XLEFT7 + NumOfMessages.Remember();
        }

        internal override NetworkTarget SetConsoleMode()
        {
            // Builds the copy from WaitForFlush on the cache and SaveChunk on each array, keeping
            // the same id.
            return new BaseClass(UpdateInterval, NumOfMessages.WaitForFlush(), NetworkTarget.SaveChunk(HTBOTTOMLEFT), NetworkTarget.SaveChunk(UploadDate));
        }

        public override XshdReference AutoPostBack { get { return UpdateInterval; } }

        internal override bool VisitText() { return EventsModule.UnscaleScalar(DeleteRole, false); }

        internal bool Succeed()
        {
            // Only EnableRunAs records with trailing bytes qualify, and UploadDate needs at least
            // 6 bytes. With bytes 4..5 = 0x01,0x03 the result is true; with 0x01,0x02 it is false.
            if (UpdateInterval != XshdReference.EnableRunAs) return false;
            if (UploadDate == null) return false;
            const int Offset = 4;
            bool XLEFT70 = (UploadDate[Offset] & 0x1) != 0;
            int TAG1 = UploadDate[Offset + 1];
            return XLEFT70 && TAG1 == 3;
        }

        internal bool SetWeights()
        {
            // Same test as Succeed, but any nonzero byte 5 passes. Here 0x01,0x02 gives true,
            // while 0x00,0x03 gives false in both methods.
            if (UpdateInterval != XshdReference.EnableRunAs) return false;
            if (UploadDate == null) return false;
            const int Offset = 4;
            bool XLEFT70 = (UploadDate[Offset] & 0x1) != 0;
            int TAG1 = UploadDate[Offset + 1];
            return XLEFT70 && TAG1 != 0;
        }

        internal override void GetRoomType(int ExpectedUser, int FormsAuth, OperatorCast AsBsonMaxKey)
        {
            // Uses a fixed TXlsCellRange(0,0,-1,-1) and puts its two ints into the later argument
            // slots, whereas TryHandleUndo fills the earlier slots and zeroes these.
            EventsModule.AssetRewrite(DeleteRole, new TXlsCellRange(0,0,-1,-1), -1, -1, 0, 0, ExpectedUser, FormsAuth, AsBsonMaxKey, true, null);
        }

        internal override void TryHandleUndo(TXlsCellRange IsUnrealized, int IsSuccess, int ChildProperty, OperatorCast Relations)
        {
            EventsModule.AssetRewrite(DeleteRole, IsUnrealized, -1, -1, IsSuccess, ChildProperty, 0, 0, Relations, true, null);
        }

        internal override void OnClickDock(TXlsCellRange NameSuffix, int ExitToken, int ClientApp, OperatorCast CrossStreet)
        {
            EventsModule.UploadText(DeleteRole, NameSuffix, -1, -1, ExitToken, ClientApp, CrossStreet, null);
        }

        internal override void DropTable(string HookFormSubmit, string UncheckedToken)
        {
            DeleteRole.IsLink(HookFormSubmit, UncheckedToken);
        }

        internal override void AssertType(OperatorCast IsNLogPresent)
        {
            EventsModule.GetStartOffset(DeleteRole, IsNLogPresent);
        }

        internal override void TestEq2(FLOAT10 NullableGuid) { EventsModule.OnSetup(DeleteRole, NullableGuid); }

        internal int GetMemberType(int IsAnsiClass) { return FlexCel.Core.MetroImage.GenerateHmac(UploadDate, IsAnsiClass); }

        internal void FromAssemblies(int HasMethods, int AllNames) { FlexCel.Core.MetroImage.UnpackPointer(UploadDate, HasMethods, AllNames); }

        internal void AsyncGet(int WhatsNearby, int SpaRoom2, bool Counter6)
        {
            // Read-modify-write of the int at WhatsNearby: true ORs in the SpaRoom2 bits and false
            // clears them. For example, a stored 0x05 with mask 0x02 becomes 0x07 or stays 0x05.
            if (Counter6)
            {
                FlexCel.Core.MetroImage.UnpackPointer(UploadDate, WhatsNearby, FlexCel.Core.MetroImage.GenerateHmac(UploadDate, WhatsNearby) | SpaRoom2);
            }
            else
            {
                FlexCel.Core.MetroImage.UnpackPointer(UploadDate, WhatsNearby, FlexCel.Core.MetroImage.GenerateHmac(UploadDate, WhatsNearby) & ~SpaRoom2);
            }
        }

        internal virtual TCellAddress SetSave(ExcelFile Longitude)
        {
            // When the channel's TokenNotFound is 0, this returns null without asking the cache.
            if (DeleteRole.TokenNotFound == 0) return null;
            return NumOfMessages.Reserved0(Longitude);
        }

        internal virtual TCellAddressRange TryWriteLock(ExcelFile FillColor)
        {
            if (DeleteRole.TokenNotFound == 0) return null;
            return NumOfMessages.AsGetAsync(FillColor);
        }

        internal void OperatorNV(FlexCel.Core.SetChannel FullLength) { NumOfMessages.EscapesSpaces(FullLength); }

        protected virtual void SetMode(int PocoChild)
        {
            // Only EnableRunAs records get a patch, which writes 8220 minus the value DeleteTeam
            // received at offset 0. HTBOTTOMLEFT must then be non-null.
            if (UpdateInterval == XshdReference.EnableRunAs) FlexCel.Core.MetroImage.UnpackPointer(HTBOTTOMLEFT, 0, 8220 - PocoChild);
        }

        internal bool CreateDataDto()
        {
            return UploadDate == null && HTBOTTOMLEFT == null;
        }

        internal void GetFlags()
        {
            // Builds a SetChannel from Tracer.PhaseOne<CountComparer>() and hands it to the cache
            // through OperatorNV.
            FlexCel.Core.SetChannel NULL = new FlexCel.Core.SetChannel(Tracer.PhaseOne<CountComparer>());
            OperatorNV(NULL);
        }
    }
}
