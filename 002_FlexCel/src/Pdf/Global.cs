using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
#if FULLYMANAGED
using System.Drawing.Drawing2D;
using FlexCel.Render;
#else
using GdiPlus;
#endif
namespace FlexCel.Pdf
{
	internal class Global
	{
		private Dictionary<int, int>FAddrTaken;
		public Global()
		{
			FAddrTaken = new Dictionary<int, int>();
        }


		public void PostEvent(int IsAnsiClass, int SkipFrames)
		{
			if (IsAnsiClass == 0) {FAddrTaken[0] = 0; return;}
			if (FAddrTaken.ContainsKey(IsAnsiClass)) return;
			FAddrTaken[IsAnsiClass] = SkipFrames;
		}

		private static string CreateDeco(int TabsToSpaces)
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0:X4}>", TabsToSpaces);
		}

		public string DecodeCookie()
		{
			StringBuilder s1 = new StringBuilder();
			StringBuilder s2 = new StringBuilder();

			MediaRange MyList = new MediaRange(FAddrTaken.Keys);
			MyList.Sort();

			if (MyList.Count <= 0) return string.Empty;
			int s2cnt = 0;
			int sbcnt = 0;

			int Start = Convert.ToInt32(MyList[0], System.Globalization.CultureInfo.InvariantCulture);
			int End = Start;
			int EndValue = SoftWait(FAddrTaken[Start]);
			bool ConsecutiveValues = true;

			for (int i = 1; i <= MyList.Count; i++)
			{
				int Num = i == MyList.Count? End: MyList[i];
				int NumValue = i == MyList.Count? 0: SoftWait(FAddrTaken[Num]);
                

				#region Encoding

				bool ConsecutiveSurrogateValues =  NumValue == EndValue + 1 && (NumValue & 0xFF) != 0 && (Num & 0xFF) != 0; //Do Not Merge surrogates in the same range since some font readers don't like it: (ligatures working for example with this approach).

				if (End + 1 == Num && (Num & 0xFF) != 0)
				{
					if (!ConsecutiveValues || (Num - Start < 3) || ConsecutiveSurrogateValues)
					{
						End = Num;
						if (ConsecutiveValues) ConsecutiveValues = ConsecutiveSurrogateValues;
						EndValue = NumValue;
						continue;
					}
				}
                if (Start < End)
                {
                    s2.Append(CreateDeco(Start)); //Both values need to be enclosed between < >
                    s2.Append(CreateDeco(End));

                    if (ConsecutiveValues) s2.Append(CreateDeco(SoftWait(FAddrTaken[Start])));
                    else
                    {
                        s2.Append(ParameterUtils.GenLocal(TPdfToken.OpenArray));
                        for (int j = Start; j <= End; j++)
                        {
                            s2.Append(CreateDeco(SoftWait(FAddrTaken[j])));
                        }
                        s2.Append(ParameterUtils.GenLocal(TPdfToken.CloseArray));
                    }
                    s2.Append("\n");
                    s2cnt++;
                }
                else
                {
                    s1.Append(CreateDeco(Start));
                    s1.Append(CreateDeco(SoftWait(FAddrTaken[Start])));
                    s1.Append("\n");
                    sbcnt++;
                }
				End = Num;
				Start = Num;
				ConsecutiveValues = true;
				EndValue = NumValue;
				#endregion
			}

			string r = string.Empty;
			if (sbcnt > 0)
			{
				r +=  sbcnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ParameterUtils.GenLocal(TPdfToken.beginbfchar) + "\n" + s1 + ParameterUtils.GenLocal(TPdfToken.endbfchar) + "\n" ;
			}
			if (s2cnt > 0)
			{
				r +=  s2cnt.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ParameterUtils.GenLocal(TPdfToken.beginbfrange) + "\n" + s2 + ParameterUtils.GenLocal(TPdfToken.endbfrange) + "\n" ;
			}

			return r;

		}

		private int SoftWait(int RandomBytes)
		{
			if (RandomBytes < 0x10000) return RandomBytes;  //surrogate
			RandomBytes -= 0x10000;
			int r = 0xD800 + RandomBytes/1024 << 16;
			r +=        0xDC00 + RandomBytes%1024;
			return r;
		}

		internal bool ReturnWorkItem(int StartColor)
		{
			return FAddrTaken.ContainsKey(StartColor);
		}
	}

    internal struct WarpData
    {
        public string[] ForceLogLevel;
        public int LoopLocalsVar;

        public WarpData(string[] Deletetrigger, int IsReturnValue)
        {
            ForceLogLevel = Deletetrigger;
            LoopLocalsVar = IsReturnValue;
        }

        internal static TUIFontStyle GetTest(int ListenPort)
        {
            TUIFontStyle s = TUIFontStyle.Regular;
            if ((ListenPort & 0x40000) != 0)
            {
                s |= TUIFontStyle.Bold;
            }
            if ((ListenPort & 0x40) != 0)
            {
                s |= TUIFontStyle.Italic;
            }
            return s;
        }
    }
	internal class CompileResult: IComparable
        {
            internal uint ContactsGrid;
            internal uint LoggerName;
            internal uint RemoveFirst;
            internal uint IsDelete;
            internal uint Balanced;

            internal CompileResult(uint ExternalTcpIp, uint ParsedValue, uint CharacterSet, uint AppConfig, uint TheItems)
            {
                ContactsGrid = ExternalTcpIp;
                LoggerName = ParsedValue;
                RemoveFirst = CharacterSet;
                IsDelete = AppConfig;
                Balanced = TheItems;
            }


        #region IComparable Members

            public int CompareTo(object IDoWork)
            {
                CompileResult cs = IDoWork as CompileResult;
                if (cs == null) return -1;
                return this.LoggerName.CompareTo(cs.LoggerName);
            }

            #endregion

        }

}
