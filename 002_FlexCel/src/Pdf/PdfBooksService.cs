/*
 * Reorders Khmer characters (the U+1780–U+17DF block) into the order used for glyph output, and
 * writes the PDF objects for link annotations along with their number helpers. GeoIntersects
 * splits the text into clusters with a state table, rewrites each cluster into a shared
 * StringBuilder and returns that text with two lists of feature tags. The annotation writers get
 * their object numbers in TranslateCount and write those objects in FindWith, so CanAssignArray's
 * JoinInto has to run before AddHwndHook. ParameterData turns numbers, rectangles, colors and
 * bytes into invariant-culture PDF text, and ConvertUtils keeps attachments keyed by file name.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{

internal class BooksService
{
    /// <summary>
    /// Character class for each code point from 0x1780 to 0x17DF, indexed by the code point minus
    /// 0x1780. There are 96 entries, one for each position in that range.
    /// </summary>
    private static readonly LRUCache[] RxArrayMember = new LRUCache[] {
            /*6016 0x1780 */ LRUCache.Invoker,
            /*6017 0x1781 */ LRUCache.Invoker,
            /*6018 0x1782 */ LRUCache.Invoker,
            /*6019 0x1783 */ LRUCache.Globals,
            /*6020 0x1784 */ LRUCache.Invoker,
            /*6021 0x1785 */ LRUCache.Invoker,
            /*6022 0x1786 */ LRUCache.Invoker,
            /*6023 0x1787 */ LRUCache.Invoker,
            /*6024 0x1788 */ LRUCache.Globals,
            /*6025 0x1789 */ LRUCache.Invoker,
            /*6026 0x178A */ LRUCache.Invoker,
            /*6027 0x178B */ LRUCache.Invoker,
            /*6028 0x178C */ LRUCache.Invoker,
            /*6029 0x178D */ LRUCache.Globals,
            /*6030 0x178E */ LRUCache.Invoker,
            /*6031 0x178F */ LRUCache.Invoker,
            /*6032 0x1790 */ LRUCache.Invoker,
            /*6033 0x1791 */ LRUCache.Invoker,
            /*6034 0x1792 */ LRUCache.Invoker,
            /*6035 0x1793 */ LRUCache.Invoker,
            /*6036 0x1794 */ LRUCache.Globals,
            /*6037 0x1795 */ LRUCache.Invoker,
            /*6038 0x1796 */ LRUCache.Invoker,
            /*6039 0x1797 */ LRUCache.Invoker,
            /*6040 0x1798 */ LRUCache.Invoker,
            /*6041 0x1799 */ LRUCache.Globals,
            /*6042 0x179A */ LRUCache.ShouldHandle,
            /*6043 0x179B */ LRUCache.Invoker,
            /*6044 0x179C */ LRUCache.Invoker,
            /*6045 0x179D */ LRUCache.Invoker,
            /*6046 0x179E */ LRUCache.Globals,
            /*6047 0x179F */ LRUCache.Globals,
            /*6048 0x17A0 */ LRUCache.Invoker,
            /*6049 0x17A1 */ LRUCache.Globals,
            /*6050 0x17A2 */ LRUCache.Invoker,
            /*6051 0x17A3 */ LRUCache.Invoker,
            /*6052 0x17A4 */ LRUCache.Invoker,
            /*6053 0x17A5 */ LRUCache.Invoker,
            /*6054 0x17A6 */ LRUCache.Invoker,
            /*6055 0x17A7 */ LRUCache.Invoker,
            /*6056 0x17A8 */ LRUCache.Invoker,
            /*6057 0x17A9 */ LRUCache.Invoker,
            /*6058 0x17AA */ LRUCache.Invoker,
            /*6059 0x17AB */ LRUCache.Invoker,
            /*6060 0x17AC */ LRUCache.Invoker,
            /*6061 0x17AD */ LRUCache.Invoker,
            /*6062 0x17AE */ LRUCache.Invoker,
            /*6063 0x17AF */ LRUCache.Invoker,
            /*6064 0x17B0 */ LRUCache.Invoker,
            /*6065 0x17B1 */ LRUCache.Invoker,
            /*6066 0x17B2 */ LRUCache.Invoker,
            /*6067 0x17B3 */ LRUCache.Invoker,
            /*6068 0x17B4 */ LRUCache.BadUserName,
            /*6069 0x17B5 */ LRUCache.BadUserName,
            /*6070 0x17B6 */ LRUCache.BadUserName,
            /*6071 0x17B7 */ LRUCache.MaxYear,
            /*6072 0x17B8 */ LRUCache.MaxYear,
            /*6073 0x17B9 */ LRUCache.MaxYear,
            /*6074 0x17BA */ LRUCache.MaxYear,
            /*6075 0x17BB */ LRUCache.DialogId,
            /*6076 0x17BC */ LRUCache.DialogId,
            /*6077 0x17BD */ LRUCache.DialogId,
            /*6078 0x17BE */ LRUCache.Reject,
            /*6079 0x17BF */ LRUCache.ChannelName,
            /*6080 0x17C0 */ LRUCache.ChannelName,
            /*6081 0x17C1 */ LRUCache.ReplicaSet,
            /*6082 0x17C2 */ LRUCache.ReplicaSet,
            /*6083 0x17C3 */ LRUCache.ReplicaSet,
            /*6084 0x17C4 */ LRUCache.ChannelName,
            /*6085 0x17C5 */ LRUCache.ChannelName,
            /*6086 0x17C6 */ LRUCache.UseTypeName,
            /*6087 0x17C7 */ LRUCache.CorStepper,
            /*6088 0x17C8 */ LRUCache.CorStepper,
            /*6089 0x17C9 */ LRUCache.PropertiesFile,
            /*6090 0x17CA */ LRUCache.PropertiesFile,
            /*6091 0x17CB */ LRUCache.UseTypeName,
            /*6092 0x17CC */ LRUCache.SkillMode,
            /*6093 0x17CD */ LRUCache.UseTypeName,
            /*6094 0x17CE */ LRUCache.UseTypeName,
            /*6095 0x17CF */ LRUCache.UseTypeName,
            /*6096 0x17D0 */ LRUCache.UseTypeName,
            /*6097 0x17D1 */ LRUCache.UseTypeName,
            /*6098 0x17D2 */ LRUCache.FdFamANDAssem,
            /*6099 0x17D3 */ LRUCache.UseTypeName,
            /*6100 0x17D4 */ LRUCache.MdNewSlot,
            /*6101 0x17D5 */ LRUCache.MdNewSlot,
            /*6102 0x17D6 */ LRUCache.MdNewSlot,
            /*6103 0x17D7 */ LRUCache.MdNewSlot,
            /*6104 0x17D8 */ LRUCache.MdNewSlot,
            /*6105 0x17D9 */ LRUCache.MdNewSlot,
            /*6106 0x17DA */ LRUCache.MdNewSlot,
            /*6107 0x17DB */ LRUCache.MdNewSlot,
            /*6108 0x17DC */ LRUCache.MdNewSlot,
            /*6109 0x17DD */ LRUCache.UseTypeName,
            /*6110 0x17DE */ LRUCache.MdNewSlot,
            /*6111 0x17DF */ LRUCache.MdNewSlot,
        };

        /// <summary>
        /// Gives each character its class. The two joiners have their own classes, the 96 table
        /// characters are looked up, and anything else, Latin text included, falls back to
        /// MdNewSlot, the class the table also gives to its last entries. Example: 0x1783 gives
        /// index 3, which is Globals.
        /// </summary>
        private static LRUCache AddOverrides(char crMethodEvent)
    {
        if (crMethodEvent == (char)0x200D) return LRUCache.ZeroWidthJoiner;
        if (crMethodEvent == (char)0x200C) return LRUCache.ZeroWidthNonJoiner;
        // The bounds check comes before indexing, so the subtraction always gives an index from 0
        // to 95.
        if (crMethodEvent   >= (char)0x1780 && crMethodEvent <= (char)0x17DF) return RxArrayMember[crMethodEvent - 0x1780];

        return LRUCache.MdNewSlot;
    }
    /// <summary>
    /// Cluster state machine with 21 states as rows and 12 class columns. An entry is the next
    /// state, and -1 means the current character cannot extend the cluster. Row 0 has no -1, so the
    /// first character of a cluster is always taken. Row 1 is all -1, so a character that leads to
    /// state 1 makes a one-character cluster.
    /// </summary>
    private static readonly int[,] HInstance = new int[,] {
 { 1, 2, 2, 2, 1, 1, 1, 6, 1, 1, 1, 2, },
 { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, },
 { -1, -1, -1, -1,  3,  4,  5,  6,  16,  17,  1, -1, },
 { -1, -1, -1, -1, -1,  4, -1, -1,  16, -1, -1, -1, },
 { -1, -1, -1, -1,  15, -1, -1,  6,  16,  17,  1,  14, },
 { -1, -1, -1, -1, -1, -1, -1, -1,  20, -1,  1, -1, },
 { -1,  7,  8,  9, -1, -1, -1, -1, -1, -1, -1, -1, },
 { -1, -1, -1, -1,  12,  13, -1,  10,  16,  17,  1,  14, },
 { -1, -1, -1, -1,  12,  13, -1,  10,  16,  17,  1,  14, },
 { -1, -1, -1, -1,  12,  13, -1,  10,  16,  17,  1,  14, },
 { -1, 11,  11,  11, -1, -1, -1, -1, -1, -1, -1, -1, },
 { -1, -1, -1, -1,  15, -1, -1, -1,  16,  17,  1,  14, },
 { -1, -1, -1, -1, -1,  13, -1, -1,  16, -1, -1, -1, },
 { -1, -1, -1, -1,  15, -1, -1, -1,  16,  17,  1,  14, },
 { -1, -1, -1, -1, -1, -1, -1, -1,  16, -1, -1, -1, },
 { -1, -1, -1, -1, -1, -1, -1, -1,  16, -1, -1, -1, },
 { -1, -1, -1, -1, -1, -1, -1, -1, -1,  17,  1,  18, },
 { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1,  18, },
 { -1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1, -1, },
 { -1,  1, -1,  1, -1, -1, -1, -1, -1, -1, -1, -1, },
 { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1, -1, },
        };

    /// <summary>
    /// Returns the index just past the cluster that starts at nBegin. For example, a first
    /// character in column 7 moves state 0 to 6, then a column 1 character moves to 7, and a later
    /// character in column 0 finds -1, so the cluster ends before it.
    /// </summary>
    private static int GetFakeEvents(string strText, int nBegin, int nEnd, out bool bHasBase)
    {
        int p = nBegin;

        int n = 0;
        int m;
        bHasBase = false;
        // m and p advance together, so strText[p] is always the character at position m.
        for (m = nBegin; m < nEnd; m++)
        {
            LRUCache did = AddOverrides(strText[p]);
            if (m == nBegin)
                bHasBase = did != 0 && (did & LRUCache.HsCcLMask) == 0;
            // The class value mixes a column index in its low 16 bits with flag bits that other
            // methods test with masks. Only the low part picks the column.
            n = HInstance[n,(int)((ulong)did & 0xffff)];
            // The break happens before m is incremented, so the returned index points at the
            // rejected character, and the next cluster starts there.
            if (n < 0) break;

            p++;
        }
        // Because row 0 never rejects, the result is always greater than nBegin when nBegin <
        // nEnd, which lets Test1x2x1's loop move forward.
        return m;
    }
    /// <summary>
    /// Rewrites one cluster (AccountId gives the start in EntityFactory and the length in
    /// ClassName) and appends it to MockContext. Characters found in a first scan are emitted in
    /// front, then the remaining characters are copied in their original order.
    /// </summary>
    private static bool ThankYou(ref TypeNameKey x)
    {
        int j = 0;
        // End index of the cluster, exclusive.
        int nSync = x.AccountId.EntityFactory + x.AccountId.ClassName;
        ushort[] cBlockType = new ushort[16];
        byte[] nIsProbingOnly = new byte[16];

        // Clusters longer than 13 characters are rejected before the fixed 16-slot buffers are
        // filled.
        if (x.AccountId.ClassName > 13)
             throw new Exception("Invalid length in Khmer text");

        const byte nG0 = 1;
        const byte nG2 = 4;
        const byte nG3 = 8;

        // Position of a PhoneBook4 character whose next character's InstanceGuids bits equal
        // ReplicaSetName. If several match, the last one found wins.
        int nPosGLast = -1;

        // First scan: finds what must be emitted before the cluster's own characters. The scan
        // stops at the first SplitVowel or Enqueue character.
        for (int m = x.AccountId.EntityFactory; m < nSync; m++)
        {
            LRUCache did = AddOverrides(x.Family[m]);

            // A split-vowel character adds 0x17C1 in front. The character itself is still copied
            // later in the second loop.
            if ((did & LRUCache.SplitVowel) != 0)
            {
                cBlockType[j] = (ushort)0x17C1;//6081
                nIsProbingOnly[j] = 2;
                j++;
                break;
            }

            // An Enqueue character is moved to the front here. The second loop skips every Enqueue
            // character, so only the first one found is emitted.
            if ((did & LRUCache.Enqueue) != 0)
            {
                cBlockType[j] = x.Family[m];
                nIsProbingOnly[j] = 2;
                j++;
                break;
            }

            if ((did & LRUCache.PhoneBook4) != 0)
            {
                if (m+1 < nSync)
                {
                    LRUCache nGExt1 = AddOverrides(x.Family[m + 1]);
                    if ((nGExt1 & LRUCache.InstanceGuids) == LRUCache.ReplicaSetName)
                        nPosGLast = m;
                }
            }
        }

        // The two-character pair found at nPosGLast is replaced by a fixed pair emitted in front.
        // The second loop skips both original characters.
        if (nPosGLast > -1)
        {
            cBlockType[j] = (ushort)0x17D2;
            nIsProbingOnly[j] = 2;
            j++;
            cBlockType[j] = (ushort)0x179A;
            nIsProbingOnly[j] = 2;
            j++;
        }

        // Only the cluster's first character is tested. When its class has the
        // DebugInfoCounterIncremented bits, a dotted circle is added with no tag.
        if ((AddOverrides(x.Family[x.AccountId.EntityFactory]) & LRUCache.DebugInfoCounterIncremented) != 0)
        {
            ushort wGDottedCircle = 0x25CC;
            cBlockType[j] = wGDottedCircle;
            j++;
        }


        // Second scan: copies the cluster's characters in their original order, except those
        // already moved or replaced, and tags each one by its group.
        for (int m = x.AccountId.EntityFactory; m < nSync; m++)
        {
            char p = x.Family[m];

            LRUCache nCurrClass = AddOverrides(p);
            if ((nCurrClass & LRUCache.Enqueue) != 0)
                continue;

            // Incrementing m here and again in the loop header skips both characters of the pair
            // already emitted in front.
            if (m == nPosGLast) {
                m++;
                continue;
            }

            // The three listed groups are copied with a fixed tag. Every other class goes to
            // SwitchOverBool, which may consume two characters.
            switch (nCurrClass & LRUCache.GroupMask)
            {
            case LRUCache.CommandLineParams:
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG2; //4
                j++;
                break;
            case LRUCache.PhoneBookOwner:
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG0; //1
                j++;
                break;
            case LRUCache.InstanceNameField:
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG3; //8
                j++;
                break;
            default:
                SwitchOverBool(x, ref j, nSync, cBlockType, nIsProbingOnly, nG2, nG3, ref m, p, nCurrClass);
                break;
            }

        }

        // Only the code units are appended. The tags in nIsProbingOnly are not passed out of this
        // method.
        for (int m = 0; m < j; m++)
            x.MockContext.Append((char)cBlockType[m]);

        // Every path reaches true. The only failure is the exception for overlong clusters.
        return true;
    }

    /// <summary>
    /// Copies one character that is not in a fixed group. nG8 and nG9 receive nG2 and nG3 from the
    /// caller. Advancing m through the ref parameter makes the caller's loop skip the character
    /// taken here.
    /// </summary>
    private static void SwitchOverBool(TypeNameKey x, ref int j, int nSync, ushort[] cBlockType, byte[] nIsProbingOnly, byte nG8, byte nG9, ref int m, char p, LRUCache nCurrClass)
    {
        // A PhoneBook4 character followed by another character is copied as a pair that shares one
        // tag.
        if ((nCurrClass & LRUCache.PhoneBook4) != 0 && m + 1 < nSync)
        {
            // The tag is nG8 when the next character's InstanceGuids bits equal SignalFactory, and
            // nG9 otherwise.
            byte nGMask = (AddOverrides(x.Family[m + 1]) & LRUCache.InstanceGuids) == LRUCache.SignalFactory ?
                nG8 : nG9;

            cBlockType[j] = p;
            nIsProbingOnly[j] = nGMask;
            j++;
            m++;
            cBlockType[j] = x.Family[m];
            nIsProbingOnly[j] = nGMask;
            j++;
            return;
        }


        // For a SyncPosDirty character, the lookahead checks one and three characters ahead, for a
        // CommandLineShortName class or the exact sequence 0x17B6, 0x17C6. Any match tags the
        // character nG9. Each check verifies the index is inside the cluster first.
        if ((nCurrClass & LRUCache.SyncPosDirty) != 0 && m + 1 < nSync)
        {
            if ((AddOverrides(x.Family[m + 1]) & LRUCache.CommandLineShortName) != 0)
            {
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG9;
                j++;
                return;
            }


            if (m + 2 < nSync && x.Family[m + 1] == (char)0x17b6 && x.Family[m + 2] == (char)0x17c6)
            {
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG9;
                j++;
                return;
            }

            if (m + 3 < nSync && (AddOverrides(x.Family[m + 3]) & LRUCache.CommandLineShortName) != 0)
            {
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG9;
                j++;
                return;
            }

            if (m + 4 < nSync && x.Family[m + 3] == (char)0x17b6 && x.Family[m + 4] == (char)0x17c6)
            {
                cBlockType[j] = p;
                nIsProbingOnly[j] = nG9;
                j++;
                return;
            }

        }
        // With no match, the character is copied and its tag slot stays 0.
        cBlockType[j] = p;
        j++;
    }

    /// <summary>
    /// Walks the whole text cluster by cluster. Each span from GetFakeEvents is rewritten by
    /// ThankYou into the shared builder.
    /// </summary>
    private static bool Test1x2x1(TypeNameKey x)
    {
      // TypeNameKey is a class, so pMock and x are the same object. Changing AccountId here
      // changes x's span as well, and nSync is read before the loop for that reason.
      TypeNameKey pMock = x;
      int m = x.AccountId.EntityFactory;
      int nSync = m + x.AccountId.ClassName;
      while (m < nSync)
      {
        bool HasBase;
        // HasBase is required by the signature, but this loop does not read it.
        int m2 = GetFakeEvents(x.Family, m, nSync, out HasBase);

        pMock.AccountId.EntityFactory = m;
        pMock.AccountId.ClassName = m2 - m;
        if (!ThankYou(ref pMock))
          return false;

        m = m2;
      }
      return true;
    }

    /// <summary>
    /// Entry point: returns the reordered text with the two tag lists. If the walk returns false,
    /// the original text comes back and both arrays stay null. Empty text makes an empty result
    /// with both arrays filled.
    /// </summary>
    internal static string GeoIntersects(string strText, out TFeatureTag[] aL1, out TFeatureTag[] aL2)
    {
      aL1 = null;
      aL2 = null;
      // The builder's capacity is set to the input length, and the output grows as characters are
      // inserted.
      TypeNameKey pText = new TypeNameKey(strText, new System.Text.StringBuilder(strText.Length));
      pText.AccountId.ClassName = strText.Length;

      if (!Test1x2x1(pText))
        return strText;

      aL2 = SetIDList();
      aL1 = BaseCtorCall();
      return pText.MockContext.ToString();
    }

    /// <summary>
    /// First fixed tag list, returned through aL2.
    /// </summary>
    private static TFeatureTag[]SetIDList()
    {
      return new TFeatureTag[]
           {
             TFeatureTag.LineMiddle,
             TFeatureTag.Aspect43,
             TFeatureTag.TheHttpContext,
             TFeatureTag.IsEnumeration,
             TFeatureTag.NonScheduled,
             TFeatureTag.HasCancelled,
             TFeatureTag.DefaultFlags,
             TFeatureTag.InheritsFrom,
             TFeatureTag.Preprompting,
             TFeatureTag.UtcNow,
             TFeatureTag.ChunkIsDirty,
             TFeatureTag.TheDescription,
             TFeatureTag.FSharp,
             TFeatureTag.BadSignature,
             TFeatureTag.NLogTestUser,
             TFeatureTag.Padlock
           };
    }

    /// <summary>
    /// Second fixed tag list, returned through aL1.
    /// </summary>
    private static TFeatureTag[] BaseCtorCall()
    {
      return new TFeatureTag[]
            { 
                TFeatureTag.Codec ,
                TFeatureTag.FindId ,
                TFeatureTag.NumBuffers ,
                TFeatureTag.AskArguments ,
                TFeatureTag.NextMarker,
                TFeatureTag.ViewPath,
                TFeatureTag.CommitId
            }; 
    }

    /// <summary>
    /// True only for characters in the 0x1780–0x17DF range that RxArrayMember covers.
    /// </summary>
    public static bool FromResultType(char ch)
    {
      if (ch >= 0x1780 && ch <= 0x17DF)
        return true;

      return false;			
    }
}

