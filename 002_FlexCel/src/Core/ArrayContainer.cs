/*
 * Presents a two-dimensional block of values, taken either from an in-memory grid or by evaluating
 * cells across a range, with an optional row/column swap. Reads and size queries use the same swap
 * flag, so callers see one orientation whatever backs the data.
 */
namespace FlexCel.Core;

internal sealed class ArrayContainer
{
    internal readonly TFormulaCellContext CorBreakpoints;
    internal readonly TEvalState CaptureRaw;

    internal readonly TEvaluationId ServerError;
    /// <summary>
    /// When non-null, this grid supplies every value and size; otherwise cells between Alterations
    /// and ModuleRef are evaluated.
    /// </summary>
    internal readonly object?[,]? LogBox;
    internal readonly TCellRef Alterations;
    internal readonly TCellRef ModuleRef;
    internal readonly bool CraPortTextBox;
    internal ArrayContainer(TFormulaCellContext source, TEvalState context, TEvaluationId watcher, object?[,] values, TCellRef firstCell, TCellRef lastCell, bool transposed)
    {
        CorBreakpoints = source;
        CaptureRaw = context;
        ServerError = watcher;
        LogBox = values;
        Alterations = firstCell;
        ModuleRef = lastCell;
        CraPortTextBox = transposed;
    }

    public object? WriteName(int row, int col)
    {
        if (CraPortTextBox)
        {
            if (LogBox != null)
            {
                return LogBox[col, row];
            }
            // Offsets are added to the first cell's coordinates; checked arithmetic throws
            // OverflowException instead of wrapping.
            return Alterations.Defaulto.Adjust(Alterations.FireMethod, checked(Alterations.GetterRole + col), checked(Alterations.Scrollable + row), -1, CaptureRaw, ServerError);
        }
        if (LogBox != null)
        {
            return LogBox[row, col];
        }
        return Alterations.Defaulto.Adjust(Alterations.FireMethod, checked(Alterations.GetterRole + row), checked(Alterations.Scrollable + col), -1, CaptureRaw, ServerError);
    }

    public int AskTaskIndex(int dimension)
    {
        if (CraPortTextBox)
        {
            // Dimension 1 maps to 0 and anything else maps to 1, so a 2x5 grid reports 5 for
            // dimension 0.
            var swappedDimension = (dimension == 1) ? 0 : 1;
            if (LogBox != null)
            {
                return LogBox.GetLength(swappedDimension);
            }
            return dimension switch
            {
                0 => checked(ModuleRef.Scrollable - Alterations.Scrollable + 1),
                1 => checked(ModuleRef.GetterRole - Alterations.GetterRole + 1),
                _ => 0,
            };
        }
        if (LogBox != null)
        {
            return LogBox.GetLength(dimension);
        }
        // Range sizes are inclusive: rows 3 to 7 give 5; other dimensions return 0.
        return dimension switch
        {
            0 => checked(ModuleRef.GetterRole - Alterations.GetterRole + 1),
            1 => checked(ModuleRef.Scrollable - Alterations.Scrollable + 1),
            _ => 0,
        };
    }
}
