using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds a plain string cell value read from xlsx (a cell of type "str", as the cached values of an external
	/// sheet have them); it is kept as a value only, and writing it through either output path is not supported and
	/// throws.
	/// </summary>
	internal sealed class RegExNode : TCellValueRecord
	{
		internal override int RecordId
		{
			get { return 516; }
		}

		internal override byte AwaitResult()
		{
			return 4;
		}

		private readonly string Value;

		internal RegExNode(string value)
		{
			Value = value;
		}

		internal override object GetFakePeoples(ISharedFormulaSource formulaSource, ref FermionTerm pos)
		{
			return Value;
		}

		internal override double StartEditing(out TCellType cellType, out TFlxFormulaErrorValue errorValue)
		{
			cellType = TCellType.String;
			errorValue = (TFlxFormulaErrorValue)255;
			// Null and empty strings both count as empty.
			return string.IsNullOrEmpty(Value) ? 0 : 1;
		}

		internal override void CreateProvider(TOpenXmlWriter tx, int count, TCellList recordType, MetadataTable table)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData data, int id)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}
	}
}
