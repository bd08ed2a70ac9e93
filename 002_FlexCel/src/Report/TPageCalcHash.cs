/*
 * Resolves format names. SecurityBuffer is a case-insensitive map from names to user formats.
 * IsExpression bundles that map with a CustomResolver and resolves a name, checking the resolver
 * first. It also evaluates the argument values that a user format receives.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TCustomFunctions
	internal sealed class SecurityBuffer : Dictionary<string, TFlexCelUserFormat>
	{
        public SecurityBuffer()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
	}

	#endregion

	#region TFlexCelUserFormats
	internal struct IsExpression
	{
		public CustomResolver Verbose;
		public SecurityBuffer ChecksumSize;

        public IsExpression(CustomResolver EqualsSign, SecurityBuffer HasInterfaces)
		{
			this.Verbose = EqualsSign;
			this.ChecksumSize = HasInterfaces;
		}

		/// <summary>
		/// Returns true if either map holds the name; a null map is skipped.
		/// </summary>
		internal bool KeyDown5(string InvalidDSig)
		{
            if (Verbose != null && Verbose.ContainsKey(InvalidDSig)) return true;
            if (ChecksumSize != null && ChecksumSize.ContainsKey(InvalidDSig)) return true;
            return false;
		}

	
		/// <summary>
		/// A match in Verbose is returned directly. A name found in ChecksumSize with a null entry
		/// throws ErrUndefinedUserFormat. A non-null entry is evaluated against the range and
		/// arguments and wrapped in a new HiPerfTimer with false as its last argument. An unknown
		/// name throws ErrInvalidFormat only when Verbose is set; with both maps null the method
		/// returns null.
		/// </summary>
		internal FlexCel.Core.HiPerfTimer TestReverse(string FeatureArgs, ExcelFile Conferences, TXlsCellRange CANCELLED, object[] IsDisplayClass)
		{
            FlexCel.Core.HiPerfTimer UForm;
            if (Verbose != null && Verbose.TryGetValue(FeatureArgs, out UForm))
			{
				return UForm;
			}

            TFlexCelUserFormat CForm = null;
			if (ChecksumSize != null && ChecksumSize.TryGetValue(FeatureArgs, out CForm))
			{
				if (CForm == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, FeatureArgs);
				TFlxPartialFormat UFValue = CForm.Evaluate(Conferences, CANCELLED,IsDisplayClass);
				return new FlexCel.Core.HiPerfTimer(UFValue.Format, UFValue.Apply, UFValue.ExternalBorders, false);
			}

			if (Verbose != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, FeatureArgs);
			return null;
		}

        /// <summary>
        /// Evaluates each value at the given offsets in its own scanner. The result array is
        /// aligned index by index with MinCount, and a null input gives an empty array.
        /// </summary>
        internal static object[] LogicalOrTest(ExcelFile IsDocumentType, int IsStaticCall, int SpaRoom1, int PhysicalPath, int OAuthTokens, TOneCellValue[] MinCount)
		{
            if (MinCount == null) return new object[0];
			
            object[] TestLog = new object[MinCount.Length];
            for (int i = 0; i < MinCount.Length; i++)
            {
                 JsonScanner Scanner = new JsonScanner();
                 Scanner.OutputModel = IsDocumentType;
                 MinCount[i].FlushTest(IsStaticCall, SpaRoom1, PhysicalPath, OAuthTokens, Scanner);
                 TestLog[i] = Scanner.TestLogger;
            }
			return TestLog;
		}

	}
	#endregion
}