/// <summary>
/// Shared state for one rewrite: the source text, the span being worked on, and the builder all
/// clusters append to.
/// </summary>
internal class TypeNameKey
{
    public String Family;
    /// <summary>
    /// EntityFactory is the span start and ClassName its length, as the cluster loops use them.
    /// </summary>
    internal Interval AccountId;
    internal System.Text.StringBuilder MockContext;


    public TypeNameKey(String Text, System.Text.StringBuilder MockContext)
    {
        Family = Text;
        this.MockContext = MockContext;
    }
}

/// <summary>
/// Base for annotation writers. TranslateCount must run before FindWith, because it records the
/// object number that TryReadNull opens.
/// </summary>
internal abstract class Indirection : CaseStatement
	{
        /// <summary>
        /// Object number of the annotation itself, set by TranslateCount.
        /// </summary>
        internal int HasWidth;
        /// <summary>
        /// Object number of the appearance form, set in WriteToStream and reused by IsArray.
        /// </summary>
        internal int NotCapable;

        /// <summary>
        /// Takes the next number from LoginCommand and keeps it for TryReadNull. The returned value
        /// is the one CanAssignArray lists.
        /// </summary>
        internal virtual int TranslateCount(SimpleMessage LoginCommand)
        {
            HasWidth = LoginCommand.GitLocalConfig();
            return HasWidth;
        }
        internal abstract void FindWith(PortFinder IsAlive, SimpleMessage TargetResult, ManualEncoding ConstantValue);
        /// <summary>
        /// The four rectangle values given to the TUIRectangle constructor in this order for /Rect.
        /// The last two also set the form's /BBox size.
        /// </summary>
        internal double RedLevels, CompileUnit, NameOfMonth, Button;

		protected Indirection(double IsAnonymous, double IsDead, double ProxyUri, double FinishTask)
		{
			RedLevels = IsAnonymous;
            CompileUnit = IsDead;
			NameOfMonth = ProxyUri;
			Button = FinishTask;
		}

        /// <summary>
        /// Writes the start of the annotation dictionary sketched below and leaves it unclosed, so
        /// subclasses can add /Subtype and their other entries before GetTables ends it.
        /// </summary>
        protected void TryReadNull(PortFinder IsCovariant, SimpleMessage ContextColumn)
		{	
            /*   << /Type /Annot
                  /Rect [87.936 700.22 157.125 714.178]
                  /F 4
                  /Border[0 0 0]
                  /A << /S /URI
                        /Type /Action
                        /URL (http://www.microsoft.com/) >>
                  /Subtype /Link
             >> */

            ZoomTool.CreateAsync(ContextColumn, IsCovariant, HasWidth);
            CaseStatement.ResumeJob(IsCovariant);

            CaseStatement.JsonInput3(IsCovariant, TPdfToken.TypeName, TPdfToken.AnnotName);
            CaseStatement.EnumTest(IsCovariant, TPdfToken.RectName, ParameterData.VerifyAssigned(new FlexCel.Core.TUIRectangle(
                RedLevels, CompileUnit, NameOfMonth, Button), true));
            CaseStatement.EnumTest(IsCovariant, TPdfToken.MName, CircularBuffer.AddChildUnsafe(CircularBuffer.ConstructedBy()));
            CaseStatement.EnterRunning(IsCovariant, TPdfToken.FName, 4);
            CaseStatement.JsonInput3(IsCovariant, TPdfToken.BorderName, TPdfToken.Border0);
            // /AP has to be written here because it takes the form's object number, which IsArray
            // later needs for the same object.
            WriteToStream(IsCovariant, ContextColumn);
		}

		/// <summary>
		/// Takes a new object number for the appearance form and refers to it as /N inside /AP.
		/// </summary>
		private void WriteToStream(PortFinder FontWeight, SimpleMessage NewPassword)
		{
            /*  /AP << /N 6 0 R>>
               >> */

            NotCapable = NewPassword.GitLocalConfig();
            _FILETIME.CharNoCast(FontWeight, TPdfTokens.GetString(TPdfToken.APName));
            CaseStatement.ResumeJob(FontWeight);

            CaseStatement.EnumTest(FontWeight, TPdfToken.NName, ZoomTool.TriggerFired(NotCapable));
            CaseStatement.ChooseNextTest(FontWeight);
		}

        /// <summary>
        /// Closes the annotation object and then writes the empty appearance form whose number
        /// WriteToStream took.
        /// </summary>
        protected void GetTables(PortFinder RootPath, SimpleMessage LParToken)
        {
            CaseStatement.ChooseNextTest(RootPath);
            ZoomTool.TestFindModulo(RootPath);
            IsArray(RootPath, LParToken);
        }

        /// <summary>
        /// Writes a form object with zero length and a box anchored at 0,0. EventsOfType writes its
        /// third and fourth values as a width and height.
        /// </summary>
        private void IsArray(PortFinder LockStatistics, SimpleMessage BlargMinus2)
        {
            /*  6 0 obj
                  << /Length 0
                     /Type /XObject
                     /Subtype /Form
                     /BBox [0 0 65 14]
                  >>
                  stream
                endstream
                endobj */

            ZoomTool.CreateAsync(BlargMinus2, LockStatistics, NotCapable);
            CaseStatement.ResumeJob(LockStatistics);

            CaseStatement.EnterRunning(LockStatistics, TPdfToken.LengthName, 0);
            CaseStatement.JsonInput3(LockStatistics, TPdfToken.TypeName, TPdfToken.XObjectName);
            CaseStatement.JsonInput3(LockStatistics, TPdfToken.SubtypeName, TPdfToken.FormName);
            CaseStatement.EnumTest(LockStatistics, TPdfToken.BBoxName, ParameterData.EventsOfType(new FlexCel.Core.TUIRectangle(0, 0, NameOfMonth, Button), true));

            CaseStatement.ChooseNextTest(LockStatistics);
            GoodDest.NDCBottomTest(LockStatistics);
            GoodDest.GenerateClass(LockStatistics);
            ZoomTool.TestFindModulo(LockStatistics);
        }
	}

