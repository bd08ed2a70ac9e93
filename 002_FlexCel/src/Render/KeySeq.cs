/*
 * Stores cell formats for a window of rows and columns that starts at a given origin, with every
 * index turned into an array offset by subtracting the origin. The setters check the window and
 * quietly ignore cells outside it, but the getters and byte accessors do not check, so callers
 * must stay in range. The conditional-format grid is only allocated on the first write, and one
 * byte is kept for each row and for each column.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class KeySeq
    {
        private readonly TFlxFormat[,] HasIdIndex; //indexed by [row, col];
        /// <summary>
        /// Stays null until AsNullableInt stores a value, so windows without conditional formats
        /// cost nothing.
        /// </summary>
        private TDrawingConditionalFormat[,] MinBackoff;
        private readonly int HalfAutomatic;
        private readonly int MaxYear;
        private readonly int TickPending;
        private readonly int FailedCount;
        private readonly byte[] PlainText;
        private readonly byte[] Unlimited;

        /// <summary>
        /// Row and column counts are the last offsets plus one, so those offsets are inclusive. For
        /// example, a first row of 5 with LoadPalette 3 covers rows 5 to 8.
        /// </summary>
        internal KeySeq(int NoElement, int Strict, int LoadPalette, int CallbackUri)
        {
            HalfAutomatic = NoElement;
            MaxYear = Strict;
            TickPending = LoadPalette + 1;
            FailedCount = CallbackUri +1;
            HasIdIndex = new TFlxFormat[TickPending, FailedCount];
            MinBackoff = null;
            PlainText = new byte[TickPending];
            Unlimited = new byte[FailedCount];
        }

        internal bool ClearPageImpl(int Numbers, int NotIncluded)
        {
            // Half-open test in both directions: the first row and column are inside the window,
            // while the first row plus the count is not.
            return Numbers >= HalfAutomatic && Numbers < HalfAutomatic + TickPending && NotIncluded >= MaxYear && NotIncluded < MaxYear + FailedCount;
        }

        internal bool ReadFooter(int ADateTime, int ThisName)
        {
            return ClearPageImpl(ADateTime, ThisName) && HasIdIndex[ADateTime - HalfAutomatic, ThisName - MaxYear] != null;
        }

        internal void FormatLabel(int EncryptedKey, int LastWarning, TFlxFormat PolicyUrl)
        {
            // Cells outside the window are ignored rather than raising an error.
            if (!ClearPageImpl(EncryptedKey, LastWarning)) return;
            HasIdIndex[EncryptedKey - HalfAutomatic,  LastWarning - MaxYear] = PolicyUrl;
        }

        internal void AsNullableInt(int ADouble, int RawValues, TDrawingConditionalFormat GridFSSettings)
        {
            if (!ClearPageImpl(ADouble, RawValues)) return;
            if (MinBackoff == null)
            {
                MinBackoff = new TDrawingConditionalFormat[TickPending, FailedCount];
            }
            MinBackoff[ADouble - HalfAutomatic, RawValues - MaxYear] = GridFSSettings;
        }

        /// <summary>
        /// Unchecked: a cell outside the window throws IndexOutOfRangeException, so callers should
        /// test with ClearPageImpl first.
        /// </summary>
        internal TFlxFormat Describe(int Decimal1, int DateProperty)
        {
            return HasIdIndex[Decimal1 - HalfAutomatic, DateProperty - MaxYear];
        }

        internal TDrawingConditionalFormat TestEnum(int OrderReference, int InputBindings)
        {
            // If no conditional format was ever stored, every cell reads as null, and no index is
            // checked.
            if (MinBackoff == null) return null;
            return MinBackoff[OrderReference - HalfAutomatic, InputBindings - MaxYear];
        }

        /// <summary>
        /// Per-row byte, indexed by row minus the first row and not checked against the window.
        /// </summary>
        internal byte TryGetValues(int ShouldRefresh)
        {
            return PlainText[ShouldRefresh - HalfAutomatic];
        }

        internal byte CreateTypeMap(int IncrementValue)
        {
            return Unlimited[IncrementValue - MaxYear];
        }

        internal void ProcessValue(int MessageLog, byte NodeType)
        {
            PlainText[MessageLog - HalfAutomatic] = NodeType;
        }

        /// <summary>
        /// Per-column byte, written with the same unchecked column offset that CreateTypeMap reads.
        /// </summary>
        internal void BuildToolBar(int IsSingleton, byte IsRecording)
        {
            Unlimited[IsSingleton - MaxYear] = IsRecording;
        }
    }
}
