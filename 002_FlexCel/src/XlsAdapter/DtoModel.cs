/*
 * Extends the BaseClass record with two optional SingletonCache parts, written after the trailing
 * bytes, plus an optional ConvCast. Each forwarding override runs the base step on the main cache
 * and then repeats it on NoContent and Violet when they are present. DeleteTeam, CountAggregate
 * and SetConsoleMode include the extras in the same way. SetMode recomputes the leading header so
 * that it holds the size of everything after it. Two static factories build records with the
 * CbSaveRegs id, a 2-byte header and a trailing array.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class DtoModel : BaseClass
    {
        private readonly SingletonCache NoContent;
        private readonly SingletonCache Violet;
        private readonly ConvCast YDisplayOffset;

        /// <summary>
        /// True only when the main channel's TokenNotFound equals 1 and its first item is an
        /// OrderSeats or ProgressRing. In that case TryWriteLock reads the main cache instead of
        /// Violet.
        /// </summary>
        public bool WhenEmpty
        {
            get
            {
                if (NumOfMessages == null || NumOfMessages.CreatedOn == null || NumOfMessages.CreatedOn.TokenNotFound != 1) return false;
                return NumOfMessages.CreatedOn.LocateOrder(0) is OrderSeats || NumOfMessages.CreatedOn.LocateOrder(0) is ProgressRing;
            }
        }

        public DtoModel(XshdReference BlobString, SingletonCache ParentNode, SingletonCache DotToken, SingletonCache MINUTES, byte[] FooValue, byte[] MapFunction, ConvCast Departures)
            : base(BlobString, ParentNode, FooValue, MapFunction)
        {
            NoContent = DotToken;
            Violet = MINUTES;
            YDisplayOffset = Departures;
        }

        internal ConvCast UpdateRelease()
        {
            return YDisplayOffset;
        }

        internal override void DeleteTeam(PragmaCmd Hamiltonian, OutlineData Supported, int OldNode)
        {
			Hamiltonian.DecodeRot13((ushort)UpdateInterval);
            SetMode(OldNode);
            if (HTBOTTOMLEFT != null) Hamiltonian.NewLines1(HTBOTTOMLEFT, HTBOTTOMLEFT.Length);
            NumOfMessages.AddResumePoint(Hamiltonian, Supported);
            if (UploadDate != null) Hamiltonian.NewLines1(UploadDate, UploadDate.Length);
            // The two extra caches come after UploadDate in this order, and CountAggregate adds
            // their Remember() in the same way.
            if (NoContent != null) NoContent.AddResumePoint(Hamiltonian, Supported);
            if (Violet != null) Violet.AddResumePoint(Hamiltonian, Supported);
        }

        internal override int CountAggregate()
        {
            int HTOPRIGHT = HTBOTTOMLEFT == null ? 0 : HTBOTTOMLEFT.Length;
            int XLEFT7 = UploadDate == null ? 0 : UploadDate.Length;
            int NARROWFACTOR = 2 + HTOPRIGHT + XLEFT7 + NumOfMessages.Remember();
            if (NoContent != null) NARROWFACTOR += NoContent.Remember();
            if (Violet != null) NARROWFACTOR += Violet.Remember();
            return NARROWFACTOR;
        }

        internal override NetworkTarget SetConsoleMode()
        {
            // Parts that are null stay null in the clone, and the ConvCast is carried over through
            // EscapeHtml.
            SingletonCache XESYNCML = NoContent == null ? null : NoContent.WaitForFlush();
            SingletonCache Nullable96 = Violet == null ? null : Violet.WaitForFlush();
            return new DtoModel(UpdateInterval, NumOfMessages.WaitForFlush(), XESYNCML, Nullable96, NetworkTarget.SaveChunk(HTBOTTOMLEFT), NetworkTarget.SaveChunk(UploadDate), EscapeHtml());
        }

        private ConvCast EscapeHtml()
        {
            // A null ConvCast stays null; otherwise the clone gets YDisplayOffset.UpdateToken().
            if (YDisplayOffset == null) return null;
            return YDisplayOffset.UpdateToken();
        }

        internal override bool VisitText()
        {
            // Returns true as soon as any of the three channels reports a hit, checking the main
            // channel first.
            if (base.VisitText()) return true;
            if (NoContent != null && EventsModule.UnscaleScalar(NoContent.CreatedOn, false)) return true;
            if (Violet != null && EventsModule.UnscaleScalar(Violet.CreatedOn, false)) return true;
            return false;
        }

        internal override void GetRoomType(int AutoFlush, int IndentBlocks, OperatorCast ReadMode)
        {
            base.GetRoomType(AutoFlush, IndentBlocks, ReadMode);
            if (NoContent != null) EventsModule.AssetRewrite(NoContent.CreatedOn, new TXlsCellRange(0,0,-1,-1), -1, -1, 0, 0, AutoFlush, IndentBlocks, ReadMode, true, null);
            if (Violet != null) EventsModule.AssetRewrite(Violet.CreatedOn, new TXlsCellRange(0,0,-1,-1), -1, -1, 0, 0, AutoFlush, IndentBlocks, ReadMode, true, null);
        }

        internal override void TryHandleUndo(TXlsCellRange ReflectedType, int AcceptWildcard, int WrappedProxy, OperatorCast AfterMap)
        {
            base.TryHandleUndo(ReflectedType, AcceptWildcard, WrappedProxy, AfterMap);
            if (NoContent != null) EventsModule.AssetRewrite(NoContent.CreatedOn, ReflectedType, -1, -1, AcceptWildcard, WrappedProxy, 0, 0, AfterMap, true, null);
            if (Violet != null) EventsModule.AssetRewrite(Violet.CreatedOn, ReflectedType, -1, -1, AcceptWildcard, WrappedProxy, 0, 0, AfterMap, true, null);
        }

        internal override void OnClickDock(TXlsCellRange Object2, int IsIterator, int RankCodeKey, OperatorCast ExtraParam)
        {
            base.OnClickDock(Object2, IsIterator, RankCodeKey, ExtraParam);
            if (NoContent != null) EventsModule.UploadText(NoContent.CreatedOn, Object2, -1, -1, IsIterator, RankCodeKey, ExtraParam, null);
            if (Violet != null) EventsModule.UploadText(Violet.CreatedOn, Object2, -1, -1, IsIterator, RankCodeKey, ExtraParam, null);
        }

        internal override void DropTable(string IntoIdentifier, string ReceiveCalls)
        {
            base.DropTable(IntoIdentifier, ReceiveCalls);
            if (NoContent != null) NoContent.CreatedOn.IsLink(IntoIdentifier, ReceiveCalls);
            if (Violet != null) Violet.CreatedOn.IsLink(IntoIdentifier, ReceiveCalls);
        }

        internal override void AssertType(OperatorCast WithException)
        {
            base.AssertType(WithException);
            if (NoContent != null) EventsModule.GetStartOffset(NoContent.CreatedOn, WithException);
            if (Violet != null) EventsModule.GetStartOffset(Violet.CreatedOn, WithException);
        }

        internal override void TestEq2(FLOAT10 VarianceToken)
        {
            base.TestEq2(VarianceToken);
            if (NoContent != null) EventsModule.OnSetup(NoContent.CreatedOn, VarianceToken);
            if (Violet != null) EventsModule.OnSetup(Violet.CreatedOn, VarianceToken);
        }

        internal override TCellAddress SetSave(ExcelFile NetworkWrites)
        {
            // Unlike the base, this reads NoContent rather than the main cache, and returns null
            // when NoContent is missing or its TokenNotFound is 0.
            if (NoContent == null || NoContent.CreatedOn.TokenNotFound == 0) return null;
            return NoContent.Reserved0(NetworkWrites);
        }

        internal override TCellAddressRange TryWriteLock(ExcelFile SaveAll)
        {
            // When WhenEmpty holds, the main cache answers. Otherwise Violet answers, with null
            // for a missing or zero-token Violet.
            if (WhenEmpty)
            {
                if (NumOfMessages == null) return null;
                return NumOfMessages.AsGetAsync(SaveAll);
            }
            if (Violet == null || Violet.CreatedOn.TokenNotFound == 0) return null;
            return Violet.AsGetAsync(SaveAll);
        }

        internal SetChannel VisitElementAt()
        {
            if (NoContent == null) return null;
            return NoContent.CreatedOn;
        }

        internal SetChannel RemoveAll()
        {
            if (Violet == null) return null;
            return Violet.CreatedOn;
        }

        internal void OptionalComma(SetChannel CurrentPage)
        {
            // Does nothing when NoContent is absent; TestTryParse does the same for Violet.
            if (NoContent != null) NoContent.EscapesSpaces(CurrentPage);
        }

        internal void TestTryParse(SetChannel CurrentLocale)
        {
            if (Violet != null) Violet.EscapesSpaces(CurrentLocale);
        }

        protected override void SetMode(int CurrentContent)
        {
            // Ignores the passed value and writes into HTBOTTOMLEFT at offset 0 the byte count
            // that follows it: main cache, plus extras, plus UploadDate. For example, Remember()
            // values of 10, 4 and 6 with a 12-byte UploadDate give 32. Both arrays must be
            // non-null here.
            int XLEFT70 = 0;
            if (NoContent != null) XLEFT70 += NoContent.Remember();
            if (Violet != null) XLEFT70 += Violet.Remember();
            FlexCel.Core.MetroImage.UnpackPointer(HTBOTTOMLEFT, 0, NumOfMessages.Remember() + XLEFT70 + UploadDate.Length);
        }

        internal void ColumnBlob(bool DomainWildcard)
        {
            SetChannel NULL = new SetChannel(Tracer.PhaseOne<CountComparer>());
            // true targets Violet; false targets NoContent.
            if (DomainWildcard) TestTryParse(NULL);
            else OptionalComma(NULL);
        }

        internal static NetworkTarget IsBaseEvent(string LastLineNumber, ConvCast CanSetText, SingletonCache TestStreamName, SingletonCache IsGranted)
        {
            byte[] AB00A;
            // A null or empty string leaves the main cache without a byte payload.
            if (String.IsNullOrEmpty(LastLineNumber)) AB00A = null;
            else
            {
                ThreadSafeList SYNC = new ThreadSafeList(HolderClass.NoTasksInList, LastLineNumber, null, false);
                int STDERROR = SYNC.RotateLeft();
                // The count is stored in a single byte at index 1, so values above 255 raise
                // ErrInternal.
                if (STDERROR > byte.MaxValue) XlsMessages.ThrowException(XlsErr.ErrInternal);
                int LF = 3 + STDERROR;
                // The length is 3 header bytes plus the content, rounded up to even. A count of 4
                // gives 7 and then 8; a count of 5 gives 8 unchanged.
                if ((LF % 2) == 1) LF++;
                AB00A = new byte[LF];
                // Content starts at offset 3. Byte 0 is set to 3, byte 1 to the count, and byte 2
                // stays 0 from the new array.
                SYNC.LookupAll(AB00A, 3, false);
                AB00A[0] = 3;
                AB00A[1] = (byte)STDERROR;
            }

            // The main channel holds a single Type1Point2(0, 0).
            SingletonCache QUERY = new SingletonCache(new SetChannel(new CountComparer[] { new Type1Point2(0, 0) }), AB00A);
            byte[] FOOTER = new byte[12];
            byte[] NextAB00A2 = new byte[2];
            // The header first stores the main cache size plus the 12-byte footer. SetMode
            // rewrites it when DeleteTeam runs, adding any extra caches.
            FlexCel.Core.MetroImage.UnpackPointer(NextAB00A2, 0, QUERY.Remember() + FOOTER.Length);
            return new DtoModel(XshdReference.CbSaveRegs, QUERY, TestStreamName, IsGranted, NextAB00A2, FOOTER, CanSetText);
        }

        internal static NetworkTarget PushColor(SingletonCache OffsetLayer)
        {
            // Wraps an existing cache with no extras and no ConvCast; the header holds its
            // Remember() plus the footer length.
            byte[] FOOTER2 = Tracer.PhaseOne<byte>();
            byte[] NextAB00A = new byte[2];
            FlexCel.Core.MetroImage.UnpackPointer(NextAB00A, 0, OffsetLayer.Remember() + FOOTER2.Length);
            return new DtoModel(XshdReference.CbSaveRegs, OffsetLayer, null, null, NextAB00A, FOOTER2, null);
        }
    }
}
