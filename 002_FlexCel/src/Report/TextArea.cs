/*
 * Parses a comma-separated list of sort keys into one TextArea per key. Each key may end in ASC or
 * DESC. Each entry holds the key text and a flag that is set only for DESC. A null list gives
 * null.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Report
{
/// <summary>
/// A struct to hold a key column and its order instructions
/// </summary>
internal struct TextArea
   {
   internal string JoinOuter;
   internal bool MongoDefault;

   public static TextArea[] Download(string aKeys)
      {
      if (aKeys == null)
         return null;

      string[] A = aKeys.Split(',');

      TextArea[] B = new TextArea[A.Length];

      for (int I = 0; I < B.Length; I++)
         {
         B[I] = new TextArea();

         string C = A[I].Trim();

         int k = C.LastIndexOf(' ');

         B[I].JoinOuter = C;

         // This requires text before the last space and at least two characters after it. Example:
         // "Name DESC" becomes "Name" with the flag set. "Name X" and "Name Foo" are kept whole.
         if (k > 0 && k < C.Length - 2)
            {
            string Order = C.Substring(k+1).Trim();
            if (string.Equals(Order, "DESC", StringComparison.OrdinalIgnoreCase))
               {
               B[I].MongoDefault = true;
               B[I].JoinOuter = C.Substring(0, k).Trim();
               }
            else if (string.Equals(Order, "ASC", StringComparison.OrdinalIgnoreCase))
               {
               B[I].JoinOuter = C.Substring(0, k).Trim();
               }
            }
         }
      return B;
      }
   }
}
