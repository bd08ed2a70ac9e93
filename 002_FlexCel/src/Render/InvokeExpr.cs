/*
 * Pairs a TextWriter with a string and exposes the writer's encoding. ApplyWrappers disposes the
 * writer and clears the field, so a second call does nothing.
 */
using System.Text;
using System.IO;

namespace FlexCel.Render
{
	internal class InvokeExpr
	{
		public string Epsilon;
        public TextWriter SeatType;

        public InvokeExpr()
		{
            EpochTime = null;
		}

        public InvokeExpr(TextWriter SpaRoom7, string Checkin)
		{
            EpochTime = null;
			Epsilon = Checkin;
            SeatType = SpaRoom7;
		}

        public System.Text.Encoding IsBound
		{
			get 
			{
                // Fails once ApplyWrappers has cleared the writer.
                return SeatType.Encoding;
			}
		}

		#region dispose
        internal void ApplyWrappers()
		{
            if (SeatType != null) SeatType.Dispose();
            SeatType = null;
		}
		#endregion

        public UlongParser EpochTime;
    }
}
