/*
 * Parsing and conversion helpers for numbers, dates and times in the current culture, plus small
 * image, enum, hashing and file-reading utilities. Number parsing goes through Escalate:
 * Launchpad3 first rewrites the text, then a permissive double parse runs, and the result is
 * adjusted by the Launchpad3 flags. Date parsing tries DateTime parsing first, then falls back to
 * a hand-written parser for elapsed times. Every parsed date must also convert in both modes of
 * FlxDateTime.TryToOADate. A thread-static flag records a failed hash attempt, so the first
 * hashing path is tried at most once per thread after a failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using FlexCel.Render;

namespace FlexCel.Core
{
	internal static class OAuthStrings
	{
		/// <summary>
		/// Each thread has its own copy. Once HashKey throws on a thread, ToBoolean on that thread
		/// skips the try block and calls ComputeMD5 directly from then on.
		/// </summary>
		[ThreadStatic]
		private static bool _md5Failed = false;

		#region Image
		/// <summary>
		/// Decodes the image bytes and re-encodes them as Png. The out format is whatever
		/// TUIImage.Save reports for the written image.
		/// </summary>
		public static byte[] UpdateSeat(byte[] rgbValues, out TXlsImgType format)
		{
			using (MemoryStream ms1 = new(rgbValues))
			using (MemoryStream ms2 = new())
			{
				using (TUIImage i = TUIImage.FromStream(ms1))
				{
					format = i.Save(ms2, TXlsImgType.Png);
					return ms2.ToArray();
				}
			}
		}
		#endregion

		#region Assembly/Enum

		public static Array GenerateArgs(Type enumType)
		{
			return Enum.GetValues(enumType);
		}

		public static string Equality1(Type enumType, object value)
		{
			return Enum.GetName(enumType, value);
		}
		#endregion

		public static string ConferenceCode { get { return Environment.NewLine; } }

		#region Other

		private static byte[] ComputeMD5(byte[] x)
		{
			byte[] md5;
			using (Envelope hkAlg = Input1Checker.PerformRight("MD5"))
			md5 = hkAlg.RequestStart(x);
			return md5;
		}

		private static byte[] HashKey(byte[] PageId)
		{
			return ComputeMD5(PageId);
		}
		#endregion

		/// <summary>
		/// Returns a zeroed array of Length bytes with the hash of PageId copied in starting at
		/// index PageNumber.
		/// </summary>
		public static byte[] ToBoolean(byte[] PageId, int Length, int PageNumber)
		{
			byte[] remoteKey = null;
			if (!_md5Failed)
			{
				try
				{
					remoteKey = HashKey(PageId);
				}
				catch (Exception)
				{
					_md5Failed = true;
				}
			}
			if (_md5Failed)
			{
				remoteKey = ComputeMD5(PageId);
			}

			byte[] blob = new byte[Length];
			// CopyTo throws if the hash does not fit between PageNumber and the end of the
			// Length-byte buffer.
			remoteKey.CopyTo(blob, PageNumber);
			return blob;
		}

		#region Conversion
		/// <summary>
		/// Converts a string to it's corresponding double value.
		/// </summary>
		/// <param name="s">String to Convert.</param>
		/// <param name="value">Double value found in the string.</param>
		/// <param name="ci">CultureInfo to be used to parse the file.</param>
		/// <returns>True if the value was converted succesfully.</returns>
		public static bool Optionals(string s, CultureInfo ci, out double value)
		{
			return Escalate(s, ci, out value, out _);
		}

		private static bool TryParseDouble(string s, out double value, CultureInfo ci)
		{
			NumberStyles ns = NumberStyles.AllowLeadingSign;
			ns |= NumberStyles.AllowTrailingSign;
			ns |= NumberStyles.AllowParentheses;
			ns |= NumberStyles.AllowDecimalPoint;
			ns |= NumberStyles.AllowExponent;
			ns |= NumberStyles.AllowThousands;
			ns |= NumberStyles.AllowLeadingWhite;
			ns |= NumberStyles.AllowTrailingWhite;
			return double.TryParse(s, ns, ci, out value);
		}

		/// <summary>
		/// Launchpad3 returns the text to parse in s2, and the flags it sets are applied only when
		/// the parse succeeds. On failure, value is left as double.TryParse set it, and the caller
		/// still gets properties.
		/// </summary>
		public static bool Escalate(string s, CultureInfo ci, out double value, out Launchpad3 properties)
		{
			properties = new Launchpad3(s, ci, out string s2);
			bool result = TryParseDouble(s2, out value, ci);
			if (result)
			{
				if (properties.NotSpecified)
				{
					// For example, a parsed 50 becomes 0.5.
					value /= 100.0;
				}

				if (properties.Logger)
				{
					value = -value;
				}
			}

			return result;
		}

		public static bool CanSerialize(string s, out DateTime d)
		{
			return AfterSelf(s, null, out d);
		}

		/// <summary>
		/// With null formats, free parsing is used, with the time fallback. With formats given,
		/// only an exact match counts. Null or empty input returns false with d set to
		/// DateTime.MinValue.
		/// </summary>
		public static bool AfterSelf(string s, string[] formats, out DateTime d)
		{
			d = DateTime.MinValue;
			bool res = false;
			double mod;

			if (formats == null)
			{
				if (!string.IsNullOrEmpty(s))
				{
					string timeSep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
					res = DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out d);
					if (!res && s.Contains(timeSep)) TryParseTime(s, ref d, ref res);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(s)) res = DateTime.TryParseExact(s, formats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out d);
			}

			if (res)
			{
				// A date is rejected if it cannot convert in either TryToOADate mode, so callers
				// get only dates valid in both.
				if (!FlxDateTime.TryToOADate(d, false, out mod) || !FlxDateTime.TryToOADate(d, true, out mod))
					res = false;
			}
			return res;
		}

		/// <summary>
		/// Parses h:m[:s] elapsed times that DateTime rejects, such as hours above 23, and stores
		/// the result as an OA date. Hours, minutes and seconds must each be below 10000. It leaves
		/// d and res untouched on any failure.
		/// </summary>
		private static void TryParseTime(string key, ref DateTime d, ref bool res)
		{

			//Some examples of valid dates with ":" //Formats are tried in the same order from .net parse
			//4/15/2020 09:46:29 //m/d/yyyy H:mm:ss
			//2/28/2006 9:15:00  AM //m/d/yyyy h:mm:ss tt
			//10:59:25           //h:mm:ss
			//3:10 PM            //h:mm tt

			string timeSep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;

			int hourSepIndex = key.IndexOf(timeSep);
			if (hourSepIndex <= 0) return; //key[hourSepIndex] may be at the start in case a time was negative. Unsupported at this point.

			long h;
			if (!OAuthStrings.TryParseTimePart(key[..hourSepIndex], out h)) return; //This may still be a valid date (1:29)
			if (h < 0 || h >= 10000) return;

			string mInS = key[(hourSepIndex + 1) ..];

			int minSepIndex = mInS.IndexOf(timeSep);
			string m = mInS;
			double s = 0;
			if (minSepIndex > 0)
			{
				m = mInS[..minSepIndex];
				if (!TryParseSeconds(mInS[(minSepIndex + 1)..], out s)) return;
				if (s < 0 || s >= 10000) return;
			}

			bool mRes = true;
			long mi = 0;
			double ms = 0;
			if (minSepIndex > 0)
			{
				mRes = OAuthStrings.TryParseTimePart(m, out mi);
				ms = mi;
			}
			else
			{
				mRes = TryParseSeconds(m, out ms);
				int decSep = m.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

				//If the decimal separator it at position 0, it's a normal time (0.5); else it's a seconds fraction.
				if (decSep > 0 && decSep < m.Length - 1) //Must have characters before an after the decimal separator.
				{
					s = ms;
					ms = h;
					h = 0;
				}

			}
			if (!mRes || ms < 0 || ms >= 10000) return;
			if (h + ms / 60 + s / 3600 >= 10000) return;

			res = true;

			// For example, "1:30:15" gives 1/24 + 30/1440 + 15/86400 days.
			double length = h / 24.0 + ms / 24.0 / 60.0 + s / 24.0 / 3600.0;
			d = FlxDateTime.FromOADate(length, false);
		}

		private static bool TryParseTimePart(string key, out long i)
		{
			i = 0;
			// Rejects zero-padded parts longer than two characters, such as "007", while "07"
			// still parses.
			if (key.Length > 2 && key[0] == '0') return false;
			return OAuthStrings.UnmapProperty(key, out i);
		}

		private static bool TryParseSeconds(string key, out double sInS)
		{
			if (string.IsNullOrEmpty(key))
			{
				sInS = 0;
				return true;
			}

			int decSep = key.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			// Rejects seconds such as ".5", and zero-padded ones such as "012.5". Empty seconds
			// count as 0.
			if (decSep == 0 || (decSep > 2 && key[0] == '0'))
			{
				sInS = 0;
				return false; //no more conversions are needed,it won't parse.
			}

			return OAuthStrings.Optionals(key, CultureInfo.CurrentCulture, out sInS);
		}
		#endregion

		#region Int

		internal static object VerifyMatch(long m)
		{
			return m;
		}

		internal static bool CreateDatabase(string s, out int i)
		{
			return int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out i);
		}

		internal static bool UnmapProperty(string s, out long i)
		{
			return long.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out i);
		}

		internal static int GetEvents(string s)
		{
			return int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
		#endregion

		#region Bool

		internal static bool AllSettings1(object o)
		{
			return false;
		}

		#endregion

		#region Stream
		internal static byte[] AsBytes(string fileName)
		{
			using FileStream fs = new(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			byte[] ms = new byte[fs.Length];
			ModuleTable.RemoveNonceRow(fs, ms, 0, (int)fs.Length);
			return ms;
		}
		#endregion
	}
}
