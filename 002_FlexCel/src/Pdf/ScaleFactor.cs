/*
 * Looks up a font's name and style, together with a text argument, in one shared static Montgomery
 * object and turns the string it returns into bytes. A result that begins with the
 * TPdfToken.AssetId token is read, minus that prefix, from the Android application's assets. Any
 * other result goes to RouteInput.GetUsedMethods, and a null lookup result gives null.
 */
using System;
using System.Collections.Generic;


using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
internal static class ScaleFactor
    {
      private static Montgomery OBJECT = new Montgomery();
      private static object DrawFrame = new object();





	    public static byte[] GetLineSpan(TUIFont FileSummaries, string Business)
        {
            string To_GroupedFlow = null;
         
            // The lookup object is a single static instance, so this lock serializes calls into it
            // from different threads.
            lock(DrawFrame)
            {
                To_GroupedFlow = OBJECT.ItemQuestion1(Business, FileSummaries.Name, FileSummaries.Style);
            }

            if (To_GroupedFlow != null) return CompareBinding(To_GroupedFlow);
            return null;
        }


		public static byte[] CompareBinding(string RefreshToken)
		{
				if (RefreshToken.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal))
				{
						return GetValueType(RefreshToken.Substring(TPdfTokens.GetString(TPdfToken.AssetId).Length));
				}
				else return RouteInput.GetUsedMethods(RefreshToken);
         
		}

            static byte[] GetValueType(string MinimumItems)
            {
                using (Stream ConfigurationHandler = Android.App.Application.Context.Assets.Open(MinimumItems))
                using (MemoryStream EntireSheet = new MemoryStream())
                {
                    ConfigurationHandler.CopyTo(EntireSheet);
                    return EntireSheet.ToArray();
                }
            }
		

	}
}
