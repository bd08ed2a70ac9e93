using System;
#if (!WPF && !REPORTING)
using FlexCel.Core;
#else
#if WPF
using FlexCel.Report;
using FlexCel.Core;
#else
#if REPORTING
using FlexCel.Report;
using FlexCel.Core;
#endif
#endif
#endif

namespace FlexCel.Pdf
{
    internal class AdHocHandler
    {
        #region Tables
        private static readonly NullAccessor[] CharTypes = new NullAccessor[]
            {
                /* 0000-0007 */ NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, 
                /* 0008-000F */ NullAccessor.VimBufferData, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.Numeric, NullAccessor.Numeric, 
                /* 0010-0017 */ NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, 
                /* 0018-001F */ NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.StateClient, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.VimBufferData, 
                /* 0020-0027 */ NullAccessor.Numeric, NullAccessor.VimBufferData, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, 
                /* 0028-002F */ NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, 
                /* 0030-0037 */ NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.Numeric, NullAccessor.PERCENT, NullAccessor.PERCENT, 
                /* 0038-003F */ NullAccessor.PERCENT, NullAccessor.HaveName, NullAccessor.HaveName, NullAccessor.HaveName, NullAccessor.HaveName, NullAccessor.TheDescription, NullAccessor.TheDescription, NullAccessor.TheDescription, 
                /* 0040-0047 */ NullAccessor.NsKey, NullAccessor.IsCrossDomain, NullAccessor.IsCrossDomain, NullAccessor.NWButton, NullAccessor.NWButton, NullAccessor.NWButton, NullAccessor.IsCrossDomain, NullAccessor.IsCrossDomain, 
                /* 0048-004F */ NullAccessor.Fileid, NullAccessor.LinkRegex, NullAccessor.LinkRegex, NullAccessor.CurToken, NullAccessor.CurToken, NullAccessor.Fileid, NullAccessor.FullyTrusted, NullAccessor.Fileid,
                /* 0050-0057 */ NullAccessor.Fileid, NullAccessor.Fileid, NullAccessor.Fileid, NullAccessor.Fileid, NullAccessor.DummyNamespace, NullAccessor.Fileid, NullAccessor.ILanguage, NullAccessor.ILanguage, 
                /* 0058-005F */ NullAccessor.ILanguage, NullAccessor.ILanguage, NullAccessor.ILanguage, NullAccessor.ILanguage, NullAccessor.ILanguage, NullAccessor.Fileid, NullAccessor.ILanguage, NullAccessor.ILanguage, 
            };

