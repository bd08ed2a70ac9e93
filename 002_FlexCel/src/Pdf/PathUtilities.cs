/*
 * Emits the marked-content operators of a PDF content stream and groups those marked-content ids
 * into a structure tree for a sheet. GetKeyMapping1 opens a tagged sequence (tag, property
 * dictionary, optional MCID, BDC), and FilesExist closes it with EMC, so each call needs a
 * matching close. EventCommited collects id ranges for one sheet through GetCtorTypes and, when it
 * was built with tables, through SetCountZero into a ByteConstant. AsNumberValue then reports
 * everything to an IPdfTagger: rows (TR) and tables (Table) first, then the sheet element whose
 * children are the tables followed by the loose ranges. ByteConstant splits its rows into tables
 * of at most Constrained rows each.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    #region Path Utilities
    internal static class PathUtilities
    {
        internal static void GetKeyMapping1(NullResolver CreatesType, string SQLite, int Defaults, string Append)
        {
            TextAnchor.VisitDeepAlias(CreatesType, "/" + SQLite);

            // The property dictionary is always written, so BDC has its operand; it is empty when
            // no MCID or extra properties follow the tag.
            PropertyNode.PostFile(CreatesType);

            // A negative value leaves the MCID entry out; zero is still written.
            if (Defaults >= 0)
            {
                TextAnchor.VisitDeepAlias(CreatesType, ManualQueue.MapField(TPdfToken.MCIDName));
                TextAnchor.VisitDeepAlias(CreatesType, " ");
                TextAnchor.VisitDeepAlias(CreatesType, Defaults.ToString(CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(Append))
            {
                // Appended as raw text inside the dictionary, after any MCID.
                TextAnchor.VisitDeepAlias(CreatesType, Append);
            }

            PropertyNode.CreateMatch(CreatesType);

            TextAnchor.Annotation(CreatesType, ManualQueue.MapField(TPdfToken.CommandBDC));
        }
        internal static void FilesExist(NullResolver CurrentLayer)
        {
            TextAnchor.Annotation(CurrentLayer, ManualQueue.MapField(TPdfToken.CommandEMC));
        }

    }
    #endregion

    #region UsedRange
    internal class StreamAcl
    {
        public int ClassMap;

        public int this[int AsDouble]
        {
            get { return 0; }
            set { }
        }
    }

    internal class EventCommited
    {
        public readonly int Setupv1;
        public List<VNodeState> LockStatement = new List<VNodeState>();

        private ByteConstant SZARRAY;
        private TSheetType Survivors;

        internal EventCommited(int IntendedFiles, int MessageId, int HomePath, int RestCMD, int Iteration, bool JobFactory, TSheetType IsProtected)
        {
            Setupv1 = IntendedFiles;
            Survivors = IsProtected;

            // Zero or a negative table count leaves SZARRAY null, so the table tags and table
            // children are skipped.
            if (MessageId > 0)
            {
                SZARRAY = new ByteConstant(MessageId, HomePath, RestCMD, Iteration, JobFactory);
            }
        }

        internal void GetCtorTypes(VNodeState AXFormats)
        {
            LockStatement.Add(AXFormats);
        }

        /// <summary>
        /// The first two AddStructTag arguments are the element's own number and its parent's;
        /// tables get Setupv1 as their parent, and the sheet gets Setupv1 as its number and
        /// WindowSettings as its parent.
        /// </summary>
        internal void AsNumberValue(int WindowSettings, IPdfTagger PublicBlobName)
        {
            if (SZARRAY != null)
            {
                SZARRAY.AppendRules(Setupv1, PublicBlobName);
            }

            PublicBlobName.AddStructTag(Setupv1, WindowSettings, IsReplica(), EndChangeLease(), null);
        }

        private string EndChangeLease()
        {
            // Any sheet type other than chart, dialog or macro is reported as a worksheet.
            switch (Survivors)
            {
                case TSheetType.Chart:
                    return "Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";
                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Lazy: values are produced only when the tagger enumerates them. Example: Isrestrict 10
        /// and OverlayOp 2 yield 10, 11, and then a range with HInstance 50 and Numeric 3 yields
        /// 50, 51, 52.
        /// </summary>
        private IEnumerable<int> IsReplica()
        {
            if (SZARRAY != null)
            {
                for (int i = 0; i < SZARRAY.OverlayOp; i++)
                {
                    yield return SZARRAY.Isrestrict + i;
                }
            }

            for (int i = 0; i < LockStatement.Count;i++)
            {
                for (int k = 0; k < LockStatement[i].Numeric; k++)
                {
                    yield return LockStatement[i].HInstance + k;
                }
            }
        }

        internal int ApplyOpacity()
        {
            return SZARRAY.Scavenger;
        }

        internal void SetCountZero(int GitCommitId, int FillText, int Logging)
        {
            // A zero count adds nothing, and without tables there is nowhere to store the range.
            if (Logging == 0 || SZARRAY == null)
                return;

            SZARRAY.TestCopy(GitCommitId, FillText, Logging);
        }

        public bool ReturnToken { get { return SZARRAY != null; } }


    }


    internal class ByteConstant
    {
        /// <summary>
        /// Isrestrict is the first table number, OverlayOp the table count, Scavenger the first row
        /// number, and Constrained the rows per table.
        /// </summary>
        public readonly int Isrestrict;
        public readonly int OverlayOp;
        public readonly int Scavenger;
        public readonly int Constrained;

        /// <summary>
        /// One list of id ranges per row, indexed from zero and created on first use.
        /// </summary>
        List<VNodeState>[] AcceptEncoding;

        public ByteConstant(int Ethnicity, int ElseBlock, int ClosingBracket, int TestDatabase, bool IsEditable)
        {
            Isrestrict = Ethnicity;
            OverlayOp = ElseBlock;
            Scavenger = ClosingBracket;
            AcceptEncoding = new List<VNodeState>[TestDatabase];

            Constrained = ReadSByte(IsEditable);
        }

        internal void AppendRules(int Street2, IPdfTagger Placement)
        {
            int widths = AddLeft();

            for (int i = 0; i < widths; i++)
            {
                // Row i is numbered Scavenger + i, and its parent is table i / Constrained; with
                // Constrained 8000, row 8005 belongs to table Isrestrict + 1. A row that has no
                // ranges gets no children.
                Placement.AddStructTag(Scavenger + i, Isrestrict + i / Constrained, RemoveRight(i), "TR", null);
            }

            for (int j = 0; j < OverlayOp; j++)
            {
                Placement.AddStructTag(Isrestrict + j, Street2, MakeService(widths, j), "Table", null);
            }
        }

        private int AddLeft()
        {
            return AcceptEncoding.Length;
        }

        private IEnumerable<int> RemoveRight(int IsWrapper)
        {
            List<VNodeState> CellsInRow = AcceptEncoding[IsWrapper];
            // A row that never received a range yields no children.
            if (CellsInRow == null)
                yield break;

            foreach (VNodeState rng in CellsInRow)
            {
                for (int i = 0; i < rng.Numeric; i++)
                {
                    yield return rng.HInstance + i;
                }
            }
        }

        private IEnumerable<int> MakeService(int ItemId, int HasBeenSeeked)
        {

            // The end is capped at the row count. Example: with 10000 rows and Constrained 8000,
            // table 0 gets rows 0 to 7999 and table 1 gets rows 8000 to 9999.
            int xMaxRow = (HasBeenSeeked + 1) * Constrained;
            if (xMaxRow > ItemId)
                xMaxRow = ItemId;

            for (int i = HasBeenSeeked * Constrained; i < xMaxRow; i++)
            {
                yield return Scavenger + i;
            }
        }

        internal void TestCopy(int WithHeader, int Emails, int FSNormalize)
        {
            // Emails is a 1-based row number, so row 1 maps to index 0; values outside 1 to the
            // row count throw.
            if (AcceptEncoding[Emails - 1] == null)
                AcceptEncoding[Emails - 1] = new List<VNodeState>();

            AcceptEncoding[Emails - 1].Add(new VNodeState(WithHeader, FSNormalize));
        }
        internal static int ReadSByte(bool IsNewSlot)
        {
            // int.MaxValue puts every row in table zero, since i / int.MaxValue is 0 for any valid
            // row index.
            return IsNewSlot ? 8000 : int.MaxValue;
        }
    }
    #endregion
}
