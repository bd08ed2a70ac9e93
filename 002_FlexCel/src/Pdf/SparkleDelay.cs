/*
 * Maps each TPdfToken value to its text, loaded once from the pdftokens resource into an array
 * indexed by enum value.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal static class SparkleDelay
	{
		public static string ResizeImpl(TPdfToken insertionMode)
		{
			return ExtensionsOnly[(int)insertionMode];
		}

		private static readonly string[] ExtensionsOnly = GetJobKeys();

		private static string[] GetJobKeys()
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("FlexCel.Pdf.pdftokens", FlexCel.Core.PropertyRule.OnShutdown());
			Array enumValues = FlexCel.Core.Derived.ArraySByte(typeof(TPdfToken));
			// Enum values of 314 or more would throw here and in ResizeImpl. Names missing from
			// the resource stay null.
			string[] names = new string[314];
			foreach (TPdfToken j in enumValues)
			{
				string s = rm.GetString(j.ToString());
				names[(int)j] = s;
			}
			return names;
		}


		internal static readonly string OutputEncoding = '\x000a'.ToString();
	}
}
