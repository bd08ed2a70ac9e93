using System;
using System.Collections.Generic;
using System.Text;
#if (MONOTOUCH || MONODROID || WINDOWS_PHONE || (METRO && !XAMARIN_FORMS))
using NullTextWriter = System.IO.TextWriter;
#else
#endif

namespace FlexCel.Pdf
{
    internal class BaseBrushTool
    {
        private Dictionary<int, MvxCommand> MemoizedStats = new Dictionary<int, MvxCommand>();

        public void BitCount(int Exhaust, MvxCommand AsBsonMaxKey)
        {
            if (Exhaust == 0)
            {
                MemoizedStats[0] = new MvxCommand(0);
                return;
            }

            if (MemoizedStats.ContainsKey(Exhaust)) return;
            MemoizedStats[Exhaust] = AsBsonMaxKey;
        }

        private static string PopBlock(int RefNum)
        {
            return "<" + RefNum.ToString("X4", System.Globalization.CultureInfo.InvariantCulture) + ">";
        }

        public string AssignValue()
        {
            StringBuilder Left = new StringBuilder();
            StringBuilder Right = new StringBuilder();
            UIConstants SortedOriginalGlyphId = new UIConstants(MemoizedStats.Keys);
            SortedOriginalGlyphId.Sort();
            if (SortedOriginalGlyphId.Count <= 0) return string.Empty;

            int rangeBfCount = 0;
            int charBfCount = 0;

            int iFirst = Convert.ToInt32(SortedOriginalGlyphId[0], System.Globalization.CultureInfo.InvariantCulture);
            int PrevValue = iFirst;
            MvxCommand PrevItem = MemoizedStats[iFirst];
            bool IsMapping = true;

            for (int i = 1; i <= SortedOriginalGlyphId.Count; i++)
            {

                int CurChar = i == SortedOriginalGlyphId.Count ? PrevValue : SortedOriginalGlyphId[i];
                MvxCommand CurItem = i == SortedOriginalGlyphId.Count ? new MvxCommand(0) : MemoizedStats[CurChar];


                bool CurIsMapping = CurItem.Signers == null && PrevItem.Signers == null && CurItem.CurrentLM == PrevItem.CurrentLM + 1 &&
                    (CurItem.CurrentLM & 0xff) != 0 && (CurChar & 0xff) != 0; //64k most values will be in the bmp.

                if (PrevValue + 1 == CurChar && (CurChar & 0xff) != 0)
                {
                    if ((!IsMapping || CurChar - iFirst < 3) || CurIsMapping) //Bfranges are better.
                    {
                        PrevValue = CurChar;
                        if (IsMapping) IsMapping = CurIsMapping;
                        PrevItem = CurItem;
                        continue;
                    }
                }

                if (iFirst < PrevValue)
                {
                    Right.Append(PopBlock(iFirst));  //5002 to 7001 the one "to" 7001 is the last one in the range
                    Right.Append(PopBlock(PrevValue));

                    if (IsMapping)
                    {
                        Right.Append(PopBlock(IsLoadAddress(MemoizedStats[iFirst].CurrentLM)));
                    }
                    else
                    {
                        Right.Append(Subscriptions.FixupElement(TPdfToken.OpenArray));
                        for (int ii = iFirst; ii <= PrevValue; ii++)
                        {
                            Right.Append(GetErrorNumber(MemoizedStats[ii]));
                        }
                        Right.Append(Subscriptions.FixupElement(TPdfToken.CloseArray));
                    }
                    Right.Append("\n");
                    rangeBfCount++;
                }
                else
                {
                    Left.Append(PopBlock(iFirst));
                    Left.Append(GetErrorNumber(MemoizedStats[iFirst]));
                    Left.Append("\n");
                    charBfCount++;
                }

                PrevValue = CurChar;
                iFirst = CurChar;
                IsMapping = true;
                PrevItem = CurItem;
            }
            string Result = string.Empty;

            if (charBfCount > 0)
            {
                Result += charBfCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Subscriptions.FixupElement(TPdfToken.beginbfchar) + "\n" + Left.ToString() + Subscriptions.FixupElement(TPdfToken.endbfchar) + "\n";
            }

            if (rangeBfCount > 0)
            {
                Result += rangeBfCount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Subscriptions.FixupElement(TPdfToken.beginbfrange) + "\n" + Right.ToString() + Subscriptions.FixupElement(TPdfToken.endbfrange) + "\n";
            }

            return Result;
        }

        private static int IsLoadAddress(int Iterators)
        {
            if (Iterators < 65536) return Iterators;
            Iterators -= 65536;

            return ((0xd800 + Iterators / 1024) << 16) + (0xdc00 + (Iterators % 1024));
        }

        private static string GetErrorNumber(MvxCommand InnerStream)
        {
            if (InnerStream.Signers == null) return PopBlock(IsLoadAddress(InnerStream.CurrentLM));

            if (InnerStream.Signers.Length > 254)
                PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

            StringBuilder error = new StringBuilder("<" + IsLoadAddress(InnerStream.CurrentLM).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
            for (int i = 0; i < InnerStream.Signers.Length; i++)
            {
                error.Append(IsLoadAddress(InnerStream.Signers[i]).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
            }
            error.Append(">");
            return error.ToString();
        }

        internal bool GetRegisterSet(int LoggerName)
        {
            return MemoizedStats.ContainsKey(LoggerName);
        }
    }
}
