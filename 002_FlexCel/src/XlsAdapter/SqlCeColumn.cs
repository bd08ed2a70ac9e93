/*
 * Resolves a part path relative to a base part path; it also keeps an ObjectWriter reference.
 */
using System;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SqlCeColumn
	{
		[Borrower] internal ObjectWriter Safety;

		internal SqlCeColumn(ObjectWriter snapshot)
		{
			Safety = snapshot;
		}

		/// <summary>
		/// Example: base "/xl/worksheets/sheet1.xml" with dir "../drawings/d1.xml" joins to
		/// "/xl/worksheets/../drawings/d1.xml", then the "/../" collapses with "worksheets" to give
		/// "/xl/drawings/d1.xml".
		/// </summary>
		internal static string AddPathSeparator(string basePath, string dir)
		{
			if (dir.StartsWith("/", StringComparison.Ordinal)) return dir;

			if (string.IsNullOrEmpty(basePath)) basePath = "/";

			int i = basePath.LastIndexOf('/');
			string path = basePath.Substring(0, i);

			if (!dir.StartsWith("/", StringComparison.Ordinal)) path += "/";

			path += dir;

			while (true)
			{
				int j = path.IndexOf("/../", StringComparison.Ordinal);
				i = j;
				if (i < 0) break;

				for (i--; i >= 0 && path[i] != '/'; i--) ;

				path = path.Substring(0, i + 1) + path.Substring(j + 4);
			}
			return path;
		}

	}
}
