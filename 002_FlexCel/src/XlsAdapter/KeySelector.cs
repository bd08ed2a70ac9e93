/*
 * Wraps a raw record whose text starts at byte 6 and reports it as a String cell. It writes either
 * the bytes from that offset on or an inline-string entry.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class KeySelector: SparkleUser
	{
		private readonly byte[] Data;

		internal override int Updated
		{
			get { return 516; }
		}

		internal override byte ReadMeta()
		{
			return (byte)4;
		}


		internal KeySelector(byte[] value):base(value)
		{
			Data = value;
		}


		internal override object CombineFilters(TextAnchorNode Cr, ref Core.ToDoStrings CmdContents)
		{
			// The first 6 bytes are skipped; offset is passed by ref so that OptionValue reads
			// from there.
			TypeMapMapper chunk = new TypeMapMapper(Updated, Data, null);
			int offset = 6;
			return new OptionValue(TableBehaviors.NonceStore, ref chunk, ref offset).SlashChar;
		}

		internal override double RequiresClaims(out Core.TCellType TextEditSupported, out Core.TFlxFormulaErrorValue TcArrowConnection)
		{
			TextEditSupported = FlexCel.Core.TCellType.String;
			TcArrowConnection = ((Core.TFlxFormulaErrorValue)0xFF);

			// Returns 1 when SaveMessage gives a non-zero result for the text at offset 6, and 0
			// otherwise; the error value is set to 0xFF alongside.
			return NativeType.SaveMessage(true, Data, 6, false, 0) == 0 ? 0 : 1;
		}

		internal override void ClearOptions(StreamHelpers  Stream, SomeEndpoints Context, int TenantName)
		{
			// Only the bytes after the 6-byte header are written, which matches the Data.Length -
			// 6 that RemoveTest1 adds.
			Stream.MixinImportant(Data, 6, Data.Length - 6);
		}


		internal override int RemoveTest1()
		{
			return base.RemoveTest1() + Data.Length - 6;
		}

		internal override void GetDiagnostics(BsonHelper Json, int Result, ServerUpgraded Ffw, NullableEnums Ctx)
		{
			TypeMapMapper chunk = new TypeMapMapper(Updated, Data, null);
			int offset = 6;
			OptionValue str = new OptionValue(TableBehaviors.NonceStore, ref chunk, ref offset);

			// The text is written as t=inlineStr, followed by an is entry that holds it.
			Json.RegisterLocal("t", "inlineStr");
			Json.DoNotLog("is");
			Json.RemoveSuffix(str, Ffw.Encyclopedia, Ctx.AllModifiers);
			Json.JValueToString();
		}

	}
}
