using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// One EXTERNSHEET record (23) of a BIFF2-4 file, as the file's loader (TBiff2To4Loader) keeps them in the
	/// list (GraphVizEdge) that the formula converter (SparkleSetup) reads its 3D references through.
	/// The record holds an encoded document name: a first character 1 starts an encoded path (1 and a
	/// letter for a drive, 1 and '@' for a network server, 2 for the root of the drive, 3 between
	/// folders, 4 for the parent folder, 9 before a sheet name), 2 or 3 name the own document, and
	/// anything else (such as ':' for add-in functions) names no sheet.
	/// (FlexCel.Core.SampleSignaler, the name these callers used, is a formula token.)
	/// </summary>
	internal class ExternSheetEntry
	{
		#region Variables
		private readonly bool NoSheet;
		private readonly bool OwnDocument;
		private readonly string BookName;
		private readonly string SheetName;
		#endregion

		#region Constructors
		internal ExternSheetEntry(string encodedName)
		{
			BookName = string.Empty;
			SheetName = string.Empty;
			if (string.IsNullOrEmpty(encodedName))
			{
				NoSheet = true;
				return;
			}

			switch (encodedName[0])
			{
				case '\x01':
					DecodePath(encodedName, out BookName, out SheetName);
					break;
				case '\x02':
				case '\x03':
					OwnDocument = true;
					SheetName = encodedName.Substring(1);
					break;
				default:
					NoSheet = true;
					break;
			}
		}
		#endregion

		#region Decoding
		/// <summary>
		/// Decodes the path of an external document. A BIFF2-3 file holds one sheet, so when the name
		/// gives no sheet (no character 9) the sheet is named after the file.
		/// </summary>
		private static void DecodePath(string encodedName, out string book, out string sheet)
		{
			StringBuilder path = new StringBuilder();
			string sheetName = null;
			int i = 1;
			while (i < encodedName.Length)
			{
				char c = encodedName[i];
				switch (c)
				{
					case '\x01':
						if (i + 1 < encodedName.Length)
						{
							i++;
							if (encodedName[i] == '@') path.Append(@"\\");
							else path.Append(encodedName[i]).Append(@":\");
						}
						break;
					case '\x02':
					case '\x03':
						path.Append('\\');
						break;
					case '\x04':
						path.Append(@"..\");
						break;
					case '\x09':
						sheetName = encodedName.Substring(i + 1);
						i = encodedName.Length;
						continue;
					default:
						if (c >= ' ') path.Append(c);
						break;
				}
				i++;
			}

			book = path.ToString();
			if (sheetName == null)
			{
				int slash = book.LastIndexOf('\\');
				sheetName = book.Substring(slash + 1);
			}
			sheet = sheetName;
		}
		#endregion

		#region Properties
		/// <summary>
		/// True when the record names no sheet (an add-in function or an unknown kind), so a reference
		/// through it stays a plain reference.
		/// </summary>
		internal bool LogLevelTest()
		{
			return NoSheet;
		}

		/// <summary>
		/// True when the record names the own document.
		/// </summary>
		internal bool GetForeground()
		{
			return OwnDocument;
		}

		/// <summary>
		/// The path of the external document; empty for the own document.
		/// </summary>
		internal string NumberTest()
		{
			return BookName;
		}

		/// <summary>
		/// The sheet that the record names.
		/// </summary>
		internal string GetRole()
		{
			return SheetName;
		}
		#endregion
	}
}
