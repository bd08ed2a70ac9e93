namespace FlexCel.XlsAdapter;

/// <summary>
/// A block of columns (first and last column, 0 based) that share one width, format and option
/// word, as the column list of a sheet keeps them and as they are written to the COLINFO record
/// and to the col element.
/// </summary>
internal class MyAsyncTarget : DockGroupItem
{
    /// <summary>
    /// Width of the columns, in 1/256 of a character.
    /// </summary>
    internal int LetfnSym;

    /// <summary>
    /// Format (XF) index of the columns.
    /// </summary>
    internal int CredentialBlob;

    /// <summary>
    /// Option word: bit 0 hidden, bit 1 custom width, bit 2 best fit, bit 3 phonetic, bits 8-10
    /// outline level, bit 12 collapsed.
    /// </summary>
    internal int FnDo10;

    /// <summary>
    /// True when the block was made while the sheet had no explicit default width, so it takes the
    /// default width of the sheet.
    /// </summary>
    private bool TakesDefaultWidth;

    public MyAsyncTarget() : base(0, 0)
    {
    }

    internal MyAsyncTarget(int firstCol, int lastCol, int width, int xf, int options, bool takesDefaultWidth)
        : base(firstCol, lastCol)
    {
        LetfnSym = width;
        CredentialBlob = xf;
        FnDo10 = options;
        TakesDefaultWidth = takesDefaultWidth;
    }

    /// <summary>
    /// Width of the columns: the same as LetfnSym.
    /// </summary>
    internal int k85ce6ef1857a4cc1bceac990a6042398 { get { return LetfnSym; } }

    /// <summary>
    /// Option word of the columns: the same as FnDo10.
    /// </summary>
    internal int a0f24dc898ff34fadb80f885008deb0fe { get { return FnDo10; } }

    /// <summary>
    /// Sets the format (XF) index of the columns.
    /// </summary>
    internal void EndReply(int xf)
    {
        CredentialBlob = xf;
    }

    /// <summary>
    /// Outline level of the columns (bits 8-10 of the option word).
    /// </summary>
    internal int OnExpanding()
    {
        return (FnDo10 >> 8) & 7;
    }

    /// <summary>
    /// True when the columns take the default width of the sheet, so the writer writes that width
    /// and not the one of the block: a block made so, whose width was not set (option bit 1).
    /// </summary>
    internal bool RequireColumns()
    {
        return TakesDefaultWidth && (FnDo10 & 2) == 0;
    }

    /// <summary>
    /// Called for each block when the explicit default width of the sheet changes from oldWidth to
    /// newWidth. A block that takes the default width and still has the old one follows the new.
    /// hadExplicitWidth is false when the sheet had no explicit default width before the change.
    /// </summary>
    internal void GetCalendar(int oldWidth, int newWidth, bool hadExplicitWidth)
    {
        if (hadExplicitWidth && TakesDefaultWidth && LetfnSym == oldWidth) LetfnSym = newWidth;
    }

    /// <summary>
    /// Equal to another block with the same width, format, options and default width flag; the
    /// columns are not compared.
    /// </summary>
    public override bool RelocateSymURL(DockGroupItem other)
    {
        MyAsyncTarget block = other as MyAsyncTarget;
        if (block == null) return false;

        return LetfnSym == block.LetfnSym && CredentialBlob == block.CredentialBlob &&
            FnDo10 == block.FnDo10 && TakesDefaultWidth == block.TakesDefaultWidth;
    }

    /// <summary>
    /// Returns a new block with the same columns and values.
    /// </summary>
    public override DockGroupItem GetClass()
    {
        return new MyAsyncTarget(CommonShPaths, HeaderLength, LetfnSym, CredentialBlob, FnDo10, TakesDefaultWidth);
    }
}
