using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// The options (properties) of a shape, by id. Simple options hold a 32 bit number; complex ones hold bytes
	/// (strings, arrays, images).
	/// </summary>
	public partial class TShapeOptionList : ICloneable
	{
		private readonly Dictionary<TShapeOption, object> FList = new Dictionary<TShapeOption, object>();

		/// <summary>
		/// The hyperlink of the shape (option pihlShape), kept already read, or null when the shape has none.
		/// </summary>
		private TDrawingHyperlink FHyperLink;

		/// <summary>
		/// The alpha (0 transparent, 255 opaque) of each stop of a gradient fill, in the order of the stops,
		/// or null when every stop is opaque or the fill is no gradient.
		/// </summary>
		private byte[] FGradientStopAlpha;

		#region Fixed point
		/// <summary>
		/// The value of a 16.16 fixed point number (65536 is 1).
		/// </summary>
		internal static double ToJson(long fixedPoint)
		{
			return fixedPoint / 65536.0;
		}
		#endregion

		#region Access
		/// <summary>Number of options.</summary>
		public int Count { get { return FList.Count; } }

		/// <summary>Ids of the options.</summary>
		public IEnumerable<TShapeOption> Keys { get { return FList.Keys; } }

		/// <summary>
		/// The value of an option as an entry (a number, or bytes for a complex option), or null when the option
		/// isn't set. Setting null removes it.
		/// </summary>
		public Always this[TShapeOption option]
		{
			get
			{
				object result;
				if (!FList.TryGetValue(option, out result)) return null;
				byte[] bytes = result as byte[];
				if (bytes != null) return new Always(bytes);
				long v;
				TryGetNumber(option, out v);
				return new Always(v);
			}
			set
			{
				Rollback(option, value);
			}
		}

		/// <summary>True if the option is set.</summary>
		public bool ContainsKey(TShapeOption option) { return FList.ContainsKey(option); }

		/// <summary>Sets an option to a number.</summary>
		public void SetLong(TShapeOption option, long value) { FList[option] = value; }

		/// <summary>Sets an option to bytes.</summary>
		public void SetBytes(TShapeOption option, byte[] value) { FList[option] = value; }

		/// <summary>Sets an option to a string, kept zero-terminated in UTF-16.</summary>
		public void SetString(TShapeOption option, string value)
		{
			if (value == null) FList.Remove(option);
			else FList[option] = Encoding.Unicode.GetBytes(value + "\0");
		}

		/// <summary>Removes an option.</summary>
		public void Remove(TShapeOption option) { FList.Remove(option); }
		#endregion

		#region Typed reads
		private bool TryGetNumber(TShapeOption option, out long value)
		{
			object o;
			if (FList.TryGetValue(option, out o))
			{
				if (o is long) { value = (long)o; return true; }
				if (o is int) { value = (int)o; return true; }
				if (o is uint) { value = (uint)o; return true; }
			}
			value = 0;
			return false;
		}

		/// <summary>The option as an unsigned 32 bit number, or defaultValue.</summary>
		public long AsLong(TShapeOption option, long defaultValue)
		{
			long v;
			return TryGetNumber(option, out v) ? v & 0xFFFFFFFFL : defaultValue;
		}

		/// <summary>The option as an unsigned 32 bit number (a color is kept this way), or defaultValue.</summary>
		public uint RemoveFlag(TShapeOption option, uint defaultValue)
		{
			long v;
			return TryGetNumber(option, out v) ? unchecked((uint)v) : defaultValue;
		}

		/// <summary>The option as a signed 32 bit number, or defaultValue.</summary>
		public long AsSignedLong(TShapeOption option, long defaultValue)
		{
			long v;
			return TryGetNumber(option, out v) ? unchecked((int)v) : defaultValue;
		}

		/// <summary>The option as a signed 32 bit number, or defaultValue.</summary>
		public int AsInt32(TShapeOption option, int defaultValue)
		{
			long v;
			return TryGetNumber(option, out v) ? unchecked((int)v) : defaultValue;
		}

		/// <summary>The option as a 16.16 fixed point number, or defaultValue.</summary>
		public double As1616(TShapeOption option, double defaultValue)
		{
			long v;
			return TryGetNumber(option, out v) ? unchecked((int)v) / 65536.0 : defaultValue;
		}

		/// <summary>
		/// One flag of an option of flags: bit is the flag and bit + 16 says if it is set; when it isn't,
		/// defaultValue.
		/// </summary>
		public bool AsBool(TShapeOption option, bool defaultValue, int bit)
		{
			long v;
			if (!TryGetNumber(option, out v)) return defaultValue;
			if ((v & (1L << (bit + 16))) == 0) return defaultValue;
			return (v & (1L << bit)) != 0;
		}

		/// <summary>The bytes of a complex option, or null.</summary>
		public byte[] AsByteArray(TShapeOption option)
		{
			object o;
			return FList.TryGetValue(option, out o) ? o as byte[] : null;
		}

		/// <summary>A string option (UTF-16, zero-terminated), or defaultValue.</summary>
		public string AsUnicodeString(TShapeOption option, string defaultValue)
		{
			byte[] b = AsByteArray(option);
			if (b == null) return defaultValue;
			string s = Encoding.Unicode.GetString(b, 0, b.Length - b.Length % 2);
			int zero = s.IndexOf('\0');
			return zero >= 0 ? s.Substring(0, zero) : s;
		}

		/// <summary>
		/// True for the options whose string is kept in single-byte ASCII instead of UTF-16.
		/// No option of the shapes this drawing writes is kept so; the string options it reads and writes
		/// (names, descriptions, text) are UTF-16.
		/// </summary>
		internal static bool AllSettings1(TShapeOption option)
		{
			return false;
		}

		/// <summary>
		/// True for the options whose string is kept in UTF-8 instead of UTF-16: the xlsx definition of a shape
		/// that the xls format has no records for, which is XML.
		/// </summary>
		internal static bool SetLineLength(TShapeOption option)
		{
			return option == TShapeOption.xlsxShapeDefinition;
		}

		/// <summary>
		/// How the value of an option is read.
		/// </summary>
		public static TShapeOptionType ShapeOptionType(TShapeOption option)
		{
			if (ToDictionary(option)) return TShapeOptionType.String;
			switch (option)
			{
				case TShapeOption.Rotation:
				case TShapeOption.fillOpacity:
				case TShapeOption.fillBackOpacity:
				case TShapeOption.lineOpacity:
				case TShapeOption.shadowOpacity:
				case TShapeOption.fillAngle:
				case TShapeOption.fillToLeft:
				case TShapeOption.fillToTop:
				case TShapeOption.fillToRight:
				case TShapeOption.fillToBottom:
				case TShapeOption.fillRectLeft:
				case TShapeOption.fillRectTop:
				case TShapeOption.fillRectRight:
				case TShapeOption.fillRectBottom:
				case TShapeOption.cropFromTop:
				case TShapeOption.cropFromBottom:
				case TShapeOption.cropFromLeft:
				case TShapeOption.cropFromRight:
				case TShapeOption.pictureContrast:
				case TShapeOption.pictureGamma:
					return TShapeOptionType.FixedPoint;
				case TShapeOption.adjustValue:
				case TShapeOption.adjust2Value:
				case TShapeOption.adjust3Value:
				case TShapeOption.adjust4Value:
				case TShapeOption.adjust5Value:
				case TShapeOption.adjust6Value:
				case TShapeOption.adjust7Value:
				case TShapeOption.adjust8Value:
				case TShapeOption.fillFocus:
				case TShapeOption.pictureBrightness:
				case TShapeOption.shadowOffsetX:
				case TShapeOption.shadowOffsetY:
				case TShapeOption.shadowSecondOffsetX:
				case TShapeOption.shadowSecondOffsetY:
				case TShapeOption.dxTextLeft:
				case TShapeOption.dyTextTop:
				case TShapeOption.dxTextRight:
				case TShapeOption.dyTextBottom:
				case TShapeOption.geoLeft:
				case TShapeOption.geoTop:
				case TShapeOption.geoRight:
				case TShapeOption.geoBottom:
					return TShapeOptionType.SignedInt;
				default:
					return TShapeOptionType.UnsignedInt;
			}
		}

		/// <summary>
		/// True for options that hold a string.
		/// </summary>
		public static bool ToDictionary(TShapeOption option)
		{
			switch (option)
			{
				case TShapeOption.gtextUNICODE:
				case TShapeOption.gtextRTF:
				case TShapeOption.gtextFont:
				case TShapeOption.pibName:
				case TShapeOption.wzName:
				case TShapeOption.wzDescription:
				case TShapeOption.hyperlinkHint:
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region Gradient
		/// <summary>
		/// The alpha (0 to 255) of each stop of the shape's gradient fill, or null when they are all opaque.
		/// </summary>
		public byte[] GetGradientStopAlpha()
		{
			return FGradientStopAlpha;
		}

		/// <summary>
		/// Sets the alpha of each stop of the gradient fill (null when they are all opaque). The array is copied.
		/// </summary>
		internal void TestDivideInt(byte[] gradientStopAlpha)
		{
			FGradientStopAlpha = gradientStopAlpha == null ? null : (byte[])gradientStopAlpha.Clone();
		}
		#endregion

		#region Hyperlink
		/// <summary>
		/// A copy of the hyperlink stored for option (only pihlShape holds one), or defaultValue when there is none.
		/// </summary>
		public TDrawingHyperlink AsHyperLink(TShapeOption option, TDrawingHyperlink defaultValue)
		{
			if (option != TShapeOption.pihlShape || FHyperLink == null) return defaultValue;
			return TDrawingHyperlink.CloneLink(FHyperLink);
		}

		/// <summary>
		/// A copy of the hyperlink stored for option, or defaultValue. The link is kept read, so the workbook
		/// is not needed to read it.
		/// </summary>
		public TDrawingHyperlink AsHyperLink(ExcelFile xls, TShapeOption option, TDrawingHyperlink defaultValue)
		{
			return AsHyperLink(option, defaultValue);
		}

		/// <summary>
		/// Sets the hyperlink of the shape (option pihlShape); null removes it.
		/// </summary>
		internal void Disconnect(TDrawingHyperlink link)
		{
			FHyperLink = link;
		}
		#endregion

		/// <summary>
		/// Returns a copy of the list; byte values are copied too.
		/// </summary>
		public object Clone()
		{
			TShapeOptionList result = new TShapeOptionList();
			foreach (KeyValuePair<TShapeOption, object> kv in FList)
			{
				byte[] b = kv.Value as byte[];
				result.FList[kv.Key] = b != null ? b.Clone() : kv.Value;
			}
			result.FHyperLink = TDrawingHyperlink.CloneLink(FHyperLink);
			result.FGradientStopAlpha = FGradientStopAlpha == null ? null : (byte[])FGradientStopAlpha.Clone();
			return result;
		}
	}
}