/// <summary>
/// Link annotation with a URI action, written as a separate object referenced by /A.
/// </summary>
internal class Require : Indirection
{
    /// <summary>
    /// The link text, already passed through HttpHelpers.AutoFormatter and wrapped in the string
    /// delimiter tokens, ready for the LinkData template.
    /// </summary>
    private readonly string DbType;
    /// <summary>
    /// The raw text, written as the annotation's /Contents.
    /// </summary>
    private readonly string NoAttendees;
    /// <summary>
    /// Object number of the action dictionary.
    /// </summary>
    private int FakePosition;
    internal Require(double XmlNamespace, double CanonicalID, double HasProperties, double NamespaceURI, string Restaurants)
        : base(XmlNamespace, CanonicalID, HasProperties, NamespaceURI)
    {
        // The text is converted to ASCII bytes before formatting, and the result is read back as
        // ASCII.
        byte[] ForCNC = HttpHelpers.AutoFormatter(FlexCel.Core.EncodingHelper.ASCII.GetBytes(Restaurants));
        DbType = TPdfTokens.GetString(TPdfToken.OpenString) + FlexCel.Core.EncodingHelper.ASCII.GetString(ForCNC, 0, ForCNC.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
        NoAttendees = Restaurants;
    }

    /// <summary>
    /// Takes two numbers: the base class takes the annotation's, then this one takes the action's.
    /// Only the annotation's number is returned, so it is the only one listed in the page's array.
    /// </summary>
    internal override int TranslateCount(SimpleMessage Myself)
    {
        base.TranslateCount(Myself);
        FakePosition = Myself.GitLocalConfig();
        return HasWidth;
    }

    internal override void FindWith(PortFinder PostalCode, SimpleMessage ReadOnlyProxy, ManualEncoding SeatInfoId)
    {
        TryReadNull(PostalCode, ReadOnlyProxy);
        CaseStatement.JsonInput3(PostalCode, TPdfToken.SubtypeName, TPdfToken.LinkName);
        // This reference only resolves because VisitParameter later writes an object with the same
        // number.
        CaseStatement.EnumTest(PostalCode, TPdfToken.AName, ZoomTool.TriggerFired(FakePosition));
        CaseStatement.InState(PostalCode, TPdfToken.ContentsName, NoAttendees);
        GetTables(PostalCode, ReadOnlyProxy);
        // Must come after GetTables, which finishes the annotation object, so the action object is
        // written as a separate object after it.
        VisitParameter(PostalCode, ReadOnlyProxy);
    }

    /// <summary>
    /// Writes the action object, with the prepared link text inserted into the LinkData template.
    /// </summary>
    private void VisitParameter(PortFinder IsOpen, SimpleMessage NotBetween)
    {
        /*   /A 14 0 R >>
              >>
              endobj

          14 0 obj
          << /S /URI
            /URL (http://www.microsoft.com/)
          >>
          endobj
        */

        ZoomTool.CreateAsync(NotBetween, IsOpen, FakePosition);
        CaseStatement.ResumeJob(IsOpen);
        _FILETIME.CharNoCast(IsOpen, string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), DbType));

