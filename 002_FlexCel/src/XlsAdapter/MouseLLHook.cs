using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A ctDataLabel record. It stores information on text labels shown next to a chart.
	/// This record works in conjunction with a ctDataLabExt record.
	/// </summary>
	internal class MouseLLHook:FlexCel.Core.ButtonMixin
	{
        internal MouseLLHook(int parm, byte[] _defRse, DebuggerObject data)
            : base(parm, _defRse, data)
        {
		}

		internal int AsObjectId
		{
			// Two bytes at offset 0.
			get{return GetThisValue(0);}
		}
	}
}
