/*
 * Holds a two-dimensional grid of Transaction values and reads it with broadcasting: an axis of
 * length one answers every index on it, while other out-of-range reads yield an ErrNA Transaction.
 */
namespace FlexCel.Core;

internal struct IntervalUnit
{

    private readonly Transaction[,] StartLineKey;

    public IntervalUnit(TCellRef[] Workspaces)
    {
        StartLineKey = new Transaction[1, 1];
        StartLineKey[0, 0] = new Transaction(Workspaces);
    }

    public IntervalUnit(int Website, int ClientApp)
    {
        StartLineKey = new Transaction[Website, ClientApp];
    }

    public bool MakeUsingScope(int InDocument, int HasPath)
    {
        return MarkErrorLines(InDocument, HasPath).EscChar;
    }

    internal Transaction BuildModQuery()
    {
        // Scans row by row and returns the first cell whose IMPLICIT is set.
        for (var i = 0; i < StartLineKey.GetLength(0);i++)
            for (var j = 0; j < StartLineKey.GetLength(1);j++)
                if (StartLineKey[i,j].IMPLICIT != null)
                    return StartLineKey[i,j];
        return new Transaction(TFlxFormulaErrorValue.ErrNA);
    }

    internal Transaction MarkErrorLines(int BasisSet, int QualifiedName)
    {
        // A single row or column is reused for any index, so a 1x1 grid answers (5, 3) with its
        // one cell.
        var i = StartLineKey.GetLength(0) == 1? 0: BasisSet;
        var j = StartLineKey.GetLength(1) == 1? 0: QualifiedName;
        if (i < StartLineKey.GetLength(0) && j < StartLineKey.GetLength(1))
            return StartLineKey[i,j];
        return new Transaction(TFlxFormulaErrorValue.ErrNA);
    }

    internal void TypeToString(int SubtypeId, int Content, Transaction MultipleEntry)
    {
        // Writes without the broadcasting or range check that reads use.
        StartLineKey[SubtypeId, Content] = MultipleEntry;
    }

    internal int SetContentType(int IsDecrement)
    {
        // Dimension 0 gives the row count, 1 the column count.
        return StartLineKey.GetLength(IsDecrement);
    }
}
