/*
 * Dispatches a read from r to one TypeReference picked from a two-level table. SetMaxAge sizes the
 * outer array, ToStringAux sizes each row, GetETag fills the cells and EnsureNoHoles sets the
 * DoubleLiteral list. AppsReadonly and CchBuffer must be assigned before SetRangeIL runs.
 * SetRangeIL resolves a row from the value r.AddBlockMap gives for nBmc and a DoubleLiteral from
 * the value for 0. That literal's IsAdded then picks the cell, and its PayBill is passed to
 * TrySetMember.
 */
namespace FlexCel.Pdf;

internal class DockGroup : FileMetadata
{
	internal DockGroup(bool directCast)
	{
		DirectCast = directCast;
	}

	public bool DirectCast;
	private DoubleLiteral[] PrefixLength;
	private TypeReference[][] ForceDefault;
	internal void SetMaxAge(int cchDoc)
	{
		ForceDefault = new TypeReference[cchDoc][];
	}

	internal void ToStringAux(int nIndex, int cFonts)
	{
	    ForceDefault[nIndex] = new TypeReference[cFonts];
	}

	internal void GetETag(int protect, int nFont, TypeReference o)
	{
	    ForceDefault[protect][nFont] = o;
	}

	internal void EnsureNoHoles(DoubleLiteral[] fonts)
	{
	    PrefixLength = fonts;
	}

	public ImportExpr CchBuffer;
	public ImportExpr AppsReadonly;
	public override bool SetRangeIL(JsonTokenType r, LabelsRange targets, int offset, int[] boundary, int isModify, CrudReport erAccess, ushort applicationCode)
	{
	    if (!r.ReadModule(erAccess, applicationCode, out int nBmc))
	        return false;
	    int nDoc = AppsReadonly.ReadMetadata(r.AddBlockMap(nBmc));
	    // Every lookup is range-checked, so an unknown or out-of-range code makes the method
	    // return false instead of throwing.
	    if (nDoc < 0 || nDoc >= ForceDefault.Length)
	        return false;
	    int cFont = CchBuffer.ReadMetadata(r.AddBlockMap(0));
	    if (cFont < 0 || cFont >= PrefixLength.Length)
	        return false;
	    ushort tiff5E = PrefixLength[cFont].IsAdded;
	    // Rows can differ in length because ToStringAux sizes each one separately, so this check
	    // is per row.
	    if (tiff5E >= ForceDefault[nDoc].Length)
	        return false;
	    TypeReference potato1Setter = ForceDefault[nDoc][tiff5E];
	    TypeReference myDictionary0 = PrefixLength[cFont].PayBill;
	    potato1Setter.TrySetMember(myDictionary0, r, ArgumentHelper.TestBadInsert(r.AddBlockMap(nBmc), boundary), isModify, nBmc);
	    return true;
	}
}