        CaseStatement.ChooseNextTest(IsOpen);
        ZoomTool.TestFindModulo(IsOpen);
    }
}

/// <summary>
/// Link annotation that jumps to a page of the same document.
/// </summary>
internal class WindowsLive : Indirection
{
    /// <summary>
    /// Page number the link points to. It is passed to both ManualEncoding calls and used in the
    /// Contents text.
    /// </summary>
    private readonly int ClaimedIdLabel;
    /// <summary>
    /// Target coordinates written after the XYZ token.
    /// </summary>
    private readonly double Mottos;
    private readonly double PreferTable;

    internal WindowsLive(double SymbolWriter, double BlobType, double WithHeader, double SubName, int HasVariables, double NewLine, double WatermarkColor)
        : base(SymbolWriter, BlobType, WithHeader, SubName)
    {
        ClaimedIdLabel = HasVariables;
        Mottos = NewLine;
        PreferTable = WatermarkColor;
    }

    internal override void FindWith(PortFinder OutputType, SimpleMessage MasterName, ManualEncoding Expando)
    {
        TryReadNull(OutputType, MasterName);
        // When DeliverEvent returns true for the page, Subtype, Dest and Contents are left out,
        // and only the shared entries and the appearance form are written.
        if (!Expando.DeliverEvent(ClaimedIdLabel))
        {
            CaseStatement.JsonInput3(OutputType, TPdfToken.SubtypeName, TPdfToken.LinkName);
            CaseStatement.EnumTest(OutputType, TPdfToken.DestName, ExecuteUndo(Expando));
            CaseStatement.InState(OutputType, TPdfToken.ContentsName, "Page " + ClaimedIdLabel.ToString(System.Globalization.CultureInfo.InvariantCulture)); //Don't localize
        }

        GetTables(OutputType, MasterName);
    }


