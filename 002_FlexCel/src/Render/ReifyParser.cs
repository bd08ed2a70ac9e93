#if (WPF)
using FlexCel.Core;
#else
using FlexCel.Core;
#endif

#pragma warning disable 1591

namespace FlexCel.Render 
{
    internal struct ReifyParser
	{
		private int AnyCPU;
		private int Cancel;
        public ReifyParser(int AutoReload, int IsBsonNull) { AnyCPU = AutoReload; Cancel = IsBsonNull; }
		public override bool Equals(object RequestUri) 
		{
			if (!(RequestUri is ReifyParser)) return false;
			return (ReifyParser)RequestUri == this;
        }
        public override int GetHashCode() {return NoOpJob.AddPInvokeInfo(AnyCPU, Cancel);}
		public static bool operator==(ReifyParser IsNative, ReifyParser MasterStatus) 
		{
			return IsNative.AnyCPU == MasterStatus.AnyCPU && IsNative.Cancel == MasterStatus.Cancel;
		}
		public static bool operator!=(ReifyParser IsNative, ReifyParser MasterStatus) 
		{
			return !(IsNative == MasterStatus);
		}
	}
}
