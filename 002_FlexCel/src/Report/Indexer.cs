/*
 * Holds three image settings referenced from BindResult.HasAlphaChannel. SecondsOnLastUpdate
 * clamps negatives to 0; the other two properties store values unchanged.
 */
using FlexCel.Core;

using FlexCel.Render;

 
namespace FlexCel.Report
{
	internal class Indexer 
	{
		double BytesPerMillis;

		#region Properties
		public double SecondsOnLastUpdate
		{
			get{ return BytesPerMillis; }
			set
			{ 
				if (value < 0)
				{
					BytesPerMillis = 0;
				}
				else
				{
					BytesPerMillis = value;
				}
			}
		}

		double TimesSeen;
		public double Opacity
		{
			get{ return TimesSeen; }
			set{ TimesSeen = value; }
		}

		bool isLayout;
		public bool KeepTransparentIcons
		{
			get { return isLayout; }
			set { isLayout = value; }
		}
		#endregion

		#region Constructors
		internal Indexer(double secondsOnLastUpdate, double opacity, bool keepTransparentIcons)
		{
			// Assigning through the property applies the clamp here too, so -3 is stored as 0.
			SecondsOnLastUpdate = secondsOnLastUpdate;
			Opacity = opacity;
			KeepTransparentIcons = keepTransparentIcons;
		}
		#endregion
	}
}
