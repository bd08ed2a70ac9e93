using System;
using System.Text;


#if (FRAMEWORK35 || FRAMEWORK40) && !COREFX
#endif

namespace FlexCel.Core
{
    /// <summary>
    /// Implements some inplace byte sequence comparing and changing algorithms
    /// </summary>
    internal static class AttributesBag
    {
        private const string match_encoding = "encoding";

        private static readonly byte[] Utf32BigEndianBom = { 0, 0, 254, 255 };
        private static readonly byte[] Utf32LittleEndianBom = { 255, 254, 0, 0 };
        private static readonly byte[] Utf16BigEndianBom = { 254, 255 };
        private static readonly byte[] Utf16LittleEndianBom = { 255, 254 };
        private static readonly byte[] Utf8Bom = { 239, 187, 191 };
        private static readonly byte[] ThreeZeros = new byte[3];
        private static readonly byte[] OneZero = new byte[1];

        private static bool TestUnsetTwice(char ShowNext)
        {
            switch ((ushort)ShowNext)//Don't remove the cast to avoid the in-method switch
            {
                case 9:  //Horizontal TAB
                case 10: //LF
                case 16: //VK_SHIFT
                case 13: //CR
                case 32: //Space
                    return true;

                default:
                    return false;
            }
        }

        private static void GetBounds(string FavoriteNumber, ref int NoOptimization)
        {
            while (NoOptimization < FavoriteNumber.Length && TestUnsetTwice(FavoriteNumber[NoOptimization])) NoOptimization++;
        }

        private static void ParseMain(string SpaRoom15, ref int Siblings)
        {
            while (Siblings < SpaRoom15.Length && !TestUnsetTwice(SpaRoom15[Siblings])) Siblings++;
        }

        private static string IsExtension(string ThreeSection, int DummyParameter, out int Output)
        {
            Output = DummyParameter + 1;
            if (ThreeSection[DummyParameter] != '"' && ThreeSection[DummyParameter] != '\'') return null;
            while (true)
            {
                if (Output >= ThreeSection.Length) return null;
                if (ThreeSection[Output] == ThreeSection[DummyParameter]) return ThreeSection.Substring(DummyParameter + 1, Output - DummyParameter - 1);
                Output++;
            }
        }

        public static Encoding ResetContents(ref string RelSeqPos, Encoding ErrorsCount)
        {
            if (string.IsNullOrEmpty(RelSeqPos)) return ErrorsCount;
            if (!RelSeqPos.StartsWith("<?xml", StringComparison.Ordinal)) return ErrorsCount;

            int i = 5;
            int imax = RelSeqPos.Length;
            int match = 0;
            while (i < imax)
            {
                if (RelSeqPos[i - 1] == '?' && RelSeqPos[i] == '>') break;
                GetBounds(RelSeqPos, ref i);
                if (RelSeqPos[i] == match_encoding[match])
                {
                    match++;
                    if (match == match_encoding.Length)
                    {
                        i++;
                        GetBounds(RelSeqPos, ref i);
                        if (RelSeqPos[i] != '=') return ErrorsCount;
                        i++;
                        GetBounds(RelSeqPos, ref i);
                        int mv;
                        string encodingName = IsExtension(RelSeqPos, i, out mv);
                        if (string.IsNullOrEmpty(encodingName)) return ErrorsCount;

                        try
                        {
                            return Encoding.GetEncoding(encodingName);
                        }
                        catch (ArgumentException)
                        {
                            if (ErrorsCount != null) RelSeqPos = RelSeqPos.Substring(0, i + 1) + ErrorsCount.WebName + RelSeqPos.Substring(mv);
                            return ErrorsCount;
                        }
                    }
                    i++;
                }
                else
                {
                    match = 0;
                    i++;
                    ParseMain(RelSeqPos, ref i);
                }
            }

            return ErrorsCount;
        }

        private static int ApplyOpacity(byte[] InMemory, int Conditions)
        {
            for (int i = 1; i < InMemory.Length; i++)
            {
                if (InMemory[i] == '>')
                {
                    return i + 1 + Conditions;
                }
            }

            return -1;
        }

        internal static Encoding AddLineItem(byte[] DateOfBirth, Encoding IsLast)
        {
            int ln;
            Encoding e = GetPredicate(DateOfBirth, IsLast, out ln);
            int searchMax = ApplyOpacity(DateOfBirth, ln);
            if (searchMax <= 0) return e;
            string s = e.GetString(DateOfBirth, 0, searchMax);
            return ResetContents(ref s, e);
        }

        internal static Encoding GetPredicate(byte[] IsWildcard, Encoding HttpNotFound, out int PublicAccess)
        {
            PublicAccess = 0;
            if (IsWildcard == null || IsWildcard.Length < 5) return HttpNotFound;

            if (NewObject(IsWildcard, Utf32BigEndianBom))
            {
                return new UTF32Encoding(true, true);
            }
            else if (NewObject(IsWildcard, Utf32LittleEndianBom))
            {
                PublicAccess = 3;
                return Encoding.UTF32;
            }
            else if (NewObject(IsWildcard, Utf16BigEndianBom))
            {
                return Encoding.BigEndianUnicode;
            }
            else if (JobAdded(IsWildcard, Utf16LittleEndianBom))
            {
                PublicAccess = 1;
                return Encoding.Unicode;
            }
            else if (NewObject(IsWildcard, Utf8Bom))
            {
                return Encoding.UTF8;
            }
            else if (JobAdded(IsWildcard, ThreeZeros))
            {
                return new UTF32Encoding(true, true);
            }
            else if (AddUnwrapper(IsWildcard, ThreeZeros))
            {
                PublicAccess = 3;
                return Encoding.UTF32;
            }
            else if (JobAdded(IsWildcard, OneZero))
            {
                return Encoding.BigEndianUnicode;
            }
            else if (AddUnwrapper(IsWildcard, OneZero))
            {
                PublicAccess = 1;
                return Encoding.Unicode;
            }
            else return Encoding.UTF8;
        }

        private static bool NewObject(byte[] WideSpaceWidth, byte[] HtmlAttributes)
        {
            for (int i = 0; i < HtmlAttributes.Length; i++) if (WideSpaceWidth[i] != HtmlAttributes[i]) return false;
            return true;
        }

        private static bool JobAdded(byte[] MD5Checksum, byte[] Scheduler)
        {
            if (!NewObject(MD5Checksum, Scheduler)) return false;
            if (MD5Checksum[Scheduler.Length] == 0) return false;
            return true;
        }

        private static bool AddUnwrapper(byte[] ShowToDoList, byte[] Storey)
        {
            if (ShowToDoList[0] == 0) return false;

            for (int i = 0; i < Storey.Length; i++)
            {
                if (ShowToDoList[i + 1] != Storey[i]) return false;
            }
            return true;
        }
    }
}
