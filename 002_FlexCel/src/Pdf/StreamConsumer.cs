/*
 * Supporting types for PDF output. StreamConsumer gathers the id ranges of one sheet and reports
 * them as one structure tag. SuperClassA loads the text of each TPdfToken from resources once.
 * EvalState turns a map of character codes to Unicode values into ToUnicode CMap bfchar and
 * bfrange sections, using EventResult for values with extra code points. JsonCodec writes a
 * graphics state with an alpha value and an optional luminosity soft mask form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
	#region GoogleConsumer

	internal class StreamConsumer
	{
		public readonly int NumLoBounds;
		private readonly GoogleConsumer Filetype;
		public List<HttpParameter> FastDecode = new List<HttpParameter>();
		private readonly TSheetType NicknameRow;

		/// <summary>
		/// Filetype exists only when Release &gt; 0; ApplyDefaults reads it without a check, so
		/// test IsAutoClass first.
		/// </summary>
		internal StreamConsumer(int SimpleProperty, int Release, int ReflectedType, int WriteCount3, int IntegralSets, bool IsRuntime, TSheetType ViewState)
		{
			NumLoBounds = SimpleProperty;
			NicknameRow = ViewState;
			if (Release > 0) Filetype = new GoogleConsumer(Release, ReflectedType, WriteCount3, IntegralSets, IsRuntime);
		}

		internal void FindChildren(HttpParameter Statuses)
		{
			FastDecode.Add(Statuses);
		}

		/// <summary>
		/// The id list is a lazy iterator, so it reflects FastDecode as it stands when AddStructTag
		/// enumerates it.
		/// </summary>
		internal void ShouldMatch(int SnapshotAge, IPdfTagger AdminDistrict2)
		{
			if (Filetype != null) Filetype.ToPercent(NumLoBounds, AdminDistrict2);
			AdminDistrict2.AddStructTag(NumLoBounds, SnapshotAge, JobsResumed(), GetFileBytes(), null);
		}

		/// <summary>
		/// Other and any unlisted value fall back to Worksheet.
		/// </summary>
		private String GetFileBytes()
		{
			switch (NicknameRow)
			{
				case TSheetType.Chart:
					return "Chartsheet";
				case TSheetType.Dialog:
					return "Dialogsheet";
				case TSheetType.Macro:
					return "Macrosheet";
				default:
				case TSheetType.Other:
					return "Worksheet";

			}
		}

		/// <summary>
		/// Yields Filetype's ids first, then each FastDecode item's ids in order; e.g. SpanStack 5
		/// with ReadRoles 2 and one item at 20 with AllStatistics 3 gives 5, 6, 20, 21, 22.
		/// </summary>
		private IEnumerable<int> JobsResumed()
		{
			if (Filetype != null)
			{
				for (int i = 0; i < Filetype.ReadRoles; i++)
				{
					yield return Filetype.SpanStack + i;
				}
			}

			for (int i = 0; i<FastDecode.Count;i++)
			{
				for (int j = 0; j < FastDecode[i].AllStatistics; j++)
				{
					yield return FastDecode[i].PendingEvents + j;
				}
			}
		}
		internal int ApplyDefaults()
		{
			return Filetype.Establised;
		}

		internal void EnsureContains(int ResponseText, int ConceptId, int SearchMode)
		{
			if(SearchMode == 0 || Filetype == null) return;
			Filetype.AssignSeats(ResponseText, ConceptId, SearchMode);
		}

		public bool IsAutoClass { get { return Filetype != null; } }
	}
	#endregion

	internal static class SuperClassA
	{
		#region Static members

		#region StaticArrays

		public static string ParseUnicode(TPdfToken RParToken)
		{
			return InputBus[(int)RParToken];
		}

		/// <summary>
		/// Runs once, when the class is first used: each TPdfToken value is looked up by its name
		/// in the FlexCel.Pdf.pdftokens resources and stored at its integer value, so every value
		/// must be below 338; a name missing from the resources leaves null.
		/// </summary>
		private static string[] TypeDefField()
		{
			System.Resources.ResourceManager Content = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", BindingProxy.HandleWhere());

			Array Rel = MainForm.BlogCodeSample(typeof(TPdfToken));

			String[] rr = new String[338];
			foreach (TPdfToken s in Rel)
			{
				string r = Content.GetString(s.ToString());
				rr[(int)s] = r;
			}
			return rr;
		}


		private static readonly string[] InputBus = TypeDefField();


		#endregion // StaticArrays

		internal static readonly string CbBlock = '\n'.ToString();
		#endregion
	}

	internal class DynamicLoader : List<int>
	{
		internal DynamicLoader(ICollection<int> Rating): base(Rating){}
	}

	/// <summary>
	/// A primary value plus optional extra values; NamespaceToken counts them all, ReadFor(0)
	/// returns the primary and ReadFor(n) the n-th extra.
	/// </summary>
	internal struct EventResult
	{
		public readonly int MyPoints;
		public readonly int[] OpenSocial;

		public EventResult(int OptionalInput)
		{
			MyPoints = OptionalInput;
			OpenSocial = null;
		}

		public EventResult(int OptAttributes, int[] SourceFooValue)
		{
			MyPoints = OptAttributes;
			OpenSocial = SourceFooValue;
		}

		public int NamespaceToken
		{
			get
			{
				if (OpenSocial == null) return 1;
				return 1 + OpenSocial.Length;
			}
		}

		internal int ReadFor(int CreatorMaps)
		{
			if (CreatorMaps == 0) return MyPoints;
			return OpenSocial[CreatorMaps - 1];
		}
	}

	#region EvalState

	internal class EvalState
	{
		private readonly Dictionary<int, EventResult> TimeRemaining;
		
		public EvalState()
		{
			TimeRemaining = new Dictionary<int, EventResult>();
		}

		/// <summary>
		/// Code 0 is always stored as value 0, replacing any earlier entry and ignoring
		/// IsConditional; any other code keeps its first definition.
		/// </summary>
		public void DefineDocument(int CCFormat, EventResult IsConditional)
		{
			if (CCFormat == 0)
			{
				TimeRemaining[0] = new EventResult(0);
				return;
			}
			if (TimeRemaining.ContainsKey(CCFormat)) return;
			TimeRemaining[CCFormat] = IsConditional;
		}

		/// <summary>
		/// At least four uppercase hex digits in angle brackets, e.g. 65 gives &lt;0041&gt;.
		/// </summary>
		private static String TestBsonArray(int CredentialData)
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}>", CredentialData);
		}

		

		/// <summary>
		/// Walks the sorted codes and groups consecutive ones into runs; the extra pass at nn ==
		/// gg.Count (index MMEnd, value 0) is never consecutive, so it flushes the last run. A
		/// one-code run becomes a bfchar line &lt;code&gt;&lt;value&gt;. A longer run becomes a
		/// bfrange line: &lt;start&gt;&lt;end&gt;&lt;first value&gt; when each value is one more
		/// than the previous, otherwise an array of every value. An empty map gives an empty
		/// string.
		/// </summary>
		public string TestSetByIndex()
		{
			StringBuilder oo = new StringBuilder();
			StringBuilder MM = new StringBuilder();

			DynamicLoader gg = new DynamicLoader(TimeRemaining.Keys);
			
			gg.Sort();

			if (gg.Count <= 0) return String.Empty;

			int mm = 0;
			int rr = 0;
			int MMStart = Convert.ToInt32(gg[0], System.Globalization.CultureInfo.InvariantCulture);
			int MMEnd = MMStart;
			EventResult FinalValue = TimeRemaining[MMStart];
			bool RangeEq = true;

			for (int nn = 1; nn <= gg.Count; nn++)
			{
				int thisIndex = nn == gg.Count ? MMEnd : gg[nn];
				EventResult thisV = nn == gg.Count ? new EventResult(0) : TimeRemaining[thisIndex];
				bool IsRangeEq = thisV.OpenSocial == null && FinalValue.OpenSocial == null && thisV.MyPoints == FinalValue.MyPoints + 1 && (thisV.MyPoints & 0xFF) != 0 && (thisIndex & 0xFF)!=0; //Just compress ranges that are different in the last byte.
				// A code whose low byte is 0 always starts a new run, so no run crosses a 256-code
				// boundary. A value that does not increment may still join when the run is already
				// in array form or would span at most three codes. Example: 0x41→0x61, 0x42→0x62,
				// 0x43→0x63 gives <0041><0043><0061>, but 0x41→0x61, 0x42→0x70 gives <0041><0042>
				// with an array of <0061> and <0070>.
				if (MMEnd + 1 == thisIndex && (thisIndex & 0xFF) != 0 && ((!RangeEq || thisIndex - MMStart < 3) || IsRangeEq)) //Compress a different value only if it is needed to not break a range. In this case if range start is 3 characters I always use it.
				{
					MMEnd = thisIndex;
					if (RangeEq) RangeEq = IsRangeEq;
					FinalValue = thisV;
					continue;
				}

				if (MMStart < MMEnd)
				{
					MM.Append(TestBsonArray(MMStart));
					MM.Append(TestBsonArray(MMEnd));
					if (RangeEq) MM.Append(TestBsonArray(CreateViews(TimeRemaining[MMStart].MyPoints)));
					else
					{
						MM.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
						for (int i = MMStart; i <= MMEnd; i++)
						{
							MM.Append(TestTarget(TimeRemaining[i]));
						}
						MM.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
					}
					
					MM.Append(SuperClassA.CbBlock);
					mm++;
				}
				else
				{
					oo.Append(TestBsonArray(MMStart));
					oo.Append(TestTarget(TimeRemaining[MMStart]));
					oo.Append(SuperClassA.CbBlock);
					rr++;
				}
				MMEnd = thisIndex;
				MMStart = thisIndex;
				RangeEq = true;
				FinalValue = thisV;
			}
			String rValue = String.Empty;
			// Each section is prefixed with its entry count, as CMap syntax requires.
			if (rr > 0) rValue += rr.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfchar) + "\n" + oo.ToString() + TPdfTokens.GetString(TPdfToken.endbfchar) + "\n";
			if (mm > 0) rValue += mm.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.beginbfrange) + "\n" + MM.ToString() + TPdfTokens.GetString(TPdfToken.endbfrange) + "\n";
			return rValue;
		}

		/// <summary>
		/// Packs a code point as UTF-16 units, high unit first: 0x1F600 becomes 0xD83D then 0xDE00,
		/// printed as D83DDE00. The shift pushes the high unit into the sign bit, but hex
		/// formatting prints the same bits.
		/// </summary>
		private static int CreateViews(int StringB)
		{
			if (StringB < 0x10000) return StringB;

			StringB -= 0x10000;
			return ((0xD800 + (StringB / 0x400)) << 16) + (0xDC00 + (StringB % 0x400));
		}



		/// <summary>
		/// Extra values go inside the same brackets as the primary value; more than 254 extras
		/// raises ErrInvalidUnicodeConversion.
		/// </summary>
		private static string TestTarget(EventResult StartDate)
		{
			if (StartDate.OpenSocial == null) return TestBsonArray(CreateViews(StartDate.MyPoints));
			if (StartDate.OpenSocial.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);
			StringBuilder sb = new StringBuilder(String.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}", CreateViews(StartDate.MyPoints)));
			for (int i = 0; i < StartDate.OpenSocial.Length; i++)
			{
				sb.Append(String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X4}", CreateViews(StartDate.OpenSocial[i])));
			}
			sb.Append(">");
			return sb.ToString();
		}

		internal bool IsAmbiguous(int SelectNone)
		{
			return TimeRemaining.ContainsKey(SelectNone);
		}
	}
	#endregion

	#region JsonCodec

	/// <summary>
	/// One graphics state resource. SocketError numbers its name, EmailTextBox is an alpha from 0
	/// to 255 written under the AddressTaken key, and DOUBLE.MetaField, when not null, is the
	/// content of a mask form whose bounding box is DeclaredKey.
	/// </summary>
	internal class JsonCodec : IComparable
	{
		private readonly int SocketError;
		private int LineStart;
		private RegistryImport DOUBLE;
		private readonly string DeclaredKey;
		private int File2Contents;
		private readonly int EmailTextBox;
		private readonly TPdfToken AddressTaken;

		public JsonCodec(int ConfigPath, int AutoCreate, TPdfToken TokenValidator, RegistryImport ExpectedUser, string IsErrorEnabled)
		{
			SocketError = ConfigPath;
			EmailTextBox = AutoCreate;
			AddressTaken = TokenValidator;
			DOUBLE = ExpectedUser;
			DeclaredKey = IsErrorEnabled;
		}

		public void NestedType(MD5Wrapper SpaRoom5)
		{
			MdbReader.ToTimeSpan(SpaRoom5, Actions + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}

		/// <summary>
		/// LineStart is taken from SnapshotTime on the first call only and reused after that;
		/// TestBsonInt32 relies on it having been set here.
		/// </summary>
		public void StatusMessage7(MD5Wrapper Version2, NilExpr SnapshotTime)
		{
			MdbReader.PersistCommit(Version2, Actions + " ");
			if (LineStart <= 0) LineStart = SnapshotTime.ToHtmlString();
			ConstantFold.ETagHeader(Version2, LineStart);
		}

		public string Actions
		{
			get { return TPdfTokens.GetString(TPdfToken.GStatePrefix) + SocketError.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// Writes the state object under LineStart with the alpha scaled to 0..1, e.g. 128 gives
		/// 128/255 ≈ 0.502. With a mask, it reserves File2Contents and writes the SMask dictionary.
		/// After closing the object it writes the form through GetLoggerTest, which needs
		/// File2Contents set first.
		/// </summary>
		public void TestBsonInt32(MD5Wrapper TimeoutDefault, NilExpr TabCount)
		{
			ConstantFold.AddKeyword(TabCount, TimeoutDefault, LineStart);
			HttpBootstrap.TryGetByFirst(TimeoutDefault);
			HttpBootstrap.GetStream(TimeoutDefault, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			HttpBootstrap.AsInLastLine(TimeoutDefault, AddressTaken, AddWriter.AtomHat1(EmailTextBox/255.0));
			
			if (DOUBLE.MetaField != null)
			{
				File2Contents = TabCount.ToHtmlString();
				
				MdbReader.ToTimeSpan(TimeoutDefault, TPdfTokens.GetString(TPdfToken.SMaskName));
				HttpBootstrap.TryGetByFirst(TimeoutDefault);
				HttpBootstrap.GetStream(TimeoutDefault, TPdfToken.TypeName, TPdfToken.MaskName);
				HttpBootstrap.GetStream(TimeoutDefault, TPdfToken.SName, TPdfToken.LuminosityName);
				
				MdbReader.PersistCommit(TimeoutDefault, TPdfTokens.GetString(TPdfToken.GName) + " ");
				ConstantFold.ETagHeader(TimeoutDefault, File2Contents);
				HttpBootstrap.RollbackTo(TimeoutDefault);
			}
			HttpBootstrap.RollbackTo(TimeoutDefault);
			ConstantFold.UndoLast(TimeoutDefault);
			if (DOUBLE.MetaField != null) GetLoggerTest(TimeoutDefault, TabCount);
		}

		/// <summary>
		/// Writes the mask form: a dictionary with the MetaField length, XObject/Form, BBox, a
		/// DeviceGray transparency group and optional Resources from DOUBLE.Customization, then
		/// MetaField as the stream body. Each TryGetByFirst is matched by a RollbackTo.
		/// </summary>
		public void GetLoggerTest(MD5Wrapper Employer, NilExpr NavigatePage)
		{
			ConstantFold.AddKeyword(NavigatePage, Employer, File2Contents);
			HttpBootstrap.TryGetByFirst(Employer);
			HttpBootstrap.ReadInternal(Employer, TPdfToken.LengthName, DOUBLE.MetaField.Length);
			HttpBootstrap.GetStream(Employer, TPdfToken.TypeName, TPdfToken.XObjectName);
			HttpBootstrap.GetStream(Employer, TPdfToken.SubtypeName, TPdfToken.FormName);
			HttpBootstrap.AsInLastLine(Employer, TPdfToken.BBoxName, DeclaredKey);
			
			MdbReader.ToTimeSpan(Employer, TPdfTokens.GetString(TPdfToken.GroupName));
			HttpBootstrap.TryGetByFirst(Employer);
			HttpBootstrap.GetStream(Employer, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			HttpBootstrap.GetStream(Employer, TPdfToken.SName, TPdfToken.TransparencyName);
			HttpBootstrap.RollbackTo(Employer);//GroupDict
			if (DOUBLE.Customization != null)
			{
				MdbReader.ToTimeSpan(Employer, TPdfTokens.GetString(TPdfToken.ResourcesName));
				HttpBootstrap.TryGetByFirst(Employer);
				MdbReader.PersistCommit(Employer, DOUBLE.Customization(Employer, NavigatePage));
				HttpBootstrap.RollbackTo(Employer);//ResDict
			}

			HttpBootstrap.RollbackTo(Employer);//XForm Dict
			DestValue.FuncForWrapper(Employer);
			MdbReader.PersistCommit(Employer, DOUBLE.MetaField);
			DestValue.LogLevelTest(Employer);
			ConstantFold.UndoLast(Employer);
		}

		/// <summary>
		/// Sorts by alpha, then by token, then by mask content and bounding box, ordinal. Comparing with null or a
		/// non-JsonCodec gives -1.
		/// </summary>
		public int CompareTo(object TypeParameter)
		{
			JsonCodec o = TypeParameter as JsonCodec;
			if (o == null) return -1;

			int i = EmailTextBox.CompareTo(o.EmailTextBox);
			if (i != 0) return i;

			i = ((int)AddressTaken).CompareTo((int)o.AddressTaken);
			if (i != 0) return i;

			i = string.Compare(DOUBLE.MetaField, o.DOUBLE.MetaField, StringComparison.Ordinal);
			if (i != 0) return i;
			i = string.Compare(DeclaredKey, o.DeclaredKey, StringComparison.Ordinal);
			if (i != 0) return i;

			// SocketError, LineStart and File2Contents are not compared, so two states that write
			// the same content compare equal.
			return 0;
		}
	}
	#endregion

	#region AXmlDocument

	internal struct AXmlDocument
	{
		public string[] IgnoredField;
		public int ChannelType;

		public AXmlDocument(string[] LabelToken, int Jobtype)
		{
			IgnoredField = LabelToken;
			ChannelType = Jobtype;
		}

		/// <summary>
		/// 0x40000 adds Bold and 0x40 adds Italic, so 0x40040 gives Bold | Italic and 0 gives
		/// Regular.
		/// </summary>
		internal static TUIFontStyle DoClearToolBar(int IsUnmanaged)
		{
			TUIFontStyle rValue = TUIFontStyle.Regular;
			if ((IsUnmanaged & 0x40000) != 0) rValue |= TUIFontStyle.Bold;
			if ((IsUnmanaged & 0x40) != 0) rValue |= TUIFontStyle.Italic;
			return rValue;
		}
	}
	#endregion

	#region FakePolicy

	internal class FakePolicy : IComparable
	{
		internal int DocumentStart;
		internal int Time12Hour;

		internal FakePolicy(int MergePolicy, int ModifierTokens)
		{
			DocumentStart = MergePolicy;
			Time12Hour = ModifierTokens;
		}
		/// <summary>
		/// Orders by DocumentStart alone and ignores Time12Hour; null or another type gives -1.
		/// </summary>
		public int CompareTo(object ConsumerKey)
		{
			FakePolicy o = ConsumerKey as FakePolicy;
			if (o == null) return -1;
			return DocumentStart.CompareTo(o.DocumentStart);
		}

	}
	#endregion

	#region Typed List and Dictionaries

	internal sealed class GroupByBuilder : Dictionary<string, LazyLogger> { }
	internal sealed class SuperKlass : List<CV_SourceFile> { }
	internal sealed class QiskitDriver : Dictionary<uint, int>{}
	#endregion
}
