/*
 * Holds a shared Random for bounded random integers and the assembly-qualified name of
 * CV_methodprop.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TBiffVerifier
	{
		private static Random RandomGenerator = new Random();
		/// <summary>
		/// Returns a value in 0..Max-1; Max 0 gives 0 and a negative Max throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static int CalcFat32Seed(int Max)
			=> RandomGenerator.Next(Max);
		public static string VerifySector = typeof(CV_methodprop).AssemblyQualifiedName;
	}
}
