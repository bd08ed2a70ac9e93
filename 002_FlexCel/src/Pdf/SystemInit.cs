using System;
using ExtractNum = System.UIntPtr;
using ExtractSize = System.UIntPtr;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles ligature substitutions. Example:
	/// In latin "ff" is replaced with "f".
	/// The assumptions in the substitutions are: 
	/// - In a ligature "markers" will be before the ligature, except if the marker itself is part of the ligature. This substitution does not check that.
	/// - non matching markers will not be checked when doing the replacement (they are assumed to be pushed by other substitutions like GSUB in the sequence.)
	/// </summary>
	/// <remarks>
	/// This class is somewhat similar to a string. It just stores the number of code points that creates the substitution, and the code point it prodices.
	/// </remarks>
	internal class SystemInit : DerivedNew
	{

		#region ApplyBidiAlgorithmSubstitutions

		public int SpecialOpCode;

		/// <summary>
		/// Replaces the glyph at position 0 with itself plus SpecialOpCode, but only if it is
		/// covered by HostServer.
		/// </summary>
		public override bool StoreJob(ModelBind MessageOrdinal, PathSegment Values2, int TextWrapping, CloudsData JoinConditions, ushort IsSuccess)
		{
			// A negative index means the glyph is not covered, so this subtable does not apply.
			int Line = HostServer.GetLineSpan(MessageOrdinal.GetContexts(0));
			if (Line < 0)
				return false;
			// The sum is cast to ushort, so it wraps modulo 65536; for example 65535 + 2 gives 1.
			MessageOrdinal.ReadAttribute(0, (ushort)(MessageOrdinal.GetContexts(0) + SpecialOpCode));
			return true;
		}

		#endregion
	}
}
