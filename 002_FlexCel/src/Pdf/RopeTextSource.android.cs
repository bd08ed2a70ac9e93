/*
 * Maps a font name to one of four standard families, then measures, splits and writes text in that
 * family. The constructor picks the family name and its tables: FixedValue holds per-byte widths
 * and Params holds pair values. DependsOnIis and LocalVariable measure byte runs with these
 * tables. The overrides return per-family constants, and PullWrapped writes the font dictionary
 * using the name built by RequestEvents.
 */
namespace FlexCel.Pdf
{
	internal class RopeTextSource : BackingField
	{
		public RopeTextSource(FlexCel.Core.TUIFont TagCacheData, int FullLength, bool SubName, EnumTypeExpr SymbolFile) : base(TagCacheData, FullLength, SubName, SymbolFile)
		{
			// The name loses its spaces, is upper-cased and is wrapped in semicolons, so only a
			// whole entry matches: ";ARIAL;" is not found in ";ARIALNARROW;".
			string s = ";" + TagCacheData.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(s, System.StringComparison.Ordinal) >= 0)
			{
				LoginView = TPdfTokens.GetString(TPdfToken.PsSymbol);
				PTable = NullableInfo.EnvVar2Value;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(s, System.StringComparison.Ordinal) >= 0)
			{
				LoginView = TPdfTokens.GetString(TPdfToken.PsTimes);
				PTable = NullableInfo.DefaultPooled;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(s, System.StringComparison.Ordinal) >= 0)
			{
				LoginView = TPdfTokens.GetString(TPdfToken.PsCourier);
				PTable = NullableInfo.TcpEnvelope;
			}
			else 
			{
				LoginView = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				PTable = NullableInfo.Channels;
			}

			FixedValue = MyEndpoints.GetItems(PTable, GlobalLevel);
			if (EqualsArray) Params = MyEndpoints.GetTriggerKeys(PTable, GlobalLevel);
		}

		protected override FlexCel.Core.TUIFontStyle HttpService {get {return FlexCel.Core.TUIFontStyle.Regular;}}
		internal override QuartzServer DependsOnIis(MyBehavior Highlight, int DecimalRange, int YOffset, bool ZoomCollection)
		{
			// The run is cut after each adjacent byte pair that has a Params entry. Each piece
			// keeps its summed width and that pair's value. For three bytes where only pair (0,1)
			// has value -50, the pieces are byte 0 (width w0, -50) and bytes 1-2 (width w1+w2, 0).
			if (ZoomCollection && YOffset > 0) 
			{
				QuartzServer gr = new QuartzServer();	
				int InitStart = 0;
				double Width = 0;
				for (int i = 1; i < YOffset; i++)
				{
					Width += RetryEx.ReadName(Highlight.ExecuteImpl[DecimalRange + i - 1], FixedValue);
					uint Diff = RetryEx.TrimRight(Highlight.ExecuteImpl[DecimalRange + i - 1], Highlight.ExecuteImpl[DecimalRange + i]);
					if (!Params.TryGetValue(Diff, out int EndTag)) continue;
                    gr.Children.Add(new CodeException(NotHandled.ForwardTo(FlexCel.Core.FakePolicy2.ToIPEndPoint(Highlight.ExecuteImpl, DecimalRange + InitStart, i - InitStart)), 0, 0, Width, EndTag, 0, 0));
                    InitStart = i;
                    Width = 0;
				}

				// The last byte has no following pair, so its width is added here and the final
				// piece carries no pair value.
				Width += RetryEx.ReadName(Highlight.ExecuteImpl[DecimalRange + YOffset - 1], FixedValue);
				gr.Children.Add(new CodeException(NotHandled.ForwardTo(FlexCel.Core.FakePolicy2.ToIPEndPoint(Highlight.ExecuteImpl, DecimalRange + InitStart, YOffset - InitStart)), 0, 0, Width, 0, 0, 0));
				return gr;
			}

			// Otherwise the whole run becomes one entry, measured by LocalVariable.
			return new QuartzServer(NotHandled.ForwardTo(FlexCel.Core.FakePolicy2.ToIPEndPoint(Highlight.ExecuteImpl, DecimalRange, YOffset)), LocalVariable(Highlight, ZoomCollection, DecimalRange, YOffset));
		}

