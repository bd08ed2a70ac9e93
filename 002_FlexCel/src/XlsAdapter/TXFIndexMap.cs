using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The cell format (XF) records of a workbook as the file lists them: one list where cell formats
	/// and styles are mixed. The workbook keeps cell formats and styles in two lists of their own, so
	/// each XF index of the file is mapped here to the index it has in its own list.
	/// </summary>
	internal sealed partial class TXFIndexMap
	{
		#region Privates
		private int CellFormatCount;
		private int StyleCount;

		/// <summary>For each XF index of the file, the index in its own list.</summary>
		private readonly List<int> OwnIndex = new List<int>();

		/// <summary>For each XF index of the file, true when the XF is a style.</summary>
		private readonly List<bool> IsStyle = new List<bool>();
		#endregion

		#region Constructors
		internal TXFIndexMap()
		{
		}
		#endregion

		#region Mapping
		/// <summary>
		/// Number of XF records read, cell formats and styles together.
		/// </summary>
		internal int te516ed4f6b7b483c94efded039ff261b { get { return OwnIndex.Count; } }

		/// <summary>
		/// Index that the XF fileXf of the file has in its own list; isStyle tells which list.
		/// An index past the records read is taken as a cell format of the same index.
		/// </summary>
		internal int GetUsedFields(int fileXf, out bool isStyle)
		{
			if (fileXf < 0 || fileXf >= OwnIndex.Count)
			{
				isStyle = false;
				return fileXf;
			}

			isStyle = IsStyle[fileXf];
			return OwnIndex[fileXf];
		}

		/// <summary>
		/// Index in the list of styles of the style at XF index fileXf of the file (the parent of a cell
		/// format, or the XF of a STYLE record). An XF that is no style gives the first style.
		/// </summary>
		internal int AddMembers(int fileXf)
		{
			bool isStyle;
			int Result = GetUsedFields(fileXf, out isStyle);
			if (!isStyle) return 0;
			return Result;
		}

		/// <summary>
		/// Index in the list of cell formats of the cell format at XF index fileXf of the file (the
		/// format of a cell, row or column). An XF that is a style gives the first cell format.
		/// </summary>
		internal int OnSourceEvent(int fileXf)
		{
			bool isStyle;
			int Result = GetUsedFields(fileXf, out isStyle);
			if (isStyle) return 0;
			return Result;
		}

		/// <summary>
		/// Index in the list of cell formats of the XF fileXf of a Pocket Excel file. Such a file has
		/// cell formats only, and they are added after the firstXf cell formats that the workbook it is
		/// loaded into has already.
		/// </summary>
		internal static int OutputTypes(int fileXf, int firstXf)
		{
			return checked(firstXf + fileXf);
		}
		#endregion
	}
}
