/*
 * Keeps an ordered list of IndexOption column entries for a FirstClass range and fills it from
 * header cells read through a VimUtil, from an optional TTableDefinition, or from both.
 * AppendChange walks the columns SeatTypes through PrimaryContext and passes each name with its
 * settings to CheckIndices, which validates the name and writes the entry. AppendChange then reads
 * a second row to set each column's totals function, label and style. DrawGrid and ComputeHash
 * recognise a formula over the column itself with one of the listed function codes. DrawLine and
 * ReadProperty supply ids and default names for new columns.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EpochRecordDto
	{
		#region Public Methods

		public void GetFakeEvents(IndexOption ReadOutEvents)
		{
			Ovlops.Add(ReadOutEvents);
		}

		internal void Substitute4(int Durable, IndexOption OtherSub)
		{
			Ovlops.Insert(Durable, OtherSub);
		}

		internal void ToTuplePairs(int OutlineWidth, int AssertUser)
		{
			Ovlops.RemoveRange(OutlineWidth, AssertUser);
		}

		public IndexOption this[int SortFly] => Ovlops[SortFly];

		public int PrivateRead => Ovlops.Count;

		public void FindCycles()
		{
			Ovlops.Clear();
		}

		/// <summary>
		/// With NameCache the list is cleared and rebuilt, one entry appended per column. Otherwise
		/// it must already hold PrimaryContext - SeatTypes + 1 entries, so SeatTypes 2 to
		/// PrimaryContext 5 needs 4, or TableColumnsDontMatchRange is reported.
		/// </summary>
		public void AppendChange(ExcelFile OAuthConsumer, FirstClass SpaRoom15, TTableDefinition IsPreserveSig, VimUtil AllFoldings, bool NameCache)
		{
			if (NameCache)
				FindCycles();
			else if (PrivateRead != SpaRoom15.PrimaryContext - SpaRoom15.SeatTypes + 1) XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, SpaRoom15.FdLiteral);

			// Maps each header name, case-insensitively, to the cell where it first appeared, so
			// CheckIndices can name both cells of a repeat.
			Dictionary<string, string> a = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = SpaRoom15.SeatTypes; i <= SpaRoom15.PrimaryContext; i++)
			{
				IndexOption tc = null;
				// A rich-text header contributes its plain Value; a non-string cell leaves s0
				// null, which CheckIndices rejects.
				if (SpaRoom15.CurSizeSize > 0)
				{
					object o0;
					int a4;
					MyService a2 = new MyService { DynamicType = true };
					AllFoldings.TestGenerate(SpaRoom15.Customers, i, -1, out o0, out a4, ref a2);
					string s0 = null;
					TRichString f = o0 as TRichString;
					if (f != null)
					{
						s0 = f.Value;
					}
					else
					{
						s0 = o0 as string;
					}

					// The id defaults to the 1-based column position when rebuilding, and
					// otherwise to -1, which CheckIndices treats as keep the existing id. A
					// definition column at the same position overrides the id, formulas and
					// styles, but the name still comes from the cell.
					int propId = NameCache ? i - SpaRoom15.SeatTypes + 1 : -1;
					TTableFormula? TextMatrix = null;
					string DataCellStyle = "";
					TTableFormula? TotalsRowFormula = null;
					TTotalsRowFunction TotalsRowFunction = TTotalsRowFunction.None;
					string TotalsRowLabel = "";
					string TotalsRowCellStyle = "";

					if (IsPreserveSig != null && i - SpaRoom15.SeatTypes < IsPreserveSig.ColumnCount)
					{
						TTableColumnDefinition column = IsPreserveSig.ColumnFromPos(i - SpaRoom15.SeatTypes);
						propId = column.Id;
						TextMatrix = column.CalculatedColumnFormula;
						DataCellStyle = column.DataCellStyle;
						TotalsRowFormula = column.TotalsRowFormula;
						TotalsRowFunction = column.TotalsRowFunction;
						TotalsRowLabel = column.TotalsRowLabel;
						TotalsRowCellStyle = column.TotalsRowCellStyle;
					}

					tc = CheckIndices(SpaRoom15, NameCache, a, i, s0, propId, TextMatrix, DataCellStyle, TotalsRowFormula, TotalsRowFunction, TotalsRowLabel, TotalsRowCellStyle);
				}
				else if (IsPreserveSig != null)
				{
					if (i - SpaRoom15.SeatTypes >= IsPreserveSig.ColumnCount) XlsMessages.ThrowException(XlsErr.TableColumnsDontMatchRange, SpaRoom15.FdLiteral);
					TTableColumnDefinition column = IsPreserveSig.ColumnFromPos(i - SpaRoom15.SeatTypes);

					tc = CheckIndices(SpaRoom15, NameCache, a, i, column.Name, column.Id, column.CalculatedColumnFormula, column.DataCellStyle,
						column.TotalsRowFormula, column.TotalsRowFunction, column.TotalsRowLabel, column.TotalsRowCellStyle);
				}

				// The cell is read after CheckIndices, so it takes precedence. A formula goes
				// through DrawGrid, and a plain value sets the function marker and becomes the
				// label. A parent style other than Normal replaces the style.
				if (SpaRoom15.KeepDragging > 0 && tc != null)
				{
					int XF;
					MyService a3 = new MyService { DynamicType = true };
					AllFoldings.TestGenerate(SpaRoom15.ContainsKey, i, -1, out object o0, out XF, ref a3);
					TFormula form = o0 as TFormula;

					if (form == null)
					{
						tc.Emit1Data = JsonException.IdentityTest1(o0);
						tc.LockedValue = FoodTypeInfo.LastPublished;
					}
					else
					{
						DrawGrid(SpaRoom15, tc, form);
					}

					string TypeAdapterStyle = OAuthConsumer.GetFormat(XF).ParentStyle;
					if (!string.IsNullOrEmpty(TypeAdapterStyle) && !string.Equals(TypeAdapterStyle, "Normal", StringComparison.InvariantCultureIgnoreCase))
						tc.PhoneNumbers = TypeAdapterStyle;
				}
			}
		}

		/// <summary>
		/// Rejects an empty or repeated name, citing the cell with 1 added to the row and column.
		/// It appends a fresh entry when rebuilding, else updates the entry at the column's
		/// position. The null, &gt; 0 and SaveState tests keep existing values when the source
		/// gives none, and totals settings apply only when IsSystemObject is not positive.
		/// </summary>
		IndexOption CheckIndices(FirstClass RegexValidator, bool Referrer, Dictionary<string, string> SourceVersion, int ReadState, string LastMessage, 
			int InDocument, TTableFormula? RequestedBy, string CallCount, TTableFormula? ErrorPrinter, TTotalsRowFunction TabStrip, string Brands, string OpenDocuments)
		{
			if (string.IsNullOrEmpty(LastMessage)) XlsMessages.ThrowException(XlsErr.TableHeadersMustBeStrings, new TCellAddress(RegexValidator.Customers + 1, ReadState + 1).CellRef);
			if (SourceVersion.TryGetValue(LastMessage, out string lower)) XlsMessages.ThrowException(XlsErr.TableHeadersMustBeUnique, lower, new TCellAddress(RegexValidator.Customers + 1, ReadState + 1).CellRef);
			SourceVersion.Add(LastMessage, new TCellAddress(RegexValidator.Customers + 1, ReadState + 1).CellRef);

			IndexOption tc;
			if (Referrer)
			{
				GetFakeEvents(new IndexOption());
				tc = this[PrivateRead - 1];
			}
			else
			{
				tc = this[ReadState - RegexValidator.SeatTypes];
			}

			tc.DomainToken = LastMessage;
			if (InDocument > 0) tc.IEnumerableOfT = InDocument;
			if (RequestedBy != null) tc.SignedMessages = RequestedBy.Value;
			if (RegexValidator.IsSystemObject <= 0)
			{
				if (ErrorPrinter != null) tc.AlphaBlending = ErrorPrinter.Value;
				if (TabStrip != TTotalsRowFunction.None) tc.LockedValue = GetOrientation(TabStrip);
				SaveState(ref tc.Emit1Data, Brands);
				SaveState(ref tc.PhoneNumbers, OpenDocuments);
			}

			SaveState(ref tc.NumLoBounds, CallCount);
			return tc;
		}

		void SaveState(ref string Stylizer, string WriteTimeout)
		{
			if (!string.IsNullOrEmpty(WriteTimeout))
				Stylizer = WriteTimeout;
		}

		/// <summary>
		/// None maps to the same marker used for a plain value, and Custom to the BufferPtr marker
		/// DrawGrid starts from; unknown values throw ArgumentOutOfRangeException.
		/// </summary>
		FoodTypeInfo GetOrientation(TTotalsRowFunction FindAppData)
		{
			switch (FindAppData)
			{
				case TTotalsRowFunction.None: return FoodTypeInfo.LastPublished;
				case TTotalsRowFunction.Sum: return FoodTypeInfo.INFINITE;
				case TTotalsRowFunction.Min: return FoodTypeInfo.DefaultBlendOp;
				case TTotalsRowFunction.Max: return FoodTypeInfo.CharSetAuto;
				case TTotalsRowFunction.Average: return FoodTypeInfo.LogOut;
				case TTotalsRowFunction.Count: return FoodTypeInfo.DataRecord;
				case TTotalsRowFunction.CountNums: return FoodTypeInfo.HTBOTTOM;
				case TTotalsRowFunction.StdDev: return FoodTypeInfo.ElementStart;
				case TTotalsRowFunction.Variance: return FoodTypeInfo.InlineArg;
				case TTotalsRowFunction.Custom: return FoodTypeInfo.BufferPtr;
				default: throw new ArgumentOutOfRangeException("totalsRowFunction", FindAppData, null);
			}
		}

		/// <summary>
		/// Stays at the custom marker unless the formula has exactly three tokens: an Output1, a
		/// reference that ComputeHash matches to this column, and a number from 100 up to 199 whose
		/// truncated value is a listed code. Codes 106 and 108 stay custom, and only custom entries
		/// keep the token data in OldTextLength.
		/// </summary>
		void DrawGrid(FirstClass InnerContent, IndexOption EmptySubject, TFormula TheBool2)
		{
			EmptySubject.LockedValue = FoodTypeInfo.BufferPtr;
			if (TheBool2.EndTimeOfDay.TokenNotFound == 3 && TheBool2.EndTimeOfDay.LocateOrder(2) is Output1 
			    && ComputeHash(InnerContent, TheBool2.EndTimeOfDay.LocateOrder(1) as NewEvent, EmptySubject.DomainToken) 
			    && TheBool2.EndTimeOfDay.LocateOrder(0) is FlexCel.Core.ProcessState t)
			{
				double d = t.GetTagByName();
				if (d >= 100 && d < 200)
				{
					switch ((int)d)
					{
						case 101: //AVERAGE
							EmptySubject.LockedValue = FoodTypeInfo.LogOut;
							break;
						case 103: //COUNT
							EmptySubject.LockedValue = FoodTypeInfo.DataRecord;
							break;
						case 104: //MAX
							EmptySubject.LockedValue = FoodTypeInfo.CharSetAuto;
							break;
						case 105: //MIN
							EmptySubject.LockedValue = FoodTypeInfo.DefaultBlendOp;
							break;
						case 107: //STDDEV
							EmptySubject.LockedValue = FoodTypeInfo.ElementStart;
							break;
						case 109: //SUM (without hidden rows)
							EmptySubject.LockedValue = FoodTypeInfo.INFINITE;
							break;
						case 110: //VAR
							EmptySubject.LockedValue = FoodTypeInfo.InlineArg;
							break;
						case 102: //COUNTNUMS
							EmptySubject.LockedValue = FoodTypeInfo.HTBOTTOM;
							break;
					}
				}
			}

			if (EmptySubject.LockedValue == FoodTypeInfo.BufferPtr)
			{
				EmptySubject.OldTextLength = new FlexCel.Core.CSharpUtil(TheBool2.EndTimeOfDay.ObjectParse(), TheBool2.EndTimeOfDay.GetAllServers());
			}
			else
			{
				EmptySubject.OldTextLength = null;
			}
		}

		/// <summary>
		/// Accepts only a reference with OriginalString -1, whose table name, if given, equals
		/// FdLiteral. Its rendered text, minus one pair of outer brackets, must equal the column
		/// name case-sensitively: [Sales] matches Sales.
		/// </summary>
		bool ComputeHash(FirstClass RealObject, NewEvent Mapped1, string NullOne)
		{
			if (Mapped1 == null) return false;
			if (Mapped1.OriginalString != -1) return false; //the column might be different or at a different relative position.
			if (!string.IsNullOrEmpty(Mapped1.WriterList) && Mapped1.WriterList != RealObject.FdLiteral) return false;

			TFlxFormulaErrorValue error;
			string s = Mapped1.DoMouseDown(true, RealObject.TrySettingId(null), null, -1, out error);
			if (s == null) return false;
			if (s.StartsWith("[")	&& s.EndsWith("]")) s = s.Substring(1, s.Length - 2);
			if (s != NullOne) return false;
			if (error != (TFlxFormulaErrorValue)255) return false;
			return true;
		}
		#endregion

		#region Private Methods
		internal string ReadProperty(int MainBundlePath)
		{
			return "Column" + MainBundlePath;
		}

		/// <summary>
		/// Returns at least count + 1, above every stored id and above N in any name ColumnN
		/// (prefix matched case-insensitively). Entries with id 5 named Price, then id 1 named
		/// Column7, move the result 3, 6, 8.
		/// </summary>
		internal int DrawLine()
		{
			int NextId = PrivateRead + 1;
			for (int i = 0; i < PrivateRead; i++)
			{
				if (this[i].IEnumerableOfT >= NextId) NextId = this[i].IEnumerableOfT + 1;
				if (this[i].DomainToken.StartsWith("column", StringComparison.OrdinalIgnoreCase))
				{
					if (int.TryParse(this[i].DomainToken.Substring("column".Length), out int n) && n >= NextId) NextId = n + 1;
				}
			}
			return NextId;
		}

		#endregion
		readonly List<IndexOption> Ovlops = new List<IndexOption>();
	}
}
