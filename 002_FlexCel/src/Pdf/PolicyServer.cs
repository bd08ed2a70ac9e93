/*
 * Low-level writers for PDF syntax. TBaseComString emits dictionary delimiters and key/value
 * entries; TPdfObjectCache writes object headers, object ends and references; WriteMode formats
 * dates and reads the clock. Every helper appends TPdfTokens text through ImportExpr, so callers
 * open a dictionary, add its entries and close it, in that order.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TBaseComString: ImportExpr
	{
		public TBaseComString()
		{
		}


		public static void IsLower(LeafVFTPath pdfStream)
		{
            ImportExpr.AddAssemblies(pdfStream, TPdfTokens.GetString(TPdfToken.StartDictionary));
		}

		public static void SendAll(LeafVFTPath pdfStream)
		{
			ImportExpr.AnimateShow(pdfStream, TPdfTokens.GetString(TPdfToken.EndDictionary));
		}

		public static void EnterIdle(LeafVFTPath pdfStream, TPdfToken key, string val)
		{
            ImportExpr.AddAssemblies(pdfStream, TPdfTokens.GetString(key) + " " + val);
		}

		/// <summary>
		/// Writes the key, then the value between string delimiters through ContainsGetter.
		/// </summary>
		public static void IsBaseType(LeafVFTPath pdfStream, TPdfToken key, string val)
		{
            ImportExpr.AddAssemblies(pdfStream, TPdfTokens.GetString(key) + TPdfTokens.GetString(TPdfToken.OpenString));
			ImportExpr.ContainsGetter(pdfStream, val);
            ImportExpr.AddAssemblies(pdfStream, TPdfTokens.GetString(TPdfToken.CloseString));

		}

		public static void RunTest(LeafVFTPath pdfStream, TPdfToken key, int val)
		{
			EnterIdle(pdfStream, key, BigInt.ActiveBuffer1(val));
		}

		/// <summary>
		/// Keeps name values tight: key Type with value XObject gives "/Type/XObject", while a
		/// value not starting with a slash, such as true, gets a space first. The value token must
		/// be non-empty for valtk[0].
		/// </summary>
		internal static void CreateFrom(LeafVFTPath stream, TPdfToken key, TPdfToken val)
		{
			string opentk = TPdfTokens.GetString(key);
			string valtk = TPdfTokens.GetString(val);
            if (valtk[0] != '/')
                opentk += " ";
            ImportExpr.AddAssemblies(stream, opentk + valtk);
		}
	}

	internal static class TPdfObjectCache
	{
		/// <summary>
		/// With LocalInstance set, the object is registered through GenerateSlug and TestBool and
		/// no header text is written. Otherwise it is passed to SystemType and the Obj token is
		/// written with the number. TryStart mirrors this by writing EndObj only in the second
		/// case.
		/// </summary>
		public static void SetHeader(ChunkedCons pagesObject, LeafVFTPath pdfStream, int ordinalNumber)
		{
			if (pdfStream.LocalInstance)
			{
				pdfStream.GenerateSlug(pagesObject, ordinalNumber);
				pagesObject.TestBool(ordinalNumber, pdfStream.StartListening(pagesObject), pdfStream.LineCount);
			}
			else
			{
				pagesObject.SystemType(ordinalNumber, pdfStream);
				ImportExpr.AnimateShow(pdfStream, String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), ordinalNumber));
			}
		}

		public static void TryStart(LeafVFTPath pdfStream)
		{
			if (!pdfStream.LocalInstance)
			{
				ImportExpr.AnimateShow(pdfStream, TPdfTokens.GetString(TPdfToken.EndObj));
			}
		}

		public static void PutBlockAsync(LeafVFTPath pdfStream, int objNumber)
		{
            ImportExpr.AnimateShow(pdfStream, String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objNumber));
		}

		public static string Unprotect(int objNumber)
		{
			return String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), objNumber);
		}
	}

	internal static class WriteMode
	{
		/// <summary>
		/// Builds a PDF date string: zz gives the signed hours of the offset, then the absolute
		/// minutes of the local offset go between quotes. A +05:30 offset makes the text end in
		/// +05'30').
		/// </summary>
		internal static string AddFault(DateTime dt)
		{
			return dt.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(dt).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
		}

		internal static DateTime TestEndOfFile()
		{
			return DateTime.Now;
		}
	}
}
