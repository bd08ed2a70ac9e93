/*
 * Holds one scale factor and a flag. Each multiplier property returns a fixed multiple of the
 * scale, so a scale of 2 gives AllNames 10 and TypeId 6. SafeMode is always 0, and Runner is a
 * constant 0.8 whatever the scale.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct BitSet
	{
		private readonly double DataCrc;
		private readonly bool Cache;
		public BitSet(double Value4, bool MatcherNames)
		{
			DataCrc = Value4;
			Cache = MatcherNames;
		}

		public bool TravelTime => Cache;

		public double AllNames => 5.0 * DataCrc;
		public double AsBsonDateTime => 11.0 * DataCrc;
		public double CorArrayValue => 6.0 * DataCrc;
		public double Master => 6.0 * DataCrc;
		public double Friends => 5.0 * DataCrc;
		public double HistorySize => 4.3 * DataCrc;
		public double ImportFromFile => 11.0 * DataCrc;
		public double ThreadPoolType => 6.5 * DataCrc;
		public double TypeId => 3.0 * DataCrc;
		public double LabelToken => 6.5 * DataCrc;
		public double NotSerialized => 1.5 * DataCrc;
		public double SafeMode => 0.0 * DataCrc;
		public double Runner => .8;

		/// <summary>
		/// Keeps the OrderVersion share of the width, centred on the old middle, and the top half
		/// of the height: X 0, width 10 and factor 0.8 give X 1 and width 8.
		/// </summary>
		public static TUIRectangle PreProcess(ref TUIRectangle ScriptArgs, double OrderVersion)
		{
			double NewWidth = ScriptArgs.Width * OrderVersion;
			return new TUIRectangle(ScriptArgs.X + ScriptArgs.Width * (1.0 - OrderVersion) / 2.0,
				ScriptArgs.Y, NewWidth, ScriptArgs.Height / 2.0);
		}
	}
}
