#if (MONOTOUCH || ANDROID)
using FlexCel.Render;
#else
#endif
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal struct ScriptResult
	{
		#region Variables
		internal bool CoreQueues;
		internal bool TcpType;
		internal bool ImplMap;
		internal bool Determiner;
		internal bool Visuals;
		internal bool YyDefRed;
		internal bool ZeroPosition;
		internal bool FromPositions;
		internal bool FirstEvent;
        internal bool LabelOutput;
        internal bool KeyStore;
		#endregion

		#region Methods
        internal void GetMetaObject()
        {
            CoreQueues = true;
            Determiner = true;
            Visuals = true;
            ZeroPosition = true;
        }

        #endregion

    }
}
