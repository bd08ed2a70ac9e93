/*
 * Writes a simple single-byte font. Each run of text is encoded to one byte per character. During
 * encoding, the lowest and highest codes used are recorded, and when the font is both embedded and
 * subset, each glyph id is marked in a bit set. GetModeMessage takes the number for the descriptor
 * and, for an embedded subset, two more values that are later handed to InitObj1. VisitScalar
 * writes the font dictionary with FirstChar, LastChar and a Widths array over that range, so it
 * must run after all text using this font has been encoded.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class FakeWriterNode : MasterWithList
	{
		private readonly bool Corlib;
		private readonly bool NotOverridable;

		/// <summary>
		/// Bit set of glyph ids, most significant bit first: glyph g lives in byte g/8 at bit 7 -
		/// g%8. The 0x80 added in the constructor marks glyph 0.
		/// </summary>
		private readonly List<byte> VerticalOffset = new List<byte>();
		protected int Fsync;
		protected int ProcessEvent;


		int BindingInits;
		int IfNoneMatch;
		int InpcProperty;

		public FakeWriterNode(TUIFont Duration, int Generator, bool QueryCompleted, TFontSubset AccountKey, bool VimHost,
			bool MinifyOutput, GrantType InnerRule, TUIFontStyle Parser, LATextReader IndexLocals)
			: base(Duration, Generator, VimHost, MinifyOutput, InnerRule, Parser, IndexLocals)
		{
            Corlib = QueryCompleted;
            NotOverridable = AccountKey == TFontSubset.Subset;

			// -1 means no code has been encoded yet. ProcessEvent starts at 0, so a font that
			// encoded nothing writes FirstChar 0, LastChar 0 and a single width.
			Fsync = -1;
			ProcessEvent = 0;
			VerticalOffset.Add(0x80);
		}

		private static string OnCompletion()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		private static string GetNewInstance()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}


		private void Start4(BaseSource LabelText)
		{
			LabelText.SetProcedures(TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			//width fields
			int CurrentPos = Fsync;
			if (CurrentPos<0)
				CurrentPos = 0;
			// One width is written per code from the first to the last code, so codes 65 to 67
			// give three entries. Codes inside the range that were never used still get a width.
			for (int i = CurrentPos; i <= ProcessEvent; i++)
			{
				int gid = JToken.GetHRESULT((byte)i);
				LabelText.SetProcedures(PairingHeap.Conditions(Math.Round(BeginNodeDict.AttachTo(BeginNodeDict.SetModifiers(gid, false, OnlyNancy, PostActions)))));
			}
			
			LabelText.SetProcedures(TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		internal override UpdateQuery WithGeolocator(BulkUpdater IsNestedPublic, int JoinExpression, int SelectColumns, bool DirectlyToMe)
		{
            return PostAsForm(IsNestedPublic, JoinExpression, SelectColumns, DirectlyToMe);
		}

		protected override byte[] AddEnumMembers(string IsInCallback, int CommandLine, int ResultString)
		{
			byte[] Result = new byte[ResultString];

			for (int i = CommandLine; i < CommandLine + ResultString; i++)
			{
				int c = IsInCallback[i];
				byte mb = JToken.ChangeItemKey(c);
				Result[i - CommandLine] = mb;

				// The Fsync < 0 test lets the first encoded byte replace the -1 start value.
				if (Fsync < 0 || mb < Fsync)
					Fsync = mb;

				if (mb > ProcessEvent)
					ProcessEvent = mb;

				//Needed for subsetting.
				if (Corlib && NotOverridable)
				{
					// Glyphs are marked only when both embedding and subsetting are on, the same
					// case in which GetModeMessage takes the two extra numbers.
					int gid = GenericInst.MethodTests(c);
					SafeGetTypes(gid);
				}
			}
			return Result;
		}

		private void SafeGetTypes(int DoubleValue)
		{
			int DoubleIndex = DoubleValue / 8;
			for (int i = VerticalOffset.Count; i <= DoubleIndex; i++)
				VerticalOffset.Add(0);

			int DoubleShift = DoubleValue % 8;
			// Example: glyph 10 gives byte 1 and shift 2, and sets 0x20 in byte 1. Any missing
			// bytes are appended as zero first.
			VerticalOffset[DoubleIndex] |= (byte)(0x1 << (7 - DoubleShift));
		}

		public override double StartSSH(BulkUpdater ReduceFunction, bool Successor, int ContainerPort, int Succeeded)
		{
			int[] gid = new int[Succeeded];
			bool[] NotDef = new bool[Succeeded];

			for (int i = 0; i < Succeeded; i++)
			{
				gid[i] = BeginNodeDict.SetModifiers(ReduceFunction.Covariant[ContainerPort + i], true, OnlyNancy, PostActions);
			}
			return BeginNodeDict.TestColumns(gid, Successor, NotDef);
		}

		public override void GetModeMessage(BaseSource CorModule, AnyActionMatch ColumnName)
		{
			base.GetModeMessage(CorModule, ColumnName);

			// Taken on the first call only, so every later call, and the dictionary written by
			// VisitScalar, refer to the same numbers.
			if (BindingInits <= 0)
			{
				BindingInits = ColumnName.PeekUpperChar();
				if (NotOverridable && Corlib)
				{
					IfNoneMatch = ColumnName.PeekUpperChar();
					InpcProperty = ColumnName.PeekUpperChar();
				}
			}
		}

		public override void VisitScalar(BaseSource Intents, AnyActionMatch StrokeShape)
		{
			TagController.UploadTextFile(StrokeShape, Intents, RootLocations);
			TypeDefTable.RunAsPrompt(Intents);
			TypeDefTable.ToNative(Intents, TPdfToken.TypeName, TPdfToken.FontName);
			TypeDefTable.StopService(Intents, TPdfToken.SubtypeName, GetNewInstance());
			TypeDefTable.StopService(Intents, TPdfToken.BaseFontName, FreezeInternal(Corlib, NotOverridable));
			if (!BeginNodeDict.SafeGetValue())
				TypeDefTable.StopService(Intents, TPdfToken.EncodingName, OnCompletion());

			long FirstGlyph = Fsync;
			if (FirstGlyph <0)
				FirstGlyph = 0;
			TypeDefTable.StopService(Intents, TPdfToken.FirstCharName, PairingHeap.GenerateKey(FirstGlyph));
			TypeDefTable.StopService(Intents, TPdfToken.LastCharName, PairingHeap.GenerateKey(ProcessEvent));
			TypeDefTable.StopService(Intents, TPdfToken.FontDescriptorName, TagController.SwitchOverBool(BindingInits));
			Start4(Intents);

			TypeDefTable.IsNegative(Intents);
			TagController.IsInvocable(Intents);
			Intents.ToCapiKeyBlob(StrokeShape);
			// Hands the descriptor number and the two extra numbers to InitObj1, which writes the
			// descriptor and, for an embedded subset, the glyph-set stream.
			InitObj1(Intents, BindingInits, IfNoneMatch, InpcProperty, StrokeShape, Corlib, NotOverridable);
		}


		public override byte[] GetSpaces()
		{
			// Pads the set so it reaches byte GetMatch()/8 even when fewer glyphs were marked; for
			// example, 20 gives at least three bytes.
			int LastDoubleData = GenericInst.GetMatch() / 8;

			for (int i = VerticalOffset.Count; i <= LastDoubleData; i++)
				VerticalOffset.Add(0);
			return VerticalOffset.ToArray();
		}


	}
}
