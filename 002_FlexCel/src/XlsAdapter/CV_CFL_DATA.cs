/*
 * Holds several record objects, a FormatFlags value, a bool and a UsingNamespace value, and gives
 * them clone, FindTool, size, default-fill and share operations. BeginLoad builds a new instance
 * with each member copied through a helper. TestFrozenCopy calls FindTool on the records in a
 * fixed order, and AddBorder adds up their GetIntProperty results. When their bool argument is
 * true, TestFrozenCopy skips NoInlining and ThrowOnStop, and AddBorder drops their terms.
 * IsOnlyOneWord is used without a null check in TestFrozenCopy, AddBorder and LoadVimRc3, so
 * Input5 must have created it first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CV_CFL_DATA 
	{
        #region Internal Members
        internal LayerActions IsOnlyOneWord;
        internal NullPointer NoInlining;
        internal LateBoundCtor ThrowOnStop;
        internal PersonForJson NoBody;

        internal FormatFlags Admin;

        internal bool STRUCT;

        internal UsingNamespace LiteralDecimal;
        #endregion

        public CV_CFL_DATA()
        {
            // Admin is created here, so it is never null after construction; TestFrozenCopy and
            // AddBorder rely on that.
            Admin = new FormatFlags();
        }

        #region ICloneable Members
        /// <summary>
        /// The four record fields are each copied through TheBuildMethod.SearchWraps with
        /// OtherValue. Admin is copied by GetMsgTypeId and LiteralDecimal by TryReadLast. STRUCT is
        /// a plain bool and is copied by value.
        /// </summary>
        public CV_CFL_DATA BeginLoad(FakePolicy3 OtherValue)
		{
            return new CV_CFL_DATA()
            {
                IsOnlyOneWord = (LayerActions)TheBuildMethod.SearchWraps(IsOnlyOneWord, OtherValue),
                NoInlining = (NullPointer)TheBuildMethod.SearchWraps(NoInlining, OtherValue),
                ThrowOnStop = (LateBoundCtor)TheBuildMethod.SearchWraps(ThrowOnStop, OtherValue),
                NoBody = (PersonForJson)TheBuildMethod.SearchWraps(NoBody, OtherValue),
                Admin = FormatFlags.GetMsgTypeId(Admin),
                STRUCT = STRUCT,
                LiteralDecimal = UsingNamespace.TryReadLast(LiteralDecimal)
            };
		}
		#endregion

        #region IArchivable members
        /// <summary>
        /// Calls run in this order: IsOnlyOneWord, then NoInlining and ThrowOnStop, then NoBody,
        /// then Admin. When Component1 is true the middle two are skipped. Admin receives this
        /// instance as its last argument.
        /// </summary>
        internal void TestFrozenCopy(JReMatcher RenderResult, CompletionData LockType, bool Component1)
		{
			IsOnlyOneWord.FindTool(RenderResult, LockType, 0);
			if (!Component1)
			{
                if (NoInlining != null) NoInlining.FindTool(RenderResult, LockType, 0);
                if (ThrowOnStop != null) ThrowOnStop.FindTool(RenderResult, LockType, 0);
            }
			if (NoBody != null) NoBody.FindTool(RenderResult, LockType, 0);
			Admin.GetOrDefault(RenderResult, LockType, this);
		}
		#endregion

        internal int AddBorder(bool DeleteEmails)
        {
            // Both optional records are queried even when DeleteEmails later zeroes their sum; a
            // null record adds 0, and checked arithmetic throws OverflowException on int overflow.
            int PrevWatch = checked((NoInlining == null ? 0 : NoInlining.GetIntProperty()) +
                (ThrowOnStop == null ? 0 : ThrowOnStop.GetIntProperty()));

            // Example: with DeleteEmails true, the result is IsOnlyOneWord + NoBody + the Admin
            // term, whatever the sizes of NoInlining and ThrowOnStop are.
            if (DeleteEmails) PrevWatch = 0;
            return checked(IsOnlyOneWord.GetIntProperty() +
                PrevWatch +
                (NoBody == null ? 0 : NoBody.GetIntProperty()) +
                (int)Admin.TestWithin(this));
        }

        internal void Input5(TSheetType PostProperty)
		{
			// This only fills a missing record and keeps an existing one. A Chart sheet type
			// passes true to the constructor; every other type passes false.
			if (IsOnlyOneWord == null)
            {
                IsOnlyOneWord = new LayerActions(PostProperty == TSheetType.Chart);
            }
        }

        internal void LoadVimRc3(OidGenerator RemovePrefix, WriteDelegate CurrentDomain)
		{
            IsOnlyOneWord.CallReset(RemovePrefix, 0, CurrentDomain);
            if (NoBody != null) NoBody.CallReset(RemovePrefix, 0, CurrentDomain);
		}
		
        /// <summary>
        /// Only IsOnlyOneWord and NoBody are taken over, and both objects are then shared with
        /// RawBytes rather than copied.
        /// </summary>
        internal void LoadLayouts(CV_CFL_DATA RawBytes)
        {
            IsOnlyOneWord = RawBytes.IsOnlyOneWord;
            NoBody = RawBytes.NoBody;
        }

        #region TransformVisitor members
        internal void TestNormal(CaseExpr HasChildNodes)
        {
            // LiteralDecimal is passed by ref, so MatchMethod may replace the field itself, not
            // just change its contents.
            UsingNamespace.MatchMethod(ref LiteralDecimal, HasChildNodes);
        }
        #endregion
    }
}
