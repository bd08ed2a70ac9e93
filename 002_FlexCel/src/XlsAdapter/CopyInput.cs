/*
 * Resolves a text path to a GenClass node of a workbook. A leading backslash puts a sheet number
 * in the path, and a leading "@" or "|" looks up the rest through HeaderName. Otherwise the
 * sheetIndex argument picks the sheet. The remaining backslash-separated indices are then walked
 * down LocationImage children by FindChild, which recurses once per segment.
 */
using System;
using FlexCel.Core;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace FlexCel.XlsAdapter
{
	static class CopyInput
	{
		internal static GenClass RemoveFile(Manifest workbook, int sheetIndex, string path)
		{
			string origRef = path;

			if (path != null)
			{
				// A "\" path takes its sheet from the first segment, replacing the sheetIndex
				// argument.
				if (path.StartsWith("\\", StringComparison.Ordinal)) SplitSheetIndex(ref sheetIndex, ref path);
				else if (path.StartsWith("@", StringComparison.Ordinal))
				{
					DomRegion r = workbook.HeaderName.SetAclImpl(path.Substring(1));
					if (r == null) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, origRef);
					return r.IsDoubleColon;
				}
				else if (path.StartsWith("|", StringComparison.Ordinal))
				{
					DomRegion r = workbook.HeaderName.GetIdentifier(path.Substring(1));
					if (r == null) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, origRef);
					return r.IsDoubleColon;
				}
			}

			// origRef keeps the unaltered path for the error message, since SplitSheetIndex may
			// have shortened path.
			if (sheetIndex < 0 || sheetIndex >= workbook.BsonValueList.StringC) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, origRef);
			GenClass sheet = workbook.BsonValueList.IsComplete(sheetIndex).SetCookies() as GenClass;
			// A sheet that is not a GenClass yields null instead of an error.
			if (sheet == null) return null;

			return CopyItemsTo(sheet, path) as GenClass;
		}

		private static void SplitSheetIndex(ref int sheetIndex, ref string path)
		{
			path = path.Substring(1);
			int sep = path.IndexOf("\\", StringComparison.Ordinal);
			if (sep >= 0)
			{
				if (!FlexCel.Core.CopyDataStruct.ExpandMacro(path.Substring(0, sep), out sheetIndex)) sheetIndex = -1;
				// Sheet numbers in the path are 1-based: "\2\0\3" gives sheetIndex 1 and path
				// "0\3". A failed parse becomes -2 and is rejected by the range check in
				// RemoveFile.
				sheetIndex--;

				path = path.Substring(sep + 1);
			}
			else
			{
				if (!FlexCel.Core.CopyDataStruct.ExpandMacro(path, out sheetIndex)) sheetIndex = -1;
				sheetIndex--;

				// With no further separator the path names only a sheet, so the null path makes
				// FindChild return the sheet itself.
				path = null;
			}
		}

		internal static CultureInfoDTO CopyItemsTo(GenClass parent, string path)
		{
			return FindChild(parent, path, path);
		}

		private static CultureInfoDTO FindChild(GenClass parent, string path, string fullPath)
		{
			// An empty or null remainder ends the recursion at the current node.
			if (string.IsNullOrEmpty(path)) return (parent);

			int sep = path.IndexOf("\\", StringComparison.Ordinal);
			string item = path;
			string rest = null; 
			if (sep >= 0)
			{
				item = path.Substring(0, sep);
				rest = path.Substring(sep + 1);
			}

			
			// Child indices are 0-based, unlike the sheet number; an unparsable segment becomes -1
			// and fails the bounds check.
			if (!FlexCel.Core.CopyDataStruct.ExpandMacro(item, out int index))
				index = -1;


            int count = parent.LocationImage.GivenName;
			// Errors report fullPath, the whole original path, not just the failing segment.
			if (index < 0 || index >= count) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, fullPath);

			GenClass cd = (parent.LocationImage[index] as GenClass);
			if (cd == null) XlsMessages.ThrowException(XlsErr.ErrObjectNotFound, fullPath);

			return FindChild(cd, rest, fullPath);
		}
	}
}
