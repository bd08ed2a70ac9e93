/*
 * Holds three tables that are filled through the internal setters, and uses them in UpdateIndices
 * to replace the value at position 0 of a DataElement when the values around it match. Queues maps
 * the value at position 0 to an index into AutoContinue. ProcessOrder then checks the values
 * before position 0 against ReadImmediate and the values after it against ElementStart, each
 * through CommandFactory.SetLineLength. The chosen AutoContinue entry is written back with
 * SetTimeRange only when every check passes. IsLeapYear, WriteRsrc and CountCommit size the arrays
 * and must run before their setters; AutoContinue must be sized before UpdateIndices runs.
 */
using System;
using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class AstBuilder: Type1Point3
	{
		private CommandFactory[] ReadImmediate;
		private CommandFactory[] ElementStart;
		private ushort[] AutoContinue;
		internal void IsLeapYear(int BeforeRequest)
		{
			ReadImmediate = new CommandFactory[BeforeRequest];
		}

		internal void WriteRsrc(int TableMappings)
		{
			ElementStart = new CommandFactory[TableMappings];
		}

		internal void AddBaseType(int IsAvailable, CommandFactory SourceContext)
		{
			ReadImmediate[IsAvailable] = SourceContext;
		}

		internal void CheckResult(int IsCheckable, CommandFactory Descendents)
		{
			ElementStart[IsCheckable] = Descendents;
		}

		internal void CountCommit(int IncludeFiles)
		{
			AutoContinue = new ushort[IncludeFiles];
		}

		internal void CheckEof(int SimpleProperty, ushort SpaRoom4)
		{
			AutoContinue[SimpleProperty] = SpaRoom4;
		}



		public override bool UpdateIndices(DataElement JsonEncode, OrderItem IntValue, int ToPath, HeapBuffer RegularExit, ushort XrdsAutoAnswer)
		{
			int Bi_escape = Queues.SetLineLength(JsonEncode.GetBoundaries(0));
			// A negative index, or one past the end of AutoContinue, ends the call with false
			// instead of throwing.
			if (Bi_escape < 0 || Bi_escape >= AutoContinue.Length) return false;

			// The context check runs before the write, so a failed match leaves the element
			// unchanged.
			if (!ProcessOrder(JsonEncode, RegularExit, XrdsAutoAnswer)) return false;

			ushort TagSignature = AutoContinue[Bi_escape];
			JsonEncode.SetTimeRange(0, TagSignature);
			return true;
		}

		private bool ProcessOrder(DataElement FooValue, HeapBuffer OperationState, ushort MaxLocal)
		{
			// A null ReadImmediate means there is no backward check.
			if (ReadImmediate != null)
			{
				int AttribIndex = 0;
				int WiKff = 0;
				// AttribIndex steps back on every pass, but WiKff advances only on elements that
				// GoToFile2 does not skip. For example, with two entries and a skipped element at
				// -2, the entries are compared with positions -1 and -3.
				while (WiKff < ReadImmediate.Length)
				{
					AttribIndex -= 1;
					if (FooValue.AwaitInForEach(AttribIndex)) return false;
					ushort Sent = FooValue.GetBoundaries(AttribIndex);

					if (!OperationState.GoToFile2(Sent, MaxLocal))
					{
						// A negative SetLineLength result on any entry fails the whole match.
						if (ReadImmediate[WiKff].SetLineLength(Sent) < 0) return false;
						WiKff += 1;
					}
				}
			}

			if (ElementStart != null)
			{
				int ParCalls = 0;
				int AddValOpt = 0;
				while (AddValOpt < ElementStart.Length)
				{
					// The forward check starts at position 1, so position 0 itself is never tested
					// here.
					ParCalls += 1;
					if (FooValue.AwaitInForEach(ParCalls)) return false;
					ushort Redundancy = FooValue.GetBoundaries(ParCalls);

					if (!OperationState.GoToFile2(Redundancy, MaxLocal))
					{
						if (ElementStart[AddValOpt].SetLineLength(Redundancy) < 0) return false;
						AddValOpt += 1;
					}
				}
			}

			return true;
		}
	}
}
