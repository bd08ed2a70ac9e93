/*
 * Represents a named cell style that can be read from a byte record, built from a built-in id and
 * level, or built as a custom name. It is written back as record 0x293 and, when needed, a second
 * record 0x892. Prototype holds the built-in id (-1 for custom) and FieldDef the level (-1 when
 * absent); StatsPeriodSec, EndCharacters and OffsetWidth derive from them and decide which bytes
 * Error1599 writes. AddOverrides, Metrics, HasBeenFlushed, GetCaretLine and Invariants must match,
 * byte for byte, what Error1599 and SetCharBuffer write, and WriterSource turns off both the
 * writing and the sizes.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A cell style.
	/// </summary>
	internal class FileWrapper: BindingAuto, IComparable 
	{
		#region Fields
		private string viewName;
		internal int ParsedFiles;
		internal int Prototype;
		internal int FieldDef;
		internal bool ProbingOnly;
		internal bool SampleDataPath;
		private TStyleCategory PROTOCOL;
		internal byte[] QuoteArray;
		internal bool WriterSource;
		internal DebuggerTarget AngleValue;
		#endregion

		#region Constructors
		internal FileWrapper(string barValue2, int strokeText, int effects,
			int newRangeStart, bool importAction, bool remaining, TStyleCategory serverHi)
		{
			// VisitColor with true throws on a null, empty or over-255-character name, so no
			// instance is built with such a name.
			viewName = VisitColor(barValue2, true);
			ParsedFiles = strokeText;
			Prototype = effects;
			FieldDef = newRangeStart;
			ProbingOnly = importAction;
			SampleDataPath = remaining;
			PROTOCOL = serverHi;
		}

		internal FileWrapper(int mapFunction, byte[] birthdayDate, LeafUOct inReceive, System.Text.Encoding dbMetadata)
		{
			// Only the low 12 bits of the value at offset 0 are kept; inReceive, when given,
			// remaps the index before it is stored.
			ParsedFiles = (int)(PanoramaDemo.IsInvocable(birthdayDate, 0) & 0xFFF);
			if (inReceive != null) ParsedFiles = inReceive.ConvertToInt(ParsedFiles);

			bool isBuiltIn = (birthdayDate[1] & 0x80) != 0; //Check if it's one of the build in styles.
			if (isBuiltIn)
			{
				Prototype = birthdayDate[2];
				FieldDef = birthdayDate[3];
				// 0xff is stored as -1, the same marker custom styles use; OffsetWidth turns -1
				// back into 0xff on write, so the byte round-trips.
				if (FieldDef == 0xff) FieldDef = -1;
				viewName = VolumeInfo.SerializeXNode(birthdayDate[2], birthdayDate[3]);
			}
			else
			{
				// -1 in both makes StatsPeriodSec and TrickyCast1 false, so the name is what gets
				// written.
				Prototype = -1;
				FieldDef = -1;
				// With an encoding the name at offset 2 is decoded with it; otherwise
				// OnReconnecting reads it and only the string result is kept.
				if (dbMetadata != null)
					viewName = ToolControl.DefineParam(false, birthdayDate, 2, dbMetadata);
				else
				{
					string dummy;
					long dummy2;
					ToolControl.OnReconnecting(true, birthdayDate, 2, false, 0, out dummy, out dummy2);
					viewName = dummy;
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Updates this style with the supplied info.
		/// </summary>
		internal void OnLeave(TCondFmtTemplate multiMedia)
		{
			// The names must match exactly, case included; a template for another style leaves
			// this one unchanged.
			if (viewName != multiMedia.JoinKeyword)
				return;

			ProbingOnly = multiMedia.CursorID;
			SampleDataPath = multiMedia.Quotes;
			PROTOCOL = (TStyleCategory)multiMedia.MaxPageSize;
			// Prototype takes AstNodes only when OnceProp is set; otherwise -1 marks the style as
			// custom.
			if (multiMedia.OnceProp)
				Prototype = multiMedia.AstNodes;
			else
				Prototype = -1;

			// Replaced even with null, which drops earlier extra bytes and can turn EndCharacters
			// off.
			QuoteArray = multiMedia.RegisterUrl;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of this style.
		/// </summary>
		internal string DependencyType
		{
			get
			{
				return viewName;
			}
			set
			{
				// Called only so that a bad name throws; the value is then stored unchanged.
				VisitColor(value, true);
				viewName = value;
			}
		}

		internal void FormatLocation(NoRootModule formula)
		{
			DebuggerTarget.TestIPv4(ref AngleValue, formula);
		}

		internal int OffsetWidth
		{
			get
			{
				// For example, FieldDef -1 gives 0xff and FieldDef 3 gives 3.
				return FieldDef < 0? 0xff: FieldDef;
			}
		}

		internal static FileWrapper BuildTextMap(int viewState, int creditText, int maxColor)
		{
			// viewState is both the built-in id and the source of the category; maxColor becomes
			// the level.
			return new FileWrapper(VolumeInfo.SerializeXNode((byte)viewState, maxColor), creditText, viewState, maxColor, false, false, VolumeInfo.AddTerminal(viewState));
		}

		internal static FileWrapper ReadGuid(string childProperty, int formatters, bool callLocation)
		{
			return new FileWrapper(childProperty, formatters, -1, -1, callLocation, false, TStyleCategory.Custom);
		}

		internal static FileWrapper ResetLastError(string formattingType, int hourlyWage, int smtpPassword, int uniqueKey, bool asBsonValue, bool someInt)
		{
			// A negative smtpPassword makes SomeCoolValue fall back to formattingType as the name.
			TStyleCategory style = VolumeInfo.AddTerminal(smtpPassword);
			return new FileWrapper(SomeCoolValue(smtpPassword, formattingType, uniqueKey), hourlyWage, smtpPassword, uniqueKey, asBsonValue, someInt, style);
		}
		
		
		internal static string VisitColor(string parseUseMaster, bool keyNonceStore)
		{
			if (parseUseMaster == null)
			{
				if (keyNonceStore) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidEmptyName);
				return null;
			}

			if (parseUseMaster.Length == 0 && !BeginChange(parseUseMaster))
			{
				if (keyNonceStore) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidEmptyName);
				return null;
			}

			// Longer names throw ErrNameTooLong when keyNonceStore is true; otherwise null is
			// returned.
			if (parseUseMaster.Length > 255)
			{
				if (keyNonceStore) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrNameTooLong, 255);
				return null;
			}
			return parseUseMaster;
		}

		private static bool BeginChange(string labelIndent)
		{
			// True only for a one-character string whose character code is below 32.
			return labelIndent.Length == 1 && labelIndent[0] < ' ';//allow private names with control chars,may be useful for some programs.
		}
		#endregion

		#region BindingAuto Members

		protected override BindingAuto InstanceMethod(PersonRaw mapPath)
		{
			// Shallow copy: the clone shares the same QuoteArray array.
			return (FileWrapper)MemberwiseClone();
		}

		internal override int GivenName
		{
			get { return 0x293; }
		}
		#endregion

		internal bool StatsPeriodSec
		{
			get
			{
				// Ids 0 to 9 are written in the short built-in form; any other value, -1 included,
				// makes Error1599 write the name.
				return Prototype >= 0 && Prototype <= 9;
			}
		}

		internal static string SomeCoolValue(int altitude, string examplePrefix, int authorSummary)
		{
			return altitude >= 0 ? VolumeInfo.SerializeXNode((byte)altitude, authorSummary) : examplePrefix;
		}

		internal override void Error1599(WidgetId typeToValidate, HtmlParser employerIds, int marginSize)
		{
			// Nothing is written, and GetCaretLine and Invariants report 0 in the same case.
			if (WriterSource) return;

			// The length from AddOverrides must equal the bytes written below: 2 + 2 for
			// built-ins, or 2 plus the encoded name.
			typeToValidate.TryGetType(0x293, (ushort)AddOverrides());

			int fileIndex = employerIds.CloseOutput[this.ParsedFiles];
			Animal.TraceMessage(fileIndex);

			// Bit 0x8000 is set on the index word only for Prototype 0 to 9.
			int flags = this.StatsPeriodSec ? 0x8000 : 0;
			typeToValidate.SetValidator((ushort)(fileIndex | flags));

			if (this.StatsPeriodSec)
			{
				ushort iStyle = this.StatsPeriodSec ? (ushort)this.Prototype : (ushort)0xffff;
				// Example: Prototype 1 with FieldDef 3 gives 0x0301, while Prototype 5 gives
				// 0xff05.
				if (this.Prototype == 1 || this.Prototype == 2)
					iStyle |= (ushort)(this.OffsetWidth << 8);
				else
					iStyle |= (ushort)0xff00;

				typeToValidate.SetValidator(iStyle);
			}
			else
			{
				NancyFxSection formattedLabel = new NancyFxSection(NamingRule.RequestFormKey, viewName, null, false);
				byte[] actualTitle = new byte[formattedLabel.WrappedLines()];
				formattedLabel.GroupContains(actualTitle, 0, true);
				typeToValidate.LoadStopped(actualTitle, actualTitle.Length);
			}

			if (EndCharacters)
			{
				SetCharBuffer(typeToValidate);
			}
		}

		internal bool EndCharacters
		{
			get
			{
				// When true, SetCharBuffer writes the second record.
				return Prototype > 9 || QuoteArray != null;
			}
		}

		private void SetCharBuffer(WidgetId masterStatus)
		{
			// Written in order: id, ten zero bytes, flags word, id/level word, name length, UTF-16
			// name, then QuoteArray or four bytes. The total is Metrics.
			masterStatus.TryGetType(0x892, (ushort)Metrics);
			masterStatus.SetValidator(0x892);
			masterStatus.LoadStopped(new byte[10], 10);
			// The three flags form the low byte and the category forms the high byte.
			masterStatus.SetValidator((ushort)(PanoramaDemo.ReadAssembly(new bool[] { TrickyCast1(), ProbingOnly, SampleDataPath }) | ((int)this.PROTOCOL << 8)));
			// For a custom style, -1 ORed with 0xff00 becomes 0xFFFF after the cast.
			masterStatus.SetValidator((ushort)(this.Prototype | (this.OffsetWidth << 8)));
			byte[] date = System.Text.Encoding.Unicode.GetBytes(viewName);
			// Halving the byte count gives UTF-16 code units; "Good" writes 4.
			masterStatus.SetValidator((ushort)(date.Length / 2));
			masterStatus.LoadStopped(date, date.Length);

			if (QuoteArray != null)
				masterStatus.LoadStopped(QuoteArray, QuoteArray.Length);
			else
				masterStatus.DecompileNodes(new byte[4], 0, 4);
		}

		internal int HasBeenFlushed
		{
			get
			{
				// The extra 4 matches the 4 that GetCaretLine adds on top of AddOverrides for the
				// first record.
				return Metrics + 4;
			}
		}

		internal int Metrics
		{
			get
			{
				int xfLen = QuoteArray == null ? 4 : QuoteArray.Length;
				int nameLen = System.Text.Encoding.Unicode.GetByteCount(viewName);

				// 10 zero bytes plus four 2-byte words; for example, "Good" with no QuoteArray
				// gives 10 + 8 + 8 + 4 = 30.
				return 10 + 8 + nameLen + xfLen;
			}
		}

		private int AddOverrides()
		{
			if (StatsPeriodSec) return 4;

			NancyFxSection formattedLabel = new NancyFxSection(NamingRule.RequestFormKey, viewName, null, false);
			return 2 + formattedLabel.WrappedLines();
		}

		internal override int GetCaretLine()
		{
			if (WriterSource) return 0;
			// The total counts 4 extra per record; Invariants is the same figure without them.
			return AddOverrides() + 4 + (EndCharacters ? HasBeenFlushed : 0);
		}

		internal override int Invariants()
		{
			if (WriterSource) return 0;
			return AddOverrides() + (EndCharacters ? Metrics : 0);
		}

		#region IComparable Members

		public int CompareTo(object nonces)
		{
			FileWrapper fh = nonces as FileWrapper;
			if (fh == null) return 1; //When comparing a style with something else, we'll consider both different.

			// Styles are ordered by name, ignoring case under the invariant culture; a null
			// argument also yields 1.
			return string.Compare(DependencyType, fh.DependencyType, StringComparison.InvariantCultureIgnoreCase);
		}

		#endregion

		internal bool TrickyCast1()
		{
			// True for any built-in id, including ids above 9 that only the extended record
			// carries.
			return Prototype >= 0;
		}
	}
}