		private string RequestEvents()
		{
			string TempFontName = "/" + LoginView;
			
			// The comparison starts at index 1 to skip the slash, so it tests whether the family
			// is PsTimes. That family names its plain and italic variants PsRoman and PsItalic
			// instead of no suffix and PsOblique.
			if (string.Compare(TempFontName, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, TempFontName.Length, System.StringComparison.Ordinal) == 0)
			{
				//Sucks, but all fonts have different names in the PDF.
				if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Bold) != 0)
					{
						TempFontName += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					}
					else
					{
						TempFontName += TPdfTokens.GetString(TPdfToken.PsItalic);
					}
				}
				else
				{
					if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Bold) != 0)
					{
						TempFontName += TPdfTokens.GetString(TPdfToken.PsBold);
					}
					else
					{
						TempFontName += TPdfTokens.GetString(TPdfToken.PsRoman);
					}
				}
			}
			else if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Italic) != 0)
			{
				if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Bold) != 0)
				{
					TempFontName += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
				}
				else
				{
					TempFontName += TPdfTokens.GetString(TPdfToken.PsOblique);
				}
			}
			else
			{
				if ((GlobalLevel & FlexCel.Core.TUIFontStyle.Bold) != 0)
				{
					TempFontName += TPdfTokens.GetString(TPdfToken.PsBold);
				}
			}

			return TempFontName;
		}

		private static string SplitScopes()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		public override BackingField WriteRowCount(int HasShopVerb, int SomeCoolValue)
		{
			// Returns this font when ProcessOrder accepts HasShopVerb. Otherwise it asks the next
			// font from GetYFromValue, with the index raised by one, and returns null when there
			// is none.
			if (FlexCel.Core.FakePolicy2.ProcessOrder(HasShopVerb)) return this;
			BackingField Child = GetYFromValue(SomeCoolValue);
			return Child?.WriteRowCount(HasShopVerb, SomeCoolValue + 1);
		}

		public override double LocalVariable(MyBehavior AcceptLanguage, bool CamelCased, int UnixEpoch, int HasBounds)
		{
			// The bytes are widened to ints for IsClose, which also receives the tables, the value
			// 1000 and a flag array of the same length that starts all false.
			byte[] Text = FlexCel.Core.FakePolicy2.ToIPEndPoint(AcceptLanguage.ExecuteImpl, UnixEpoch, HasBounds);
			int[] ByteWidth = new int[Text.Length];
			bool[] SectionEnded = new bool[Text.Length];

			for (int i = 0; i < Text.Length; i++)
			{
				ByteWidth[i] = Text[i];
			}

			return RetryEx.IsClose(ByteWidth, CamelCased, FixedValue, Params, 1000, SectionEnded);
		}

		/// <summary>
		/// Each array has four entries and is read by (int)PTable, so its order must follow the
		/// numeric values of the NullableInfo members chosen in the constructor.
		/// </summary>
		private static readonly int[] VariableRefA = new int[]{683, 718, 693, 629};
		private static readonly int[] MethodLists = new int[]{217, 207, 216, 157};
		private static readonly int[] RestartService = new int[]{-100, -100, -100, -100};
		private static readonly int[] JsPath = new int[]{50, 50, 50, 50};
		private static readonly int[] OriginalSize = new int[]{150, 150, 150, 150};

		public override double PEVerify()
		{
			return OriginalSize[(int)PTable];
		}
		public override double GetValueText()
		{
			return VariableRefA[(int)PTable];
		}
		public override double GetChars()
		{
			return MethodLists[(int)PTable];
		}

		public override double OnInlineBranch()
		{
			return RestartService[(int)PTable];
		}

		public override double SetImportAlias()
		{
			return JsPath[(int)PTable];
		}

		public override double GetLines5()
		{
			return 0;
		}

		public override double ClearNextWrite()
		{
			return 0;
		}

		public override void PullWrapped(SimpleObjectC IntentName, ArraySeq_bool ShowSpinner)
		{
			// Opens object LoBounds, writes the Type, Subtype, BaseFont and Encoding entries, then
			// makes the same two closing calls as QueryCommand.IsTimeIncluded.
			CV_fldattr.SetIsChecked(ShowSpinner, IntentName, LoBounds);
			ReplayStorage.InferWithType(IntentName);
			ReplayStorage.CreateEventA(IntentName, TPdfToken.TypeName, TPdfToken.FontName);
			ReplayStorage.CreateEventA(IntentName, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			ReplayStorage.ShowNodes(IntentName, TPdfToken.BaseFontName, RequestEvents());
			ReplayStorage.ShowNodes(IntentName, TPdfToken.EncodingName, SplitScopes());
			ReplayStorage.ForwardEmail(IntentName);
			CV_fldattr.TestBookmark(IntentName);
		}

		private readonly NullableInfo PTable;
		private readonly int[] FixedValue;
		[FlexCel.Core.Borrower]
		private readonly EventMapTable Params;
	}
}
