using System.Xml.Serialization;

namespace FlexCel.Core
{
	/// <summary>
	/// Represents options for the wall of a chart, such as foreground and background color, gradient patterns, etc.
	/// </summary>
	public class ChartWallFillOptions
	{

		private ChartFillOptions FFillOptions;
		private TShapeOptionList FExtraOptions;
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="aFillOptions">Fill Options of the wall.</param>
		/// <param name="aExtraOptions">Extra Options of the wall.</param>
		public ChartWallFillOptions(ChartFillOptions aFillOptions, TShapeOptionList aExtraOptions)
		{
			FFillOptions = aFillOptions;
			FExtraOptions = aExtraOptions;
		}

		/// <summary>
		/// Returns an object with the same values as this instance.
		/// </summary>
		/// <returns></returns>
		public ChartWallFillOptions Clone()
		{
			// The parts are copied so that changes to the clone do not affect this instance; a
			// null part stays null.
			ChartFillOptions fo = FFillOptions == null? null: (ChartFillOptions) FFillOptions.Clone();
			TShapeOptionList eo = FExtraOptions == null? null: (TShapeOptionList) FExtraOptions.Clone();

			return new ChartWallFillOptions(fo, eo);
		}

		/// <summary>
		/// Fill Options of the wall.
		/// </summary>
		public ChartFillOptions FillOptions
		{
			get
			{
				return FFillOptions;
			}
			set
			{
				FFillOptions = value;
			}
		}


		/// <summary>
		/// Extra Options of the wall.
		/// </summary>
		public TShapeOptionList ExtraOptions
		{
			get
			{
				return FExtraOptions;
			}
			set
			{
				FExtraOptions = value;
			}
		}


	}
}
