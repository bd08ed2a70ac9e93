using System;
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Render 
{
	/// <summary>
	/// Structure that holds the result of the safe operation 
	/// </summary>
	struct SafeModeResult
		{
		/// <summary>
		/// Readonly, so equality and hash never change after construction.
		/// </summary>
		private readonly int SequenceID;
		private readonly int MonthlyToken;

		public SafeModeResult(int sequence, int monthlytoken)
			{
			SequenceID = sequence;
			MonthlyToken = monthlytoken;
			}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		public override bool Equals(object obj)
			{
			SafeModeResult sm;
			// Returns false when obj cannot be read as a SafeModeResult; otherwise defers to == so
			// Equals and the operator always agree.
			if (!FlxUtils.IsValType(obj, out sm)) return false;
			return sm == this;
			}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
			{
			// Only the two fields compared by == are passed here, so equal values give identical
			// arguments.
			return Executor.Test2x2x2(SequenceID, MonthlyToken);
			}

		/// <summary>
		/// Tests whether this SafeModeResult has the same values as another SafeModeResult.
		/// </summary>
		public static bool operator==(SafeModeResult A, SafeModeResult B)
			{
			return A.SequenceID == B.SequenceID && A.MonthlyToken == B.MonthlyToken;
			}

		/// <summary>
		/// Tests whether two SafeModeResult objects are different.
		/// </summary>
		public static bool operator!=(SafeModeResult A, SafeModeResult B)
			{
			return !(A == B);
			}

		}
}
