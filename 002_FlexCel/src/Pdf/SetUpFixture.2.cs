/*
 * Writes a single-byte TrueType font dictionary and tracks which codes are used. OnUpdate records
 * the range of used codes from ActiveObjects to Decision. When RelyingParty and Processor are both
 * set, it also marks an index from GroupField in the FloatingWindow bit set. A character this font
 * cannot encode is handed to the fallback from AddImage. GetAdapters reserves object numbers, and
 * GotCallback then writes the dictionary and Widths array before calling CurrentType with those
 * numbers.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SetUpFixture : ReferencedList
	{
		bool RelyingParty;
		bool Processor;
		/// <summary>
		/// Lowest and highest recorded byte values. ActiveObjects starts at -1, meaning nothing is
		/// recorded yet, and Decision starts at 0.
		/// </summary>
		protected int ActiveObjects;
		protected int Decision;

		/// <summary>
		/// Bit set with the most significant bit first, so index 9 sets 0x40 in byte 1. Byte 0
		/// starts as 128, so index 0 is always marked.
		/// </summary>
		List<byte> FloatingWindow = new List<byte>();

		/// <summary>
		/// Object numbers reserved by GetAdapters; all three stay 0 until then.
		/// </summary>
		int Pluralizer;
		int Calls;
		int FileVersion;

		public SetUpFixture(TUIFont CallCount, int PositionTagger, bool PoolCount, TFontSubset PropertyMapped, bool RandomBytes, bool SourceFiles, SqlMessageLog IsDouble, TUIFontStyle MovedItems, MemberCore KeepDragging) : base(CallCount, PositionTagger, RandomBytes, SourceFiles, IsDouble, MovedItems, KeepDragging)
		{
			RelyingParty = PoolCount;
			Processor = PropertyMapped == TFontSubset.Subset;
			ActiveObjects = -1;
			Decision = 0;
			FloatingWindow.Add(128);
		}

		private static string OrDefault()
		{
			return CustomPolicy.GetLine(TPdfToken.WinAnsiEncodingName);
		}

		private static string TestMapUInt16()
		{
			return CustomPolicy.GetLine(TPdfToken.TrueTypeName);
		}

		private void MakeNullable(JsonArray Manifest)
		{
			CaptureNode.ObjectParse(Manifest, CustomPolicy.GetLine(TPdfToken.WidthsName) + " " + CustomPolicy.GetLine(TPdfToken.OpenArray));
			int cmin = ActiveObjects;
			if (cmin < 0) cmin = 0;
			// Writes one width per code from the lowest recorded code to Decision, inclusive. With
			// nothing recorded, only code 0 is written.
			for (int j = cmin; j <= Decision; j++)
			{
                int Compare = ZoomTool.OnesComplement((byte)j);
				CaptureNode.ObjectParse(Manifest, NullOptimizer.CommitAsync(Math.Round(DeviceName.FindSeatTypes(DeviceName.ConvertBack(Compare, false)))));
			}
			CaptureNode.ObjectParse(Manifest, CustomPolicy.GetLine(TPdfToken.CloseArray));
		}


		internal override byte[] AttachEvents(string IsCollapsed)
		{
            return ZoomTool.GenerateProcId(IsCollapsed);
		}

		public override double ParseValuePair(string CommitStamp)
		{
            double SqlNoBrowserServerCapabilitiesControlResult = 0.0;
			// ParamIsHex marks characters measured by another font; their width is added
			// separately, and their slot is left at 0.
			int[] Param = new int[CommitStamp.Length]; bool[] ParamIsHex = new bool[CommitStamp.Length];
			for (int i = 0; i < CommitStamp.Length; i++)
			{
                Interval Ns = BuildInQuery(CommitStamp[i], 0);
				if (!Object.ReferenceEquals(Ns, this) && Ns != null)
				{
					SqlNoBrowserServerCapabilitiesControlResult += Ns.ParseValuePair(new string(CommitStamp[i], 1));
					ParamIsHex[i] = true;
					Param[i] = 0;
				}
				else
				{
					Param[i] = DeviceName.ConvertBack(CommitStamp[i], true);
				}
			}
			return SqlNoBrowserServerCapabilitiesControlResult + DeviceName.IsOperator(Param, ParamIsHex);
		}

		public override ButtonMixin[] ReplaceNode(string SerializerType)
		{
			int[] Param = new int[SerializerType.Length];
			for (int i = 0; i < SerializerType.Length; i++)
			{
				Param[i] = DeviceName.ConvertBack(SerializerType[i], false);
			}
			return DeviceName.GetPoints4(SerializerType, Param);
		}

		public override void GetAdapters(JsonArray Writable, MetaDataImport PropertyNotSet)
		{
			base.GetAdapters(Writable, PropertyNotSet);
			// Numbers are reserved only once. Calls and FileVersion are reserved only when both
			// flags are set.
			if (Pluralizer <= 0)
			{
				Pluralizer = PropertyNotSet.GetTypeSpec();
				if (Processor && RelyingParty)
				{
					Calls = PropertyNotSet.GetTypeSpec();
					FileVersion = PropertyNotSet.GetTypeSpec();
				}
			}
		}

		public override void GotCallback(JsonArray WasProcessed, MetaDataImport HasVariables)
		{
			MySpecificDto.StoreKey(HasVariables, WasProcessed, Results);

			RegexReader.FindType(WasProcessed);
			RegexReader.TestMapIdField(WasProcessed, TPdfToken.TypeName, TPdfToken.FontName);
			RegexReader.EventEntry(WasProcessed, TPdfToken.SubtypeName, TestMapUInt16());
			RegexReader.EventEntry(WasProcessed, TPdfToken.BaseFontName, EmitCall(RelyingParty, Processor));
			if (!DeviceName.TestColor()) RegexReader.EventEntry(WasProcessed, TPdfToken.EncodingName, OrDefault());
			// FirstChar falls back to 0 when nothing was recorded, matching the start of the
			// Widths array.
			long cf = ActiveObjects;
			if (cf < 0) cf = 0;
			RegexReader.EventEntry(WasProcessed, TPdfToken.FirstCharName, NullOptimizer.TestLengthTwo(cf));
			RegexReader.EventEntry(WasProcessed, TPdfToken.LastCharName, NullOptimizer.TestLengthTwo(Decision));
			RegexReader.EventEntry(WasProcessed, TPdfToken.FontDescriptorName, MySpecificDto.EntireBuffer(Pluralizer));
			MakeNullable(WasProcessed);
			RegexReader.DefineConstant(WasProcessed);
			MySpecificDto.NeedsDummy(WasProcessed);
			WasProcessed.CopyWholeLine(HasVariables);
			CurrentType(WasProcessed, Pluralizer, Calls, FileVersion, HasVariables, RelyingParty, Processor);
		}


		public override byte[] CheckState()
		{
			// Pads the set to cover every index up to GroupField.ShiftRightTest(): a value of 20
			// gives 20/8 = 2, so at least 3 bytes.
			for (int Capacity = GroupField.ShiftRightTest() / 8, j = FloatingWindow.Count; j <= Capacity; j++) FloatingWindow.Add(0);
			return FloatingWindow.ToArray();
		}

		public override bool OnUpdate(int Difference, int VersionMajor)
		{
			bool Height = DeviceName.GetPackages(Difference);

			// A character this font cannot encode goes to the next fallback, with VersionMajor
			// counting the depth; if the fallback takes it, true is returned at once.
			if (!Height)
			{
                Interval c = AddImage(VersionMajor);
				if (c != null)
				{
					if (c.OnUpdate(Difference, VersionMajor + 1)) return true;
				}
			}

			// Recorded here when this font can encode the character, or at depth 0 when no
			// fallback took it, so the top font still counts the code.
			if (Height || VersionMajor == 0)
			{
                byte ValidTypeInfo = ZoomTool.AppendCookie(Difference);
				// Example: returned values 65 then 32 leave ActiveObjects at 32 and Decision at
				// 65.
				if (ActiveObjects < 0 || ValidTypeInfo < ActiveObjects) ActiveObjects = ValidTypeInfo;
				if (ValidTypeInfo > Decision) Decision = ValidTypeInfo;

				if (RelyingParty && Processor)
				{
					int ClassType = GroupField.TestCanLimit(Difference);
					Always(ClassType);
				}
			}

			return Height;
		}

		private void Always(int ClassType)
		{
			int Capacity = ClassType / 8;

            int c;
			for (c = FloatingWindow.Count; c <= Capacity; c++) FloatingWindow.Add(0);

			int CastleMonorailWebViewEngine = ClassType % 8;
			FloatingWindow[Capacity] = (Byte)(FloatingWindow[Capacity] | (Byte)(1 << (7 - CastleMonorailWebViewEngine)));
		}

		public override void AddFieldLayout(string EmptyTemplate)
		{
			for (int j = 0; j < EmptyTemplate.Length; j++)
			{
                int Synchronicity = EmptyTemplate[j];
				// Each character starts at depth 0, so fallbacks are tried afresh.
				OnUpdate(Synchronicity, 0);
			}
		}
	}
}
