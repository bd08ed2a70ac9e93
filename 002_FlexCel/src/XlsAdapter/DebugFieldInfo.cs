/*
 * Builds and maintains a shape whose bounds are kept in LogEnabled, Behaviors, HeaderSize and
 * OutputBus, and links it to its ContextEntries object when there is one. CustomEvent creates the
 * shape from a point and extents, then PutRecord turns the bounds for the rotation angle. The link
 * back through PatternHelper.Variables is set when the shape is built or cloned and cleared when
 * it is removed.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DebugFieldInfo : ThisIsNoJoke 
	{
		internal DebugFieldInfo(Variance EndRegexType, CssResponse LastMember, RegisterModel ListItemValue, Column SomeValuefff)
			: base(EndRegexType, LastMember, ListItemValue, SomeValuefff )
		{
			IsWrappedBy();
		}

        internal static DebugFieldInfo CustomEvent(CssResponse Layers, RegisterModel ImportFromFile, Column ReadState, TDrawingPoint DefaultWidth, long ErrorReason, long IndexBounds, double IsAllDay)
		{			
            var result = new DebugFieldInfo(new Variance(0, 61455, 16L), Layers, ImportFromFile, ReadState);
			result.LogEnabled = DefaultWidth.X.Emu;
			result.Behaviors = DefaultWidth.Y.Emu;
			// The right and bottom edges are the point plus IndexBounds and ErrorReason, so these
			// two values act as width and height.
			result.HeaderSize = DefaultWidth.X.Emu + IndexBounds;
			result.OutputBus = DefaultWidth.Y.Emu + ErrorReason;

			result.Participants = result.ConfirmUpdate;

			result.PutRecord(null, IsAllDay);
			return result;
		}
        public void PutRecord(long[] Exporter, double Counter3)
		{
            // Raises a negative angle into range; for example, -90 becomes 270.
            for (; Counter3 < 0; Counter3 += 360) { /* do nothing */ }
            Counter3 %= 360;

            // Near a quarter or three-quarter turn, the box is swapped around its centre. Bounds
            // 0,0,100,40 have centre 50,20, and the new bounds are 30,-30,70,70.
            if (Counter3 >= 45 && Counter3 < 135 || Counter3 >= 225 && Counter3 < 315)
			{
				var cx = (LogEnabled + HeaderSize)/2.0;
				var cy = (Behaviors + OutputBus)/2.0;

                var width = HeaderSize - LogEnabled;
                var rx = width/2.0;
                var height = OutputBus - Behaviors;
                var ry = height/2.0;

				// When an array is given, the turned bounds go into it and the shape keeps its own
				// bounds; without an array, the shape itself changes.
				if (Exporter != null)
				{
					Exporter[0] = (long)System.Math.Round(cx - ry);
					Exporter[1] = (long)System.Math.Round(cy - rx);
					Exporter[2] = Exporter[0] + height;
					Exporter[3] = Exporter[1] + width;
				}				
				else
				{
					this.LogEnabled = (long)System.Math.Round(cx - ry);
					this.Behaviors = (long)System.Math.Round(cy - rx);
					this.HeaderSize = this.LogEnabled + height;
					this.OutputBus = this.Behaviors + width;
				}				
				return;
			}

			// For other angles the bounds are not turned, and with a null array nothing happens.
			if (Exporter != null)
			{
				Exporter[0] = LogEnabled;
				Exporter[1] = Behaviors;
				Exporter[2] = HeaderSize;
				Exporter[3] = OutputBus;
			}
		}
		
		protected void IsWrappedBy()
		{
            if (ContextEntries != null)
                ((PatternHelper) ContextEntries)
                .Variables = this;
		}

		internal override void CanSetOptions()
		{
			base.CanSetOptions ();
            // Clears the back link so the context object stops pointing at the removed shape.
            if (ContextEntries != null)
                ((PatternHelper) ContextEntries).Variables = null;
		}

		protected override SparkleShare EndPutBlock(int ProfileValues, int JsonResponses, RegisterModel NotFor, CssResponse MetadataType, ClientMap Constructors)
		{
			var result = (DebugFieldInfo)base.EndPutBlock(ProfileValues, JsonResponses, NotFor, MetadataType, Constructors);
			result.IsWrappedBy();
			if (result.ContextEntries != null) ((PatternHelper) result.ContextEntries).Variables = result;
			return result;
		}
	}
}
