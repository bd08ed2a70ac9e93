/*
 * Stores one value in two bytes: a payload byte and a kind byte. Kind 0 means a boolean, where any
 * nonzero payload is true. Any other kind means an error code. It can be built from a raw record,
 * a bool or an error value. Both binary output paths write the same two bytes, payload first, and
 * VisitElement emits them as "t" and "v" attributes.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Annotation: SsaInstruction
	{
		internal byte StateReadOnly;
		internal byte Button1;

		internal Annotation(byte[] RefNum)
			: base()
		{
			// Reads the payload from offset 6 and the kind from offset 7, so the array must hold
			// at least 8 bytes.
			StateReadOnly = RefNum[6];
			Button1 = RefNum[7];
		}


		internal Annotation(bool LogOnMode)
		{
			Button1 = 0;
			if (LogOnMode) StateReadOnly = 1;
			else StateReadOnly = 0;
		}

		internal Annotation(TFlxFormulaErrorValue CaseToken): base()
		{ 
			Button1 = 1;
			StateReadOnly = (byte)CaseToken;
		}

		internal override int Ruleset 
		{
			get
			{
				return 517;
			}
		}
		internal override byte TestTimestamp()
		{
			return 5; //subrecords must be kept in the same order they came.
		}

		private static TFlxFormulaErrorValue GetColor(int CompileUnits)
		{
			// Payloads outside the enum become ErrNA rather than an undefined enum value.
			if (!Enum.IsDefined(typeof(TFlxFormulaErrorValue), CompileUnits)) return TFlxFormulaErrorValue.ErrNA;
			
			return (TFlxFormulaErrorValue)CompileUnits;
		}

		internal override object AddSingle(RefValueExpr InKeyword, ref EnumHelper LastLineNumber)
		{
			// Kind 0 yields a bool, so a payload of 2 gives true. Any other kind yields the error
			// value.
			if (Button1 == 0) return (StateReadOnly != 0);
			return GetColor(StateReadOnly);
		}

		protected override HttpCache ComputeAlpha(LeafAlias AsBoolean)
		{
			// The base clone is cast back and both bytes are copied, so the copy keeps the same
			// value and kind.
			Annotation c = (Annotation)(object)base.ComputeAlpha(AsBoolean);

			c.Button1 = this.Button1;
			c.StateReadOnly = this.StateReadOnly;

			return c;
		}

		internal override void TypeForward1(GeoJsonObject LocalIndex, MsgMessage CommitId, int Iterators)
		{
			byte[] rgf = new byte[2];
			rgf[0] = StateReadOnly;
			rgf[1] = Button1;

			LocalIndex.Stringify(rgf, 2);
		}

		internal override void OpenConnection(ParamProps IsAutoInc, int DotToken, DualConverter TcpSecEndPoint)
		{
			byte[] rgf = new byte[2];
			rgf[0] = StateReadOnly;
			rgf[1] = Button1;

			IsAutoInc.GetNextRVA( rgf, 0, 2);
		}

		internal override int TryGetKey()
		{
			// Two bytes more than the base, for the payload and kind written by the output
			// methods.
			return base.TryGetKey() + 2;
		}

		internal override void VisitElement(AlignSym HasClrType, int SizeLimit, EnumType KeysAsStrings, bool IconFile) 
		{
			// Kind 0 writes type "b" with the boolean. Any other kind writes type "e" with the
			// error text that GetColor maps.
			if (Button1 == 0)
			{
				HasClrType.MoveCaretLeft("t", "b");
				HasClrType.ResolveCast("v", StateReadOnly == 1);

			}
			else
			{
				HasClrType.MoveCaretLeft("t", "e");
				HasClrType.MyClassCleanup("v", TFormulaMessages.ErrString(GetColor(StateReadOnly)));
			}
		}
	}
}
