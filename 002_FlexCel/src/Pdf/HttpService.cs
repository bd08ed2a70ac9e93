/*
 * Maps TPdfToken values to their text, loaded once from the "FlexCel.Pdf.pdftokens" resources when
 * the type is first used.
 */
using System;
using System.Resources;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	
	internal static class HttpService
	{
		#region Tokens

		private static readonly string[] ptsTokens = InitializeTokens();

		public static string ExtendInfinite(TPdfToken ctON7)
		{
			return ptsTokens[(int)ctON7];
		}

		private static string[] InitializeTokens()
		{
			ResourceManager TokenNames = new ResourceManager("FlexCel.Pdf.pdftokens", LdTokenPattern.PostPre());
			Array arr = ETagRequest.AfterRollback(typeof(TPdfToken));
			// The table has a fixed 324 slots, so an enum value of 324 or more throws. A token
			// missing from the resources maps to null.
			string[] rTokens = new string[324];

			foreach (TPdfToken t in arr)
			{
				string tokenName = TokenNames.GetString(t.ToString());
				rTokens[(int)t] = tokenName;
			}
			return rTokens;
		}
		#endregion

		/// <summary>
		/// A single line feed character.
		/// </summary>
		internal static readonly string Reason = Convert.ToString((char)10);
	}

}