    /// <summary>
    /// Builds the destination array: page reference, XYZ, two coordinates clamped by
    /// ToBsonDocument, and null as the zoom entry.
    /// </summary>
    private string ExecuteUndo(ManualEncoding ContentToShow)
    {
        string nPage = ZoomTool.TriggerFired(ContentToShow.ToOwinApp(ClaimedIdLabel));

        return TPdfTokens.GetString(TPdfToken.OpenArray)
               + nPage + TPdfTokens.GetString(TPdfToken.XYZName) + ' ' + ParameterData.ToBsonDocument(Mottos)
               + ' ' + ParameterData.ToBsonDocument(PreferTable)
               + " null" + TPdfTokens.GetString(TPdfToken.CloseArray);
    }
}

/// <summary>
/// Holds the annotations of one page in the order they were added.
/// </summary>
internal class CanAssignArray
{
    private readonly System.Collections.Generic.List<Indirection> Hruler;

    internal CanAssignArray()
    {
        Hruler = new System.Collections.Generic.List<Indirection>();
    }

    /// <summary>
    /// True when any annotation exists. Otherwise NameStyle decides for the given pair of values.
    /// </summary>
    internal bool FakeUsers(VimUtil NameStyle, int CalendarBase, int DocumentHeight)
    {
        if (WrappedNode > 0)
            return true;

        return NameStyle.OnReceiving(CalendarBase, DocumentHeight);
    }

