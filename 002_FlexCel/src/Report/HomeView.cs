using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report
{
internal class HomeView: CObjectId
{
	private Source2 DefaultLines;
	private TOneCellValue Foreground;

	internal HomeView(Source2 IsPrimitive, TOneCellValue WhereKeyword, TOneCellValue IconFile): base(WhereKeyword, NanoContainer.NAMESPACE)
	{
        DefaultLines = IsPrimitive;
        Foreground = IconFile;
	}


	internal override void EncryptWith(ExcelFile BirthDay, FieldReference CancelDelegate, CookieValue MainAssembly)
	{
		int GetValueMaxRow;
		int GetValueMaxCol;
		int FindCellValueMaxRow;
		int FindCellValueMaxCol;
		IsCharacter(CancelDelegate, out GetValueMaxRow, out GetValueMaxCol, out FindCellValueMaxRow, out FindCellValueMaxCol);
		int GetValueMinRow = Math.Min(GetValueMaxRow, FindCellValueMaxRow);
		int GetValueMinCol = Math.Min(GetValueMaxCol, FindCellValueMaxCol);
		int FindCellValueMinRow = Math.Max(GetValueMaxRow, FindCellValueMaxRow);
		int FindCellValueMinCol = Math.Max(GetValueMaxCol, FindCellValueMaxCol);
		AdoOptions IWithRowsArgsMassaged = new AdoOptions();
		IWithRowsArgsMassaged.LastPublished = BirthDay;
		Foreground.GetFieldIndex(0, 0, 0, 0, IWithRowsArgsMassaged);
		NewTypeContext Context = DefaultLines.WithIndex(MockSocket.WithTypeName(IWithRowsArgsMassaged.HashCodeUpper));
		if (Context.UrlSuffix == null) 
		{
			BirthDay.SetCellFormat(GetValueMinRow, GetValueMinCol, FindCellValueMinRow, FindCellValueMinCol, Context.SimpleTest2(BirthDay));
		}
		else
		{
			BirthDay.SetCellFormat(GetValueMinRow, GetValueMinCol, FindCellValueMinRow, FindCellValueMinCol, Context.XmlEncodeTest1(BirthDay), Context.UrlSuffix, Context.SingleNodeWeb);
		}
	}

internal HomeView InitSocket()
{
	return (HomeView)MemberwiseClone();
}

	internal void EnumTypeDefs(int RemoveAccessor, int AsLocalTime)
	{
		Custom = RemoveAccessor;
		BlobsElement = RemoveAccessor;
		TypeMemberRole = AsLocalTime;
		CbProlog = AsLocalTime;
	}

	internal void OfEventType(ExcelFile Northing, int BigInteger, int ChildRules)
	{
		EncryptWith(Northing, new FieldReference(BigInteger, ChildRules, 0, 0, 0, 0), null);
	}

	protected override void Dispose(bool Validators)
	{
		if (Validators)
		{
			if (Foreground != null) Foreground.Dispose();
			Foreground = null;
		}

		base.Dispose(Validators);
	}

}
}
