/*
 * Holds four flags and two integer counters, with a factory for their starting values.
 */
using FlexCel.Render;

namespace FlexCel.Core
{
	internal struct DebugType
	{

		internal bool QuickEdit;
		internal bool StreamsStream;
		internal bool Coral;
		internal bool CurrentHi;
        internal int FinishedTokenQ;
        internal int LogOut;

#region BeginUpdate

        /// <summary>
        /// Unlike default(DebugType), the returned value has QuickEdit and CurrentHi true, while
        /// the other flags stay false and both counters zero.
        /// </summary>
        internal static DebugType BeginUpdate()
		{
            DebugType d = new DebugType()
			{
				QuickEdit = true,
				StreamsStream = false,
				Coral = false,
				CurrentHi = true,
                FinishedTokenQ = 0,
                LogOut = 0
			};

            return d;
        }
		#endregion

	}

}
