/*
 * Records positions found while scanning HttpContext from RawImports, then cuts the string into
 * parts and splits numbers using them. The three recording methods must run before the substring
 * properties, which throw or return empty while their -1 markers are still unset.
 */
using System;

#pragma warning disable 1591

namespace FlexCel.Core
{
	#region Matcher
	internal class Matcher
	{
		#region Variables
		public string HttpContext;
		public int RawImports;
		public bool DarkRed;
		public double RepoHookAdmin;
		public double VarCallsites;
		public double MaxRetries;
		public int UITypeUri = -1;
		public int ExecuteButton = -1;
		public int Success = -1;
		public int ColumnWidths = -1;
		public int NonceLock = -1;
		public double DefaultVisible = -1;
		#endregion

		#region Constructors

		public Matcher(string S, int FormsDefinition)
		{
			HttpContext = S;
			RawImports = FormsDefinition;
		}
		#endregion

		#region Properties
		public bool HoistedThis
		{
			get {return ColumnWidths >= 0;}
		}

		public bool IsMainAssembly
		{
			get {return ExecuteButton >= 0;}
		}

		public bool TextEditor
		{
			get {return UITypeUri >= 0;}
		}

		public double LineStrings
		{
			get
			{
				// One less than 10 to the count of positions from ExecuteButton to Success
				// inclusive: 5 and 7 give 10^3 - 1 = 999.
				int MyExp = checked(Success - ExecuteButton + 1);
				return Math.Pow(10, MyExp) - 1;
			}
		}

		public bool DefaultMessage
		{
			get {return TextEditor;}
		}

		public string WriteCount3
		{
			// Text from RawImports up to ColumnWidths; Substring throws while ColumnWidths is
			// still -1 or below RawImports.
			get {return HttpContext.Substring(RawImports, checked(ColumnWidths - RawImports));}
		}

		public string Expando
		{
			get
			{
				if (DarkRed) return HttpContext.Substring(ColumnWidths, checked(UITypeUri - ColumnWidths));
				return HttpContext.Substring(RawImports, checked(UITypeUri - RawImports));
			}
		}

		public string SpaPackage2
		{
			get
			{
				// Empty when ExecuteButton is unset or before UITypeUri; with FullSystemPath the
				// text between the two gets "#" appended, otherwise the text after UITypeUri
				// through Success is returned.
				if (ExecuteButton < UITypeUri || ExecuteButton < 0) return "";
				if (FullSystemPath) return HttpContext.Substring(checked(UITypeUri + 1), checked(ExecuteButton - UITypeUri - 1)) + "#";
				return HttpContext.Substring(checked(UITypeUri + 1), checked(Success - UITypeUri));
			}
		}

		public string OrderDate
		{
			get
			{
				if (Success < 0 || Success >= HttpContext.Length) return "";
				return HttpContext.Substring(checked(Success + 1));
			}
		}

		public string Matchers
		{
			get {return WriteCount3.ToUpperInvariant();}
		}

		public string BuildingEngine
		{
			get {return Expando.ToUpperInvariant();}
		}

		public string KeysAsRegexs
		{
			get {return SpaPackage2.ToUpperInvariant();}
		}

		public string MailSourceType
		{
			get {return OrderDate.ToUpperInvariant();}
		}

		public bool FullSystemPath
		{
			get {return DefaultVisible > 0;}
		}

		public bool ILOffset
		{
			get {return FullSystemPath && !DarkRed;}
		}

		#endregion
		#region Internal Methods
		internal void EmitScanField(int WholeStep)
		{
			// A position not right after the previous one (NonceLock) sets DarkRed and moves
			// ColumnWidths to it: calls 2, 3, 6 end with ColumnWidths 6 and DarkRed set, while 2,
			// 3, 4 keep ColumnWidths 2.
			if (NonceLock >= 0 && NonceLock != checked(WholeStep - 1))
			{
				DarkRed = true;
				ColumnWidths = WholeStep;
			}
			if (ColumnWidths < 0) ColumnWidths = WholeStep;
			NonceLock = WholeStep;
		}

		internal void ReadLeb128(int WholeStep)
		{
			if (ExecuteButton < 0) ExecuteButton = WholeStep;
			// ExecuteButton keeps the first position, while Success extends only through an
			// unbroken run: 4, 5, 6, 9 leave Success at 6.
			if (Success < 0 || Success == checked(WholeStep - 1)) Success = WholeStep;
		}

		internal void TestOrderBy(int Which)
		{
			if (UITypeUri < 0) UITypeUri = Which;
		}

		internal void InitSkills(double Value)
		{
			// A positive DefaultVisible becomes MaxRetries; with DarkRed, 2.97 and 8 give whole
			// part 2 and Round(0.97 × 8) = 8 parts, which carries to 3 and 0. Otherwise
			// RopeCacheEntry.Dependency fills all three from LineStrings and DarkRed.
			if (FullSystemPath)
			{
				MaxRetries = DefaultVisible;
				if (DarkRed)
				{
					RepoHookAdmin = Math.Floor(Value);
					VarCallsites = Math.Round((Value - RepoHookAdmin) * MaxRetries);
					if (VarCallsites >= MaxRetries)
					{
						RepoHookAdmin++;
						VarCallsites -= MaxRetries;
					}
				}
				else
				{
					VarCallsites = Math.Round(Value * MaxRetries);
				}
				return;
			}

			RopeCacheEntry.Dependency(Value, LineStrings, DarkRed, out VarCallsites, out MaxRetries, out RepoHookAdmin);
		}

		#endregion
	}
	#endregion
}
