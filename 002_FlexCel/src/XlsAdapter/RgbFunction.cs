/*
 * Record with a flag at offset 0, a value at offset 2 and text stored from offset 4. These are
 * read back through ParentTreeView, PreProperty and AdapterType.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class RgbFunction : BsonException
    {
        internal RgbFunction(int inSenders, byte[] isFeature, MongoGridFS Polygons2)
            :
            base(inSenders, isFeature, Polygons2)
        {
        }

        internal RgbFunction(bool ShouldVisible, string DoPoll, string KeepEqual, bool CmdAttribsCount)
            :
            base(91, CustomLanguage.AppendLabel<byte>(), null)
        {
            if (KeepEqual == null) KeepEqual = string.Empty;
            CacheHit NetInfo = new CacheHit(SassServices.ClassMeta, KeepEqual);
            // The buffer is sized for KeepEqual's text plus 4 bytes before anything is written.
            // Reassigning it later would erase the flag and the offset-2 value.
            CommentRegEx = new byte[checked(4 + NetInfo.GetContexts())];
            ParentTreeView = ShouldVisible;

            // With CmdAttribsCount set, a DoPoll longer than 4 characters writes nothing at offset
            // 2, leaving the fresh array's 0.
            if (CmdAttribsCount)
            {
                if (DoPoll == null || DoPoll.Length == 0) LengthShouldBe(2, 0);
                else if (DoPoll.Length <= 4) LengthShouldBe(2, FlexCel.Core.ActionCallBase.IsNullOrBlank(DoPoll));
            }
            else
                TestEquals(DoPoll);

            NetInfo.FlipBit(CommentRegEx, 4);
        }

        internal bool ParentTreeView
        {
            get
            {
                return ToEntry(0) == 1;
            }
            set
            {
                if (value)
                    LengthShouldBe(0, 1);
                else
                    LengthShouldBe(0, 0);
            }
        }

        /// <summary>
        /// Null or empty text stores 0 at offset 2; otherwise the Test1x0 result of the text is
        /// stored there.
        /// </summary>
        internal void TestEquals(string FullBranch)
        {
            if (FullBranch == null || FullBranch.Length == 0)
                LengthShouldBe(2, 0);
            else
                LengthShouldBe(2, FieldDirection.Test1x0(FullBranch));
        }

        internal int PreProperty
        {
            get
            {
                return ToEntry(2);
            }
        }

        internal string AdapterType
        {
            get
            {
                string s;
                long l;

                // Only the string output is used; the long output is discarded.
                SortedTable.TestBlue(true, CommentRegEx, 4, false, 0, out s, out l);
                return s;
            }
        }
    }
}