        private static readonly sbyte[][] StateTable = new sbyte[][]
            {
                new sbyte[] {  1,  2,  2,  2,  1,  1,  1,  6,  1,  1,  1,  2 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1,  3,  4,  5,  6, 16, 17,  1, -1 },
                new sbyte[] { -1, -1, -1, -1, -1,  4, -1, -1, 16, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, 15, -1, -1,  6, 16, 17,  1, 14 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 20, -1,  1, -1 },
                new sbyte[] { -1,  7,  8,  9, -1, -1, -1, -1, -1, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
                new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
                new sbyte[] { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
                new sbyte[] { -1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1, 14 },
                new sbyte[] { -1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1, 14 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, 17,  1, 18 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1, 18 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1, -1 },
                new sbyte[] { -1,  1, -1,  1, -1, -1, -1, -1, -1, -1, -1, -1 },
                new sbyte[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1, -1 },
            };

        #endregion

        private static NullAccessor GetCharType(char ch)
        {
            //ZWJ						
            if (ch == 0x200d) return NullAccessor.ZeroWidthJoiner;
            //ZWNJ				
            if (ch == 0x200c) return NullAccessor.ZeroWidthNonJoiner;
            //Khmer						

            if (ch >= 0x1780 && ch <= 0x17df) return AdHocHandler.CharTypes[ch - 0x1780];

            return NullAccessor.ILanguage;
        }


        private static int FindClusterEnd(string str, int start, int end, out bool is_super)
        {
            int c = start;
            int state = 0;
            int i;
            is_super = false;
            for (i = start; i < end; i++)
            {
                NullAccessor ctype = GetCharType(str[c]);
                if (i == start) is_super = ((ctype > 0) && ((ctype & NullAccessor.ConsonantFlag) == 0)); //remember first character.
                state = StateTable[state][(int)(ctype & NullAccessor.ClassMask)];
                if (state < 0) break;
                c++;
            }
            return i;
        }

        private static bool ReorderCluster(ref FieldRVATable t)
        {
            int length = 0;
            int end_line = t.source.RegularExit + t.source.ColorInHigh;
            ushort[] char_array = new ushort[16];
            byte[] flags = new byte[16];
            if (t.source.ColorInHigh > 13) throw new Exception("Invalid length in Khmer text");

            int split_end_state = -1;

            for (int c = t.source.RegularExit; c < end_line; c++)
            {
                NullAccessor ctype = GetCharType(t.str[c]);
                if ((ctype & NullAccessor.SplitVowelFlag) != 0) //Needs split
                {
                    char_array[length] = 6081; //Vowel sign E.
                    flags[length] = 2;
                    length++;
                    break;
                }
                if ((ctype & NullAccessor.PosBefore) != 0) //pass as is.
                {
                    char_array[length] = t.str[c];
                    flags[length] = 2;
                    length++;
                    break;
                }
                if ((ctype & NullAccessor.CoengFlag) != 0) //Needs split at the end.
                {
                    if (c + 1 < end_line && (GetCharType(t.str[c + 1]) & NullAccessor.ClassMask) == NullAccessor.Consonant2)
                    {
                        split_end_state = c;
                    }
                }
            }
            if (split_end_state > -1)
            {
                char_array[length] = 6098; //Coeng
                flags[length] = 2;
                length++;

                char_array[length] = 6042; //Ro
                flags[length] = 2;
                length++;
            }
            if ((GetCharType(t.str[t.source.RegularExit]) & NullAccessor.DottedCircleFlag) != 0)
            {
                ushort m_r = 0x25cc; //Dotted circle.
                char_array[length] = m_r;
                length++;
            }
            for (int c = t.source.RegularExit; c < end_line; c++)
            {
                char ch = t.str[c];
                NullAccessor ctype = GetCharType(ch);
                if ((ctype & NullAccessor.PosBefore) != 0) continue;
                if (c == split_end_state)
                {
                    c++; continue;
                }

                switch (ctype & NullAccessor.PosMask)
                {
                    case NullAccessor.PosAfter:
                        char_array[length] = ch; flags[length] = 4; length++;
                        break;
                    case NullAccessor.PosAbove:
                        char_array[length] = ch; flags[length] = 1; length++;
                        break;
                    case NullAccessor.PosBelow:
                        char_array[length] = ch; flags[length] = 8; length++;
                        break;
                    default:
                        AddChar(t, ref length, end_line, char_array, flags, 4, 8, ref c, ch, ctype);
                        break;
                }
            }
            for (int c = 0; c < length; c++)
            {
                t.Encoded.Append((char)char_array[c]);
            }

            return true; //all fine.
        }

        private static void AddChar(FieldRVATable t, ref int i, int end, ushort[] char_array, byte[] flags, byte f1, byte f2, ref int c, char ch, NullAccessor ctype)
        {
            if ((ctype & NullAccessor.CoengFlag) != 0 && c + 1 < end)
            {
                //This has the next char associated..
                byte f = ((GetCharType(t.str[c + 1]) & NullAccessor.ClassMask) == NullAccessor.Consonant3) ? f1 : f2;
                char_array[i] = ch;
                flags[i] = f;
                i++;
                c++;
                char_array[i] = t.str[c];
                flags[i] = f;
                i++;
                return;
            }
            if ((ctype & NullAccessor.ShifterFlag) != 0 && c + 1 < end)
            {
                if ((GetCharType(t.str[c + 1]) & NullAccessor.AboveVowelFlag) != 0)
                {
                    char_array[i] = ch;
                    flags[i] = f2;
                    i++;
                    return;
                }
                if (c + 2 < end && t.str[c + 1] == 0x17b6 && t.str[c + 2] == 0x17c6)
                {
                    char_array[i] = ch;
                    flags[i] = f2;
                    i++;
                    return;
                }
                if (c + 3 < end && (GetCharType(t.str[c + 3]) & NullAccessor.AboveVowelFlag) != 0)
                {
                    char_array[i] = ch;
                    flags[i] = f2;
                    i++;
                    return;
                }
                if (c + 4 < end && t.str[c + 3] == 0x17b6 && t.str[c + 4] == 0x17c6)
                {
                    char_array[i] = ch;
                    flags[i] = f2;
                    i++;
                    return;
                }
            }
            char_array[i] = ch;
            i++;
            return;
        }

        private static bool ReorderText(FieldRVATable t)
        {
            FieldRVATable current = t;
            int ss = t.source.RegularExit;
            {
                int subs = ss + t.source.ColorInHigh;
                bool is_super;
                int next;
                for (; ss < subs; ss = next)
                {
                    next = FindClusterEnd(t.str, ss, subs, out is_super);
                    current.source.RegularExit = ss;
                    current.source.ColorInHigh = next - ss;
                    if (!ReorderCluster(ref current)) return false;
                }
            }
            return true;
        }

        internal static string LoadState(string s, out XmlNamespace[] new_representative, out XmlNamespace[] wrap_map)
        {
            new_representative = null;
            wrap_map = null;
            FieldRVATable t = new FieldRVATable(s, new System.Text.StringBuilder(s.Length));
            t.source.ColorInHigh = s.Length;
            if (!ReorderText(t)) return s;
            wrap_map = CreateWrapMap();
            new_representative = CreateRepresentative();
            return t.Encoded.ToString();
        }

        private static XmlNamespace[] CreateWrapMap()
        {
            return new XmlNamespace[] {
					XmlNamespace.PrevSibling,  XmlNamespace.NoBody, XmlNamespace.ReturnUrlKey,
					XmlNamespace.NestedTypes,  XmlNamespace.ZoneNumeric, XmlNamespace.SecconSize,
					XmlNamespace.Section,  XmlNamespace.Edited, XmlNamespace.TryKeywordRole,
					XmlNamespace.Cancelled,  XmlNamespace.InnerObjects, XmlNamespace.Observations,
					XmlNamespace.TypeArguments,  XmlNamespace.ToolbarTop, XmlNamespace.Mode32,
					XmlNamespace.Mottos};
        }

        private static XmlNamespace[] CreateRepresentative()
        {
            return new XmlNamespace[] {XmlNamespace.StateBusy,  XmlNamespace.OriginalBounds, XmlNamespace.Opportunities,
							XmlNamespace.SpinButton,  XmlNamespace.Fsync, XmlNamespace.JsonEncoded, XmlNamespace.Interfaces};
        }

        public static bool M1Async(char ch)
        {
            return ch >= 0x1780 && ch <= 0x17df;
        }
    }

    internal class FieldRVATable
    {
        public string str;
        internal Statistics source;
        internal System.Text.StringBuilder Encoded;
        public FieldRVATable(string s, System.Text.StringBuilder e)
        {
            str = s;
            Encoded = e;
        }
    }
}
