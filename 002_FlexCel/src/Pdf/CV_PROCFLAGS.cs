using System;
#if (WINFORMS)
using System.Windows.Forms;
#endif

namespace FlexCel.Pdf
{
	internal struct CV_PROCFLAGS
	{
		public string src;
		public FlexCel.Core.TUIFontStyle src2;
		public double src3;
		
		public CV_PROCFLAGS(string src, FlexCel.Core.TUIFontStyle src2, double src3)
		{
			this.src = src;
			this.src2 = src2;
			this.src3 = src3;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is CV_PROCFLAGS)) return false;

			CV_PROCFLAGS i = (CV_PROCFLAGS)obj;
			return src == i.src && src2 == i.src2 && src3 == i.src3;
		}

		public override int GetHashCode()
		{
			return FlexCel.Core.AnalysisMode.GetHypothesis(src == null ? 0 : src.GetHashCode(), ((int)src2).GetHashCode(),  src3.GetHashCode());
		}

        public static bool operator ==(CV_PROCFLAGS A, CV_PROCFLAGS B)
        {
            return A.Equals(B);
        }

        public static bool operator !=(CV_PROCFLAGS A, CV_PROCFLAGS B)
        {
            return !(A == B);
		}


		internal void OnPostVisiting()
		{
			src = null;
			src2 &= (~FlexCel.Core.TUIFontStyle.HexMode);
			src3 = -1;
		}
	}



}
