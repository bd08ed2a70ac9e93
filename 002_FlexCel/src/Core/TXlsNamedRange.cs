using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// A named range of a workbook. When the name refers to one range, its bounds are those of this cell range;
	/// <see cref="RangeFormula"/> holds the whole definition.
	/// </summary>
	public partial class TXlsNamedRange : TXlsCellRange
	{
		#region Option flags
		/// <summary>Flag of hidden names.</summary>
		public const int HiddenFlag = 0x01;
		/// <summary>Flag of names of functions.</summary>
		public const int FunctionFlag = 0x02;
		/// <summary>Flag of names of macros.</summary>
		public const int ProcFlag = 0x08;
		/// <summary>Flag of built-in names.</summary>
		public const int BuiltInFlag = 0x20;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a name that refers to a range of one sheet.
		/// </summary>
		public TXlsNamedRange(string name, int nameSheetIndex, int sheetIndex, int top, int left, int bottom, int right, int optionFlags)
			: this(name, nameSheetIndex, sheetIndex, top, left, bottom, right, optionFlags, null)
		{
		}

		/// <summary>
		/// Creates a name that refers to a range of one sheet; rangeFormula, when not empty, is the definition.
		/// </summary>
		public TXlsNamedRange(string name, int nameSheetIndex, int sheetIndex, int top, int left, int bottom, int right, int optionFlags, string rangeFormula)
			: base(top, left, bottom, right)
		{
			Name = name;
			NameSheetIndex = nameSheetIndex;
			SheetIndex = sheetIndex;
			OptionFlags = optionFlags;
			RangeFormula = rangeFormula;
		}

		/// <summary>
		/// Creates a name with a definition given as a formula.
		/// </summary>
		public TXlsNamedRange(string name, int nameSheetIndex, int optionFlags, string rangeFormula)
			: this(name, nameSheetIndex, 0, 0, 0, 0, 0, optionFlags, rangeFormula)
		{
		}
		#endregion

		#region Properties
		/// <summary>Name.</summary>
		public string Name { get; set; }

		/// <summary>Sheet the name is local to; 0 for a global name.</summary>
		public int NameSheetIndex { get; set; }

		/// <summary>Sheet the range is in; 0 or less when the name isn't a range of one sheet.</summary>
		public int SheetIndex { get; set; }

		/// <summary>Option flags, as in xls files.</summary>
		public int OptionFlags { get; set; }

		/// <summary>Definition of the name, as a formula without the "="; null when it is the range.</summary>
		public string RangeFormula { get; set; }

		/// <summary>Comment of the name.</summary>
		public string Comment { get; set; }

		/// <summary>True for built-in names, such as Print_Area.</summary>
		public bool BuiltIn
		{
			get { return (OptionFlags & BuiltInFlag) != 0; }
		}

		/// <summary>True for hidden names.</summary>
		public bool Hidden
		{
			get { return (OptionFlags & HiddenFlag) != 0; }
		}

		/// <summary>True for names of macros.</summary>
		public bool Proc
		{
			get { return (OptionFlags & ProcFlag) != 0; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The name that keeps a built-in name in a file: one character with its code.
		/// </summary>
		public static string GetInternalName(InternalNameRange name)
		{
			return ((char)(int)name).ToString();
		}

		/// <summary>
		/// Names the built-in names have in xlsx files, after "_xlnm.", indexed by InternalNameRange.
		/// </summary>
		private static readonly string[] XlsxBuiltInNames =
		{
			"Consolidate_Area", "Auto_Open", "Auto_Close", "Extract", "Database", "Criteria", "Print_Area",
			"Print_Titles", "Recorder", "Data_Form", "Auto_Activate", "Auto_Deactivate", "Sheet_Title", "_FilterDatabase"
		};

		private const string XlsxBuiltInPrefix = "_xlnm.";

		/// <summary>
		/// The name as an xlsx file writes it: a built-in name (one character) becomes "_xlnm." and its
		/// name, any other name stays as it is.
		/// </summary>
		internal static string ComputeNames(string name)
		{
			if (name != null && name.Length == 1 && name[0] < XlsxBuiltInNames.Length) return XlsxBuiltInPrefix + XlsxBuiltInNames[name[0]];
			return name;
		}

		/// <summary>
		/// The name as it is kept, from the name in an xlsx file: "_xlnm." and a built-in name give the
		/// one-character name of that built-in name and isBuiltIn true; any other name stays as it is.
		/// </summary>
		internal static string GetReplies(string xlsxName, out bool isBuiltIn)
		{
			isBuiltIn = false;
			if (xlsxName == null || !xlsxName.StartsWith(XlsxBuiltInPrefix, StringComparison.OrdinalIgnoreCase)) return xlsxName;

			string builtIn = xlsxName.Substring(XlsxBuiltInPrefix.Length);
			for (int i = 0; i < XlsxBuiltInNames.Length; i++)
			{
				if (string.Equals(builtIn, XlsxBuiltInNames[i], StringComparison.OrdinalIgnoreCase))
				{
					isBuiltIn = true;
					return GetInternalName((InternalNameRange)i);
				}
			}
			return xlsxName;
		}

		/// <summary>
		/// True if text can be the name of a range: it starts with a letter, "_" or "\", goes on with letters,
		/// digits, ".", "_" or "\", and is not a cell reference. isBuiltIn gets true for the one-character names of
		/// built-in names.
		/// </summary>
		public static bool IsValidRangeName(string name, out bool isBuiltIn)
		{
			isBuiltIn = false;
			if (string.IsNullOrEmpty(name) || name.Length > 255) return false;
			if (name.Length == 1 && name[0] <= (char)InternalNameRange.Filter_DataBase)
			{
				isBuiltIn = true;
				return true;
			}
			char c0 = name[0];
			if (!char.IsLetter(c0) && c0 != '_' && c0 != '\\') return false;
			for (int i = 1; i < name.Length; i++)
			{
				char c = name[i];
				if (!char.IsLetterOrDigit(c) && c != '.' && c != '_' && c != '\\' && c != '?') return false;
			}
			string upper = name.ToUpperInvariant();
			if (upper == "R" || upper == "C") return false;
			return !LooksLikeA1(upper) && !LooksLikeR1C1(upper);
		}

		private static bool LooksLikeA1(string s)
		{
			int i = 0;
			while (i < s.Length && s[i] >= 'A' && s[i] <= 'Z') i++;
			if (i == 0 || i > 3 || i == s.Length) return false;
			for (int k = i; k < s.Length; k++)
			{
				if (!char.IsDigit(s[k])) return false;
			}
			return true;
		}

		private static bool LooksLikeR1C1(string s)
		{
			if (s[0] != 'R' && s[0] != 'C') return false;
			for (int i = 1; i < s.Length; i++)
			{
				char c = s[i];
				if (!char.IsDigit(c) && c != 'R' && c != 'C') return false;
			}
			return true;
		}

		#endregion
	}
}
