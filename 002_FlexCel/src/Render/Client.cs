/*
 * Provides two rendering helpers: a behavior that returns bounds fixed and scaled at construction,
 * and a flag-and-polygon record that reports whether any of its point arrays holds points.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Utility Classes
	internal class Language: ReloadBehavior
	{
		private readonly TUIRectangle Bounds;
		public Language(TUIRectangle ValueTwo, double OrderDetails)
		{
			// A factor of 1 keeps the rectangle; otherwise only width and height scale, so 10x20
			// at factor 2 becomes 20x40 at the same X and Y.
			if (OrderDetails == 1) Bounds = ValueTwo;
			else Bounds = new TUIRectangle(ValueTwo.X, ValueTwo.Y, ValueTwo.Width * OrderDetails, ValueTwo.Height * OrderDetails);

		}

		#region Methods
		/// <summary>
		/// Ignores all of its arguments.
		/// </summary>
		public TUIRectangle WriteDouble(TXlsCellRange Heading, TUIRectangle AllEvents1, TClientAnchor IsSynthetic) 
            => Bounds;

        public void FromHexString(int SqlServer, int EvalContext, UshortParser Localities, CollectionInfo IsAtLineBegin, ref TUIRectangle Counter4, ref TUIRectangle UpdateMillis)
        { }

        #endregion
    }

	internal struct FlashProvider
	{
		internal bool OBJECT;
		internal bool AutoClass;
		internal bool[] NextStepId;
		internal TPointF[][] DynamicErasure;

		internal FlashProvider(bool Catalog, bool CanInvoke)
		{
			NextStepId = null;
			OBJECT = Catalog;
			AutoClass = CanInvoke;
			DynamicErasure = null;
		}

        internal bool JsonInput2()
		{
            // Null or empty inner arrays count as holding no points.
            if (DynamicErasure == null) return false;
            for (int a = 0; a < DynamicErasure.Length; a++) if (DynamicErasure[a] != null && DynamicErasure[a].Length > 0) return true;
            return false;
		}
	}
	#endregion

}
