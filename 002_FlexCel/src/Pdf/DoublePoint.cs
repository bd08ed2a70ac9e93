/*
 * Does the same dispatch as DockGroup, but through a three-level table RetType[row][code][slot].
 * Setup runs Dequeue, then ExecuteActions for each row, SetSparse for each row and code, and
 * IndexerSetter for each cell. AnyVerb then sets the DoubleLiteral list, and ScopeList and
 * ConfigItems must be assigned. SetRangeIL reads the module with the constant 8 in place of
 * applicationCode and takes the middle index from r.ValueEquals(0).Code. It range-checks every
 * level before calling TrySetMember.
 */
namespace FlexCel.Pdf;

internal class DoublePoint : FileMetadata
{
	internal void Dequeue(int rmst_iMac)
	{
		RetType = new TypeReference[rmst_iMac][][];
	}

	internal void ExecuteActions(int rmps_iMac, int cFonts)
	{
		RetType[rmps_iMac] = new TypeReference[cFonts][];
	}

	internal void SetSparse(int rmd_iMac, int nFont, int cTxb)
	{
		RetType[rmd_iMac][nFont] = new TypeReference[cTxb];
	}

	internal void IndexerSetter(int ae, int a2, int xBucket, TypeReference cfCache)
	{
		RetType[ae][a2][xBucket] = cfCache;
	}

	internal void AnyVerb(DoubleLiteral[] tabs)
	{
	    Runnable = tabs;
	}

	public ImportExpr ConfigItems;
	public ImportExpr ScopeList;
	public override bool SetRangeIL(JsonTokenType r, LabelsRange targets, int offset, int[] boundary, int isModify, CrudReport erAccess, ushort applicationCode)
	{
	    if (!r.ReadModule(erAccess, 8, out int nBmc))
	        return false;
	    int nDoc = ScopeList.ReadMetadata(r.AddBlockMap(nBmc));
	    if (nDoc < 0 || nDoc >= RetType.Length)
	        return false;
	    int cFont = ConfigItems.ReadMetadata(r.AddBlockMap(0));
	    if (cFont < 0 || cFont >= Runnable.Length)
	        return false;
	    ushort tiff5E = Runnable[cFont].IsAdded;
	    UrlModel i = r.ValueEquals(0);
	    // Code is an int, so negative values are rejected here as well as values past the end.
	    if (i.Code < 0 || i.Code >= RetType[nDoc].Length)
	        return false;
	    if (tiff5E >= RetType[nDoc][i.Code].Length)
	        return false;
	    TypeReference potato1Setter = RetType[nDoc][i.Code][tiff5E];
	    TypeReference myDictionary0 = Runnable[cFont].PayBill;
	    potato1Setter.TrySetMember(myDictionary0, r, ArgumentHelper.TestBadInsert(r.AddBlockMap(nBmc), boundary), isModify, nBmc);
	    return true;
	}

	private DoubleLiteral[] Runnable;
	private TypeReference[][][] RetType;
}
