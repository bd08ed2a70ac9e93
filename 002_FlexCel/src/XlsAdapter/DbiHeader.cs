/*
 * A DockGroupItem that carries six read-only values besides the two base values. RelocateSymURL
 * reports a match only when the other item is also a DbiHeader and all six values agree; the base
 * values are not part of that test. GetClass returns a fresh instance holding the same eight
 * values.
 */
namespace FlexCel.XlsAdapter;

internal class DbiHeader : DockGroupItem
{
    internal readonly bool NumberOrders;
    internal readonly bool PcPriClassBase;
    internal readonly double BlobHeap;
    internal readonly int ValidTypes;
    internal readonly int LengthTable;
    internal readonly int FinallyExpr;


    /// <summary>
    /// Leaves all six fields at their defaults and passes zero for both base values.
    /// </summary>
    public DbiHeader() : base(0, 0)
    {
    }

    internal DbiHeader(int commonShPaths, int headerLength, bool numberOrders, bool pcPriClassBase, double blobHeap, int validTypes, int lengthTable, int finallyExpr)
        : base(commonShPaths, headerLength)
    {
        NumberOrders = numberOrders;
        PcPriClassBase = pcPriClassBase;
        BlobHeap = blobHeap;
        ValidTypes = validTypes;
        LengthTable = lengthTable;
        FinallyExpr = finallyExpr;
    }

    public override bool RelocateSymURL(DockGroupItem other)
    {
        DbiHeader tt = other as DbiHeader;

        if (tt == null) return false;

        return NumberOrders == tt.NumberOrders && PcPriClassBase == tt.PcPriClassBase &&
            BlobHeap == tt.BlobHeap && ValidTypes == tt.ValidTypes &&
             LengthTable == tt.LengthTable && FinallyExpr == tt.FinallyExpr;
    }

    public override DockGroupItem GetClass()
    {
        return new DbiHeader(CommonShPaths, HeaderLength, NumberOrders, PcPriClassBase, BlobHeap, ValidTypes,
            LengthTable, FinallyExpr);
    }


}
