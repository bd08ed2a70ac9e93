using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class OutRec : Accessor
{
	internal static readonly OutRec LockedValue = new OutRec();

	internal override CompileContext TextMarkers => CompileContext.TheProperties;

	private OutRec()
		: base(2)
	{
	}

	internal override object WriteSingle(SuspensionHost SelectedText, DataFormat Desription, EnumClass MaxRedirects, NancyContext UniqueID, WithSym32 MinimumLength)
	{
		// Both operands default to empty text. Each is converted by FileTable.FindVariable before
		// the two are joined.
		object[] initCount = new object[2]
		{
			string.Empty,
			string.Empty
		};
		return SetILMap(SelectedText, Desription, UniqueID, MinimumLength, 2, ref initCount, new PartitionKind[2]
		{
			PartitionKind.Spreadsheets,
			PartitionKind.Spreadsheets
		}, false);
	}

	protected override object AllChars2(DataFormat ClosingBracket, object[] InitCount)
	{
		return FileTable.FindVariable(InitCount[0]) + FileTable.FindVariable(InitCount[1]);
	}
}
