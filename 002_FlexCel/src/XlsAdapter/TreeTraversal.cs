/*
 * A KeyUtil subclass whose sheet type is always Other. GetDecimal reads JobTitle through repeated
 * BeginScope calls and then stores the message in BasePath. GetByNumber requires BasePath and
 * calls FindTool on it before JobTitle. ReplaceChar3 does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TreeTraversal : KeyUtil
	{
		public TreeTraversal (TCustomTableStyleData ReadWindow, bool AutoLoggerName, bool MsgTypeId, Guid HasPublicKey)
			: base (ReadWindow, AutoLoggerName, MsgTypeId, HasPublicKey, false)
		{
		}

        protected override KeyUtil TestProperty(TCustomTableStyleData SkipFrames, bool DefaultSize, bool IsFlaged, System.Guid NextPage)
        {
            return new TreeTraversal(SkipFrames, DefaultSize, IsFlaged, NextPage);
        }

        internal override TSheetType ModuleCompiled
        {
            get { return TSheetType.Other; }
        }

        internal override void GetDecimal(DestValue HasStackTrace, MessageOpcode MessageOrdinal)
        {
            // Guard1 starts at 1 and is passed by ref, so the loop repeats BeginScope until that
            // call lowers it to 0 or below.
            int Guard1 = 1;
            do
            {
                HasStackTrace.BeginScope(JobTitle, ref Guard1);
            } while (Guard1 > 0);

            // GetObjectType runs before BasePath is assigned.
            GetObjectType();
            BasePath = MessageOrdinal;
        }

        internal override void GetObjectType()
        {
            base.GetObjectType();
        }

        internal override void GetByNumber(JReMatcher TabsToSpaces, CompletionData PrivateBinPath)
		{
            // A missing BasePath throws ErrSectionNotLoaded, so nothing is written without it.
            if (BasePath == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            BasePath.FindTool(TabsToSpaces, PrivateBinPath, 0);
			JobTitle.VerifyArgument(TabsToSpaces, PrivateBinPath, 0);
		}

        internal override void GetWikiById(JReMatcher PrevTokenKind, CompletionData SignUpLinkText, int JsonEncode, FlexCel.Core.TXlsCellRange AddressExample)
		{
			GetByNumber(PrevTokenKind, SignUpLinkText);
		}

		internal override void ReplaceChar3(OidGenerator HasParams, WriteDelegate NewImageWidth)
		{
		}


        internal override long BindThenBy(WrappingReader ValueAsInt, bool LockTime)
        {
            // Both parameters are ignored. BasePath is used without a null check, and the checked
            // sum throws OverflowException on overflow.
            return checked(BasePath.GetIntProperty() + JobTitle.TypeAttr);
        }
        internal override long HeaderKeyPress(int TheImage, TXlsCellRange NavigateUri, WrappingReader HttpSession, bool LabelIndent)
        {
            return BindThenBy(HttpSession, LabelIndent);
        }
    }
}
