/*
 * Holds a size with a second number and a flag. The Dependencies setter turns negative values into
 * 0. Because the constructor assigns through the setters, a value of -5 is stored as 0 even at
 * creation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Structure to hold colwidth and rowheight
	/// </summary>
	internal class KeySeq
	{
		private double TextEncoding;
		private double DebuggerHidden;
		private bool ChunkIsDirty;

		internal KeySeq(double HeaderFontSize, double CorStepper, bool CanRemove)
		{
			Dependencies = HeaderFontSize;
			NotIncluded = CorStepper;
			ActiveEvals = CanRemove;
		}


		public double Dependencies
		{
			get {return TextEncoding;}
			set
			{
				if (value < 0)
				{
					TextEncoding = 0;
					return;
				}
				TextEncoding = value;
			}
		}

		public double NotIncluded
		{
			get {return DebuggerHidden;}
			set {DebuggerHidden = value;}
		}

		public bool ActiveEvals
		{
			get {return ChunkIsDirty;}
			set {ChunkIsDirty = value;}
		}
	}
}
