using System;
using FlexCel.Core;
#if (WINFORMS)
#endif
namespace FlexCel.Report

{
internal abstract class StuffView: CSharpParser
{
	protected double ChunkUpper;
	protected int InEquality;
	protected MvxBinding Preserve;
	protected double Stamps;
	protected double FavoriteSites;
	protected DomainBase CommitPosition;
	protected TXlsCellRange InvalidSecond;

	internal StuffView(string IsBsonMaxKey, TOneCellValue JsonEncode, TValueType TypeCharacter, TRichString[] IndentSize) : base(IsBsonMaxKey, TypeCharacter, -1)
	{
		double TempS1 = 0;
		string sValue = MockSocket.WithTypeName(IndentSize[0]).Trim();
		if (string.Equals(sValue, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) 
		{
			CommitPosition = DomainBase.CchBuffer;
			return;
		}

		if (string.Equals(sValue, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) 
		{
			CommitPosition = DomainBase.MaxStage;
			return;
		}

		if (string.Equals(sValue, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) 
		{
			CommitPosition = DomainBase.BeginColumn;
			string sV1 = MockSocket.WithTypeName(IndentSize[1]).Trim();
			if (sV1 != null && sV1.Length > 0)
			{
				if (InnerDest.ColumnCount(sV1, System.Globalization.CultureInfo.InvariantCulture, out TempS1))
				    ChunkUpper = TempS1/100;
				else
				    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, new object[]{sV1});
			}
			else ChunkUpper = 0;

			string sV2 = MockSocket.WithTypeName(IndentSize[2]).Trim();
			if (sV2 != null && sV2.Length > 0)
			{
				if (InnerDest.ColumnCount(sV2, System.Globalization.CultureInfo.InvariantCulture, out TempS1))
				    InEquality = Convert.ToInt32(TempS1);
				else
				    FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, new object[]{sV2});
			}
			else InEquality = 0;
			Preserve = MvxBinding.TheAddress;
			SetEntryPoint(MockSocket.WithTypeName(IndentSize[3]).Trim(), ref Preserve, out Stamps);
			SetEntryPoint(MockSocket.WithTypeName(IndentSize[4]).Trim(), ref Preserve, out FavoriteSites);
			return;
		}

		if (InnerDest.ColumnCount(sValue, System.Globalization.CultureInfo.InvariantCulture, out TempS1))
		{
			CommitPosition = DomainBase.OpenSetType;
			ChunkUpper = TempS1;
			return;
		}

		FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, new object[]{sValue, ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit});
	}

	private static void SetEntryPoint(string ContextKey, ref MvxBinding LastExtentSize, out double ElementName)
    {
		ElementName = 0;
		if (string.Equals(ContextKey, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
		{
			LastExtentSize = MvxBinding.LastTag;
			return;
		}
		if (string.Equals(ContextKey, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
		{
			LastExtentSize = MvxBinding.CreateAlways;
			return;
		}
		if (ContextKey != null && ContextKey.Length > 0)
		{
			double TempS = 0;
			if (InnerDest.ColumnCount(ContextKey, System.Globalization.CultureInfo.InvariantCulture, out TempS)) 
				ElementName = TempS;
			else 
				FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, new object[]{ContextKey, ReportTag.StrDontShrink, ReportTag.StrDontGrow});
		}
    }
	protected void GuessType(ExcelFile BackContent)
	{
		switch (Preserve)
		{
			case MvxBinding.CreateAlways:
				FavoriteSites = -1;
				break;
			case MvxBinding.LastTag:
				Stamps = -1;
				break;
		}
	}
}
}
