using System;
using System.Globalization;
using FlexCel.Resources;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Messages of the PDF engine. The text of each <see cref="PdfErr"/> is read, by its name, from the PDF
	/// message table in FlexCel.Resources.
	/// </summary>
	internal static class PdfMessages
	{
		private static readonly ColdObservable Table = new ColdObservable();

		/// <summary>
		/// Returns the message of an error, formatted with the given arguments. An error that the table
		/// does not hold gives its name followed by the arguments, so no information is lost.
		/// </summary>
		internal static string GetString(PdfErr ResName, params object[] args)
		{
			string key = ResName.ToString();
			string template;
			try
			{
				template = Table.CreateGet(key);
			}
			catch (Exception)
			{
				template = null; //the table throws for keys it does not hold.
			}

			if (template == null)
			{
				if (args == null || args.Length == 0) return key;
				string[] s = new string[args.Length];
				for (int i = 0; i < args.Length; i++) s[i] = Convert.ToString(args[i], CultureInfo.CurrentCulture);
				return key + ": " + String.Join(", ", s);
			}

			if (args == null || args.Length == 0) return template;
			return String.Format(CultureInfo.CurrentCulture, template, args);
		}

		/// <summary>
		/// Throws a <see cref="FlexCelPdfException"/> with the message of the error.
		/// </summary>
		internal static void ThrowException(PdfErr ResName, params object[] args)
		{
			throw new FlexCelPdfException(GetString(ResName, args), ResName);
		}
	}
}
