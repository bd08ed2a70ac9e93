/*
 * Draws text with one of the standard PDF fonts rather than an embedded one. The constructor maps
 * the requested font name to a Symbol, Times, Courier or Helvetica family. That family selects the
 * fixed metric values returned by the overrides and the width and pair tables loaded from
 * XXHashUnsafe. GuidToString and ColumnText measure text with those tables, and GuidToString
 * splits a run wherever a listed pair occurs. SimpleIntTest writes a Type1 font dictionary whose
 * BaseFont name GetToken builds from the family plus the bold and italic flags.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class DifferentItem: EdgeDetectData
	{
		/// <summary>
		/// Family chosen in the constructor. Its numeric value indexes the four-entry metric arrays
		/// below, so each array needs one entry per family value.
		/// </summary>
		private readonly UnaryMutator IdConvention;

		private readonly int[] TypeScope;
		private static readonly int[] SyncObject = new int[] {683, 718, 693, 629};
		private static readonly int[] DefaultSchema = new int[] {217, 207, 216, 157};
		private static readonly int[] Unchanged = new int[] {-100, -100, -100, -100};
		private static readonly int[] Sequence = new int[] {50, 50, 50, 50};
		private static readonly int[] StateChanges = new int[] {150, 150, 150, 150};
		/// <summary>
		/// Pair table keyed by the value IgeMacMenu.SetPromptTags builds from two adjacent
		/// characters. It is loaded only when RowKey is set.
		/// </summary>
		[Borrower]
		private readonly EventStatus CommitSettings;

		public DifferentItem(TUIFont NoDefaultValue, int IsInvalid, bool MatchIndex, Substitute BackTitle)
			: base(NoDefaultValue, IsInvalid, MatchIndex, BackTitle)
		{
			// Example: "Times New Roman" becomes ";TIMESNEWROMAN;". The semicolons mean a name
			// matches only a whole entry bounded by semicolons in the token list, never part of a
			// longer name.
			string sname = ";" + NoDefaultValue.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";
			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(sname, StringComparison.Ordinal) >= 0)
			{
				CreationDate = TPdfTokens.GetString(TPdfToken.PsSymbol);
				IdConvention = UnaryMutator.ExtensionType;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(sname, StringComparison.Ordinal) >= 0)
			{
				CreationDate = TPdfTokens.GetString(TPdfToken.PsTimes);
				IdConvention = UnaryMutator.Associate;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(sname, StringComparison.Ordinal) >= 0)
			{
				CreationDate = TPdfTokens.GetString(TPdfToken.PsCourier);
				IdConvention = UnaryMutator.FirstToSecond;
			}
			else
			{
				// Any name not found in the three lists falls back to Helvetica.
				CreationDate = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				IdConvention = UnaryMutator.NoDuration;
			}

			TypeScope = XXHashUnsafe.PopFront(IdConvention, DieException);

			if (RowKey)
			{
				CommitSettings = XXHashUnsafe.BeginAbortCopy(IdConvention, DieException);
			}
		}

		protected override TUIFontStyle String3
		{
			get { return TUIFontStyle.Regular; }
		}

		internal override TFChunkReader GuidToString(SparkleKeys Sharing, int ConcreteType, int InnerContent, bool NewStartTime)
		{
			// Kerned path: each adjacent pair is looked up, and the run is cut after the first
			// character of every pair found. Each chunk carries its accumulated width and that
			// pair's value.
			if (NewStartTime && InnerContent > 0)
			{
				TFChunkReader ret = new TFChunkReader();
				int lastKerning = 0;
				double v = 0;
				for (int i = 1; i < InnerContent; i++)
				{
					// The width of character i - 1 is added before its pair with character i is
					// checked, so the chunk being closed includes that character.
					v += IgeMacMenu.CreateSlider(Sharing.HandlePackage[ConcreteType + i - 1], TypeScope);                    
					UInt32 offsetBack = checked(IgeMacMenu.SetPromptTags(Sharing.HandlePackage[ConcreteType + i - 1], Sharing.HandlePackage[ConcreteType + i]));
					int ofspt;
					if (CommitSettings.TryGetValue(offsetBack, out ofspt))
					{
						ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CheckNaming(InsertedNode.PopMode(Sharing.HandlePackage, ConcreteType + lastKerning, i - lastKerning)), 0, 0, v, ofspt, 0, 0));
						lastKerning = i;
						v = 0;
					}
				}

				// The last character has no following pair, so its width is added here. Example:
				// with three characters where only the first pair is found, the chunks are [0,1)
				// carrying the pair value and [1,3) carrying 0.
				v += IgeMacMenu.CreateSlider(Sharing.HandlePackage[ConcreteType + InnerContent - 1], TypeScope);
				ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CheckNaming(InsertedNode.PopMode(Sharing.HandlePackage, ConcreteType + lastKerning, InnerContent - lastKerning)), 0, 0, v, 0, 0, 0));
				return ret;
			}
         
			// Without kerning, or for an empty run, the text stays as one chunk measured by
			// ColumnText.
			return new TFChunkReader(MvxDebugTrace.CheckNaming(InsertedNode.PopMode(Sharing.HandlePackage, ConcreteType, InnerContent)), ColumnText(Sharing, NewStartTime, ConcreteType, InnerContent));
		}

		private string GetToken()
		{
			string ret = "/" + CreationDate;
			// Checks whether the name after the slash equals the Times name. Times uses Roman,
			// Bold, Italic and BoldItalic suffixes. Other families use Bold, Oblique and
			// BoldOblique, and get no suffix when regular.
			if (String.Compare(ret, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, ret.Length, StringComparison.Ordinal) == 0)
			{
				if ((DieException & TUIFontStyle.Italic) != 0)
				{
					if ((DieException & TUIFontStyle.Bold) != 0)
					{
						ret += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					}
					else
					{
						ret += TPdfTokens.GetString(TPdfToken.PsItalic);
					}
				}
				else if ((DieException & TUIFontStyle.Bold) != 0)
				{
					ret += TPdfTokens.GetString(TPdfToken.PsBold);
				}
				else
				{
					ret += TPdfTokens.GetString(TPdfToken.PsRoman);
				}
			}
			else
			{
				if ((DieException & TUIFontStyle.Italic) != 0)
				{
					if ((DieException & TUIFontStyle.Bold) != 0)
					{
						ret += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					}
					else
					{
						ret += TPdfTokens.GetString(TPdfToken.PsOblique);
					}
				}
				else if ((DieException & TUIFontStyle.Bold) != 0)
				{
					ret += TPdfTokens.GetString(TPdfToken.PsBold);
				}
			}
			return ret;
		}

		private static string EndProperty()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		public override EdgeDetectData SetParamProps(int FirstItem, int AlsoInPath)
		{
			// Returns the first font in the chain, starting with this one, that accepts the
			// character. GetChar(AlsoInPath) supplies the next candidate, and null ends the
			// search.
			if (InsertedNode.AddPInvokeInfo(FirstItem))
			{
				return this;
			}

			EdgeDetectData next = GetChar(AlsoInPath);
			return next == null ? null : next.SetParamProps(FirstItem, AlsoInPath + 1);
		}

		public override double ColumnText(SparkleKeys AsInt64, bool Recipients, int NoSkipPrompt, int SpaRoom7)
		{
			byte[] str = InsertedNode.PopMode(AsInt64.HandlePackage, NoSkipPrompt, SpaRoom7);

			int[] v = new int[str.Length];
			bool[] round = new bool[str.Length];
			for (int i = 0; i < str.Length; i++)
			{
				v[i] = str[i];
			}

			// Measures the raw byte values with the family width table, the pair table and a scale
			// of 1000; every round flag stays false.
			return IgeMacMenu.LoadBaml(v, Recipients, TypeScope, CommitSettings, 1000, round);
		}

		public override double TryWithKey()
		{
			return StateChanges[(int) IdConvention];
		}

		public override double ShowAll()
		{
			return SyncObject[(int) IdConvention];
		}

		public override double VariableCurly()
		{
			return DefaultSchema[(int) IdConvention];
		}

		public override double ToBigInt()
		{
			return Unchanged[(int) IdConvention];
		}

		public override double GetRawValue()
		{
			return Sequence[(int) IdConvention];
		}

		public override double FlushTests()
		{
			return 0;
		}

		public override double InsertCalendar()
		{
			return 0;
		}

		public override void SimpleIntTest(ModuleWriter Something, ActivityDay ProgressDialog)
		{
			LogRecordType.InSearch1(ProgressDialog, Something, LastRead);
			DefaultSource.Invert(Something);
			DefaultSource.TestOneMinute(Something, TPdfToken.TypeName, TPdfToken.FontName);
			// Only the name and encoding are written here; no FontDescriptor or widths are emitted
			// for these fonts.
			DefaultSource.TestOneMinute(Something, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			DefaultSource.InitResolver(Something, TPdfToken.BaseFontName, GetToken());
			DefaultSource.InitResolver(Something, TPdfToken.EncodingName, EndProperty());
			DefaultSource.ProcessSend(Something);
			LogRecordType.TestInt64RefId(Something);
		}
	}
}
