using FlexCel.Core;
#if(WPF)
using System.Windows;
#else
using System.Drawing.Text;
#endif



namespace FlexCel.Core
{
	internal sealed class Flags64 : MongoIndex
	{

				internal Flags64(TParsedTokenKind RotateCW, TFunctionAndCache HasAutoIncPK):
			base(RotateCW, HasAutoIncPK)
		{}


		protected override object WrappedLines(double Member3, bool UserInfo)
		{
			if (Member3<=0) return TFlxFormulaErrorValue.ErrNum;

			return DummyTool.LogUnformatted(Member3);
		}

	}
}
