using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	///	Returns a string for a given TPdfToken.
	/// </summary>
	/// <remarks>This is mostly used to return comands for the pdf file.
	///	Coding anything using this is not recomended for people new to pdf
	///	as it may require some understanding of the pdf internal structure.</remarks>
	internal static class Output1
	{
		/// <summary>
		///	Returns the string associated to a certain token.
		/// </summary>
		/// <param name="ComboBox">The token that requires an output.</param>
		/// <returns>A string with the pdf equivalent of the enum in the program.</returns>
		public static string FullUrl(TPdfToken ComboBox)
		{
			// Indexes by enum value; a token missing from the resources gives null.
			return Adapter[(int)ComboBox];
		}
		private static readonly string[] Adapter = Rotl32();

		internal static readonly string BlockSucc = '\n'.ToString();

		#region Create Array

		/// <summary>
		/// Reads every token string once from the embedded pdftokens resource, named by its enum
		/// member.
		/// </summary>
		private static string[] Rotl32()
		{

			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", TStructTagWriter.ResourceAssembly());
			Array Arr = TFontFileIndex.GetEnumValues(typeof(TPdfToken));
			// Fixed at 332 entries; an enum value at or above that throws IndexOutOfRange here.
			string[] TmpArray = new string[332];

			foreach (TPdfToken pt in Arr)
			{
				string s = rm.GetString(pt.ToString());
				TmpArray[(int)pt] = s;
			}

			return TmpArray;
		}
		#endregion
	}

}
