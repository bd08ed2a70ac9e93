using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
#if (MONOTOUCH || ANDROID )
using Font = FlexCel.Render.MonoFont;
#else
using System.Drawing;
#endif

namespace FlexCel.Core
{
    internal class MyControl : OrderDtoString
    {
        internal MyControl(int Rule, StringEndpoint ext31, SeatOrderLine EventName): base(Rule, ext31, EventName, 0, false, true)
		{ }

        internal override object SaveList(XriIdentifier _this, DeniedToHandle Delta, AXmlParser navigationService, CharConstant Sender, ClientOptions Activity)
        {
            return base.SaveList(_this, Delta, XmlResponse.ImageUrl, Sender, Activity);
        }

        internal override void FromTo(double DummyProp, ref double IsWarningString, bool Obj, AXmlParser g)
        {
            if (Obj) IsWarningString = DummyProp;
            else IsWarningString *= DummyProp;
        }
    }

    internal sealed class Writer : Return
    {
        internal Writer(int field, StringEndpoint ext35, SeatOrderLine FirstProc)
            : base(field, ext35, FirstProc)
		{ }

        internal override object SaveList(XriIdentifier provider, DeniedToHandle ext32, AXmlParser URL, CharConstant name, ClientOptions Activity)
        {
            if (Dictionary == 0)
            {
                int rows = 1;
                int columns = ext32.Mta2sta;
                if (columns <= 0 || (columns == 1 && rows == 1)) return (double)(ext32.HttpMethod + 1 + ext32.Oldest3);

                object[,] retArray = new object[rows, columns];
                for (int counterRow = 0; counterRow < rows; counterRow++)
                    for (int counterCol = 0; counterCol < columns; counterCol++)
                        retArray[counterRow, counterCol] = (double)(ext32.HttpMethod + 1 + counterCol + ext32.Oldest3);
                return retArray;
            }

            ReaderContext first;
            ReaderContext last;
            object[,] retNames;
            TFlxFormulaErrorValue err = MemberAccess.AddOrReplace(provider, ext32, name, Activity, out first, out last, out retNames, false);
            if (err != TFlxFormulaErrorValue.UnknownError) return err;

            if (ext32.AllowNull)
            {
                object[,] ret = new object[1, last.InnerDisp - first.InnerDisp + 1];
                for (int i = first.InnerDisp; i <= last.InnerDisp; i++)
                    ret[0, i - first.InnerDisp] = i + 0.0;
                return MemberAccess.SpecTestDivInt(ret);
            }
            else return first.InnerDisp + 0.0;
        }
    }
}
