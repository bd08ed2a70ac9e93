/*
 * Builds a string table once, when the type is first initialized, by looking up each TPdfToken
 * value's name through SafeRaise. It then returns the string for a given token.
 */
using System;
using FlexCel.Resources;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Private Classes
	internal static class SchemaScope //Localizable resources
	{
		private static readonly string[] Postion = CheckBuffer();

		private static string[] CheckBuffer()
		{
			SafeRaise AdditionalFilePath = new();
			System.Array OnOpenedEntryValues = OAuthStrings.GenerateArgs(typeof(TPdfToken));

			// Slots are indexed by the token's integer value, so every TPdfToken value must lie in
			// 0 to 337 to have a slot.
			string[] LookItUp = new string[338];
			foreach (TPdfToken rm in OnOpenedEntryValues)
			{
				string ORDER = AdditionalFilePath.LoadAssembly(rm.ToString());
				LookItUp[(int)rm] = ORDER;
			}
			return LookItUp;
		}


		public static string IsBaseMethod(TPdfToken RouteIndex)
		{
			return Postion[(int)RouteIndex];
		}

		internal static readonly string DurableField = '\n'.ToString();
	}
	#endregion
}