    /// <summary>
    /// Builds a PDF array of every annotation's number, in list order, followed by StatusUrl's
    /// result when that result is not empty. For two annotations with numbers A and B and an empty
    /// result, the content is "A B" between the array tokens. With nothing at all, the method
    /// returns an empty string, not an empty array.
    /// </summary>
    internal string JoinInto(PortFinder MojeIme, SimpleMessage RegisterText, VimUtil StatusUrl, int DivisibleBy, int IsBoundary)
    {
        System.Text.StringBuilder TempString = new System.Text.StringBuilder();

        int n = WrappedNode;
        for (int may = 0; may < n; may++)
        {
            // TranslateCount takes new numbers on each call, so this should run once per output,
            // before AddHwndHook.
            int strError = Hruler[may].TranslateCount(RegisterText);
            if (may > 0)
            {
                TempString.Append(' ');
            }
            TempString.Append(ZoomTool.TriggerFired(strError));
        }
        string r = StatusUrl.ResolveBase(MojeIme, RegisterText, DivisibleBy, IsBoundary);

        if (r.Length > 0)
        {
            TempString.Append(' ');
            TempString.Append(r);
        }

        if (TempString.Length == 0)
            return string.Empty;

        return TPdfTokens.GetString(TPdfToken.OpenArray) + TempString.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
    }

