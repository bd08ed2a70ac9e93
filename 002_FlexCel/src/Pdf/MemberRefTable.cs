/*
 * Static helpers that turn numbers, colors, rectangles, arrays and bytes into PDF text using the
 * invariant culture. Numbers get at most four decimals, and ChildQuery also clamps to plus or
 * minus 4e6. The array builders can wrap their output in the array open and close tokens.
 */
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class MemberRefTable 
	{
		/// <summary>
		/// Clamps then formats; e.g. 1.23456 gives "1.2346", 5e6 gives "4000000" and 2.0 gives "2".
		/// </summary>
		public static string ChildQuery(double XOffset)
		{
			//makes sure XOffset is within PDF range, otherwise acrobat could crash
			if (XOffset > 4e6)
				XOffset = 4e6;
			if (XOffset < -4e6)
				XOffset = -4e6;

			return XOffset.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same format as ChildQuery but without clamping.
		/// </summary>
		public static string AutoFormatter(double Expiry)
		{
			return Expiry.ToString("0.####", CultureInfo.InvariantCulture);
		}

		public static string InitLookup(long ColumnName)
		{
			return ColumnName.ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Scales each channel from 0-255 into 0-1; e.g. R=255, G=128, B=0 gives "1 0.502 0".
		/// </summary>
		public static string GetBlockIdList(TUIColor CharacterSet)
		{
			return ChildQuery(CharacterSet.R / 255.0) + " " + ChildQuery(CharacterSet.G / 255.0) + " " + ChildQuery(CharacterSet.B / 255.0); 

		}

		/// <summary>
		/// Order is Left Top Right Bottom; IsPathRooted below writes Width and Height instead of
		/// Right and Bottom.
		/// </summary>
		public static string GetCecilObject(TUIRectangle ServerTimeout, bool HasYield)
		{
			StringBuilder Result = new StringBuilder();
			if (HasYield) Result.Append(AfterPipeline.DeleteObject(TPdfToken.OpenArray));
			Result.Append(ChildQuery(ServerTimeout.Left));  
			Result.Append(" ");
			Result.Append(ChildQuery(ServerTimeout.Top));  
			Result.Append(" ");
			Result.Append(ChildQuery(ServerTimeout.Right));  
			Result.Append(" ");
			Result.Append(ChildQuery(ServerTimeout.Bottom));  
			
			if (HasYield) Result.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
			return Result.ToString();
		}


		public static string IsPathRooted(TUIRectangle Postal, bool TypeHandle)
		{
			StringBuilder Result = new StringBuilder();
			if (TypeHandle) Result.Append(AfterPipeline.DeleteObject(TPdfToken.OpenArray));
			Result.Append(ChildQuery(Postal.Left));  
			Result.Append(" ");
			Result.Append(ChildQuery(Postal.Top));  
			Result.Append(" ");
			Result.Append(ChildQuery(Postal.Width));  
			Result.Append(" ");
			Result.Append(ChildQuery(Postal.Height));  
			
			if (TypeHandle) Result.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
			return Result.ToString();
		}

		/// <summary>
		/// Values are space-separated with no trailing space; an empty array gives an empty string,
		/// or only the brackets when OptionType is set.
		/// </summary>
		public static string CreateClassMap(double[] Conneg, bool OptionType)
		{
			StringBuilder Result = new StringBuilder();
			if (OptionType) Result.Append(AfterPipeline.DeleteObject(TPdfToken.OpenArray));
			for (int i = 0; i < Conneg.Length; i++)
			{
				Result.Append(ChildQuery(Conneg[i]));  
				if (i < Conneg.Length -1) Result.Append(" ");
			}
			if (OptionType) Result.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
			return Result.ToString();
		}

		public static string PopulateStore(int[] IsNestedPublic, bool ToolBar)
		{
			StringBuilder Result = new StringBuilder();
			if (ToolBar) Result.Append(AfterPipeline.DeleteObject(TPdfToken.OpenArray));
			for (int i = 0; i < IsNestedPublic.Length; i++)
			{
				Result.Append(InitLookup(IsNestedPublic[i]));  
				if (i < IsNestedPublic.Length -1) Result.Append(" ");
			}
			if (ToolBar) Result.Append(AfterPipeline.DeleteObject(TPdfToken.CloseArray));
			return Result.ToString();
		}

		/// <summary>
		/// Two uppercase hex digits per byte, optionally between '&lt;' and '&gt;'; e.g. {0x0A,
		/// 0xFF} gives "&lt;0AFF&gt;". The capacity covers the digits plus room for the delimiters.
		/// </summary>
		public static string FindTypeRef(byte[] SmallInteger, bool SomeField1)
		{
			StringBuilder Result = new StringBuilder(SmallInteger.Length * 2 + 4);
			if (SomeField1) Result.Append("<");
			for (int i = 0; i < SmallInteger.Length; i++)
			{
				Result.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", SmallInteger[i]);  
			}
			if (SomeField1) Result.Append(">");
			return Result.ToString();
		}
	}
}