    private int WrappedNode
    {
        get { return Hruler.Count; }
    }

    /// <summary>
    /// Writes each annotation's objects using the numbers JoinInto recorded.
    /// </summary>
    internal void AddHwndHook(PortFinder IsCaptured, SimpleMessage ReservationId, ManualEncoding IsAsync)
    {
        int n = WrappedNode;
        for (int may = 0; may < n; may++)
            Hruler[may].FindWith(IsCaptured, ReservationId, IsAsync);
    }

    internal void CalcLevels(Indirection ArgumentTypes)
    {
        Hruler.Add(ArgumentTypes);
    }
}


    /// <summary>
    /// One attachment: description, contents provider, date, kind and a second string.
    /// </summary>
    internal struct ComplexEntity
    {
        public readonly TPdfAttachmentDataProviderDelegate Ldexception;
        public readonly string InNSVar;
        public readonly DateTime AttributeUsage;
        public readonly string LeaseIdMissing;
        public readonly TPdfAttachmentKind SendingLock;

        public ComplexEntity(string IsolationLevel, string SomeBoolean, DateTime CursorPosition, TPdfAttachmentKind DebugModule, TPdfAttachmentDataProviderDelegate IsTypeBuilder)
        {
            Ldexception = IsTypeBuilder;
            InNSVar = IsolationLevel;
            LeaseIdMissing = SomeBoolean;
            AttributeUsage = CursorPosition;
            SendingLock = DebugModule;
        }
    }

    /// <summary>
    /// Attachments keyed by file name without the folder. Adding a name that is already there
    /// replaces the earlier entry.
    /// </summary>
    internal class ConvertUtils 	
	{
		public int References{get {return EndOperation.Count;}}

		public ComplexEntity this[string CellEditor]
		{
			get
			{
				return EndOperation[CellEditor];
			}
		}
		internal void LookupType(string BreakBefore, string FinallyBlock, string DataTokens, System.DateTime ChildNodes, TPdfAttachmentKind CompletionData, TPdfAttachmentDataProviderDelegate TheString2)
		{
			// Only Path.GetFileName of the path is kept, so two paths ending in the same file name
			// share one entry.
			EndOperation[System.IO.Path.GetFileName(BreakBefore)] = 
                new ComplexEntity(FinallyBlock, DataTokens,  ChildNodes, CompletionData, TheString2);
		}

		#region Private members

		private readonly System.Collections.Generic.Dictionary<string, ComplexEntity> EndOperation = new System.Collections.Generic.Dictionary<string, ComplexEntity>();

        /// <summary>
        /// Returns one entry per attachment with its name encoded as UTF-16BE, sorted so the order
        /// does not depend on dictionary enumeration.
        /// </summary>
        internal XmlBamlText[] DirectoryCopy()
        {
            XmlBamlText[] w = new XmlBamlText[References];
            int i = 0;
            foreach (string strKey in EndOperation.Keys)
            {
                // The U+FEFF prefix becomes the FE FF byte-order mark at the start of the UTF-16BE
                // bytes, which PDF text strings use to mark Unicode.
                w[i] = new XmlBamlText(System.Text.Encoding.BigEndianUnicode.GetBytes('\uFEFF' + strKey), strKey);
                i++;
            }

            //Sort this list to make sure we have consistent keys across different runs.
            System.Array.Sort(w, new MemberSpec());
            return w;
        }

		/// <summary>
		/// Drops all attachments, so References becomes 0.
		/// </summary>
		internal void Test2x2()
		{
			EndOperation.Clear();
		}

		#endregion
	}

	/// <summary>
	/// An action for fonts plus an optional font name.
	/// </summary>
	internal struct MyBitVector
	{
		public TUnlicensedFontAction BodyExpression;
		public string Sources;

		/// <summary>
		/// Returns the stored name, or "Arial" when it is null or empty.
		/// </summary>
		internal string MatchIndexer()
		{
			if (!string.IsNullOrEmpty(Sources))
				return Sources;

			return "Arial";
		}

		/// <summary>
		/// Default value: the Error action with no name, so MatchIndexer gives "Arial".
		/// </summary>
		internal static MyBitVector GetSnapshot()
		{
			return new MyBitVector() { BodyExpression = TUnlicensedFontAction.Error, Sources = null };
		}
	}
	/// <summary>
	/// Number and array formatting for PDF output. Every method uses the invariant culture, so
	/// decimals always use '.'.
	/// </summary>
	internal static class ParameterData
	{
		/// <summary>
		/// Clamps to ±4,000,000 and keeps at most four decimals. For example, 1.23456 gives
		/// "1.2346", 5000000 gives "4000000", and -0.00001 rounds to "-0", which is returned as
		/// "0".
		/// </summary>
		public static string ToBsonDocument(double SharedSet)
		{
			if (SharedSet > 4000000)
				SharedSet = 4000000;

			if (SharedSet < -4000000)
				SharedSet = -4000000;

			string r = SharedSet.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
			if (r == "-0") return "0";

			return r;
		}

		/// <summary>
		/// Same formatting as ToBsonDocument, but without the range clamp.
		/// </summary>
		public static string ProblemsFor(double MinimumItems)
		{
			string r = MinimumItems.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
			if (r == "-0") return "0";

			return r;
		}
		
		public static string LoadModules(long LineId)
		{
			return LineId.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Scales each 0–255 channel to 0–1. For example, R=255, G=128, B=0 gives "1 0.502 0".
		/// </summary>
		public static string InsertAsRight(FlexCel.Core.TUIColor Asserts)
		{
			return ToBsonDocument(Asserts.R / 255.0) + ' ' + ToBsonDocument(Asserts.G / 255.0) + ' ' + ToBsonDocument(Asserts.B / 255.0);
		}

		/// <summary>
		/// Writes Left, Top, Right and Bottom separated by spaces, in the array tokens when
		/// OutputCache is true.
		/// </summary>
		public static string VerifyAssigned(FlexCel.Core.TUIRectangle DeviceInfo, bool OutputCache)
		{

			System.Text.StringBuilder r = new System.Text.StringBuilder();

			if (OutputCache) r.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			r.Append(ToBsonDocument(DeviceInfo.Left));
			r.Append(' ');
			r.Append(ToBsonDocument(DeviceInfo.Top));
			r.Append(' ');
			r.Append(ToBsonDocument(DeviceInfo.Right));
			r.Append(' ');
			r.Append(ToBsonDocument(DeviceInfo.Bottom));
			
			if (OutputCache) r.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return r.ToString();
		}

		/// <summary>
		/// Like VerifyAssigned, but the last two numbers are Width and Height, not the far edges.
		/// </summary>
		public static string EventsOfType(FlexCel.Core.TUIRectangle OldProxy, bool SmallInteger)
		{

			System.Text.StringBuilder r = new System.Text.StringBuilder();

			if (SmallInteger) r.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			r.Append(ToBsonDocument(OldProxy.Left));
			r.Append(' ');
			r.Append(ToBsonDocument(OldProxy.Top));
			r.Append(' ');
			r.Append(ToBsonDocument(OldProxy.Width));
			r.Append(' ');
			r.Append(ToBsonDocument(OldProxy.Height));

			if (SmallInteger) r.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return r.ToString();
		}

		/// <summary>
		/// Joins the values with single spaces and no trailing space. An empty array gives "" or
		/// just the two bracket tokens.
		/// </summary>
		public static string DefaultSort(double[] IsVirtual, bool Spaces)
		{

			System.Text.StringBuilder r = new System.Text.StringBuilder();

			if (Spaces) r.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < IsVirtual.Length; i++)
            {
                r.Append(ToBsonDocument(IsVirtual[i]));
                if (i < IsVirtual.Length - 1) r.Append(' ');
            }

			if (Spaces) r.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return r.ToString();
		}
        /// <summary>
		/// Returns an integer array formatted with spaces, and possibly parenthesis.
	    /// </summary>
        /// <param name="Chunks">Array of integers.</param>
		/// <param name="PropertyA">True to add [ braces.</param>
        public static string Get2CDigit(int[] Chunks, bool PropertyA)
		{

			// Example: {1, 2, 3} with PropertyA true gives the open token, "1 2 3", then the close
			// token.
			System.Text.StringBuilder r = new System.Text.StringBuilder();

			if (PropertyA) r.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < Chunks.Length; i++)
            {
                r.Append(LoadModules(Chunks[i]));
                if (i < Chunks.Length - 1) r.Append(' ');
            }

			if (PropertyA) r.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return r.ToString();
		}

        /// <summary>
        /// Returns a hex string. For i.e: AA BB CC EE would be represented as &lt;AABBCCEE&gt;
        /// </summary>
        public static string AnalyzeSymbol(byte[] PrimaryMail, bool CopyId)
        {
            // Two hex digits per byte, plus room for the optional angle brackets.
            System.Text.StringBuilder r = new System.Text.StringBuilder(PrimaryMail.Length * 2 + 4);

            if (CopyId) r.Append('<');
            for (int i = 0; i < PrimaryMail.Length; i++)
                r.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", PrimaryMail[i]);
            if (CopyId) r.Append('>');
            return r.ToString();
        }
	}
	/// <summary>
	/// A string-to-string dictionary with no members of its own.
	/// </summary>
	internal class SampleSignaler : System.Collections.Generic.Dictionary<string, string>
	{
	}

}
