/*
 * Formula node: it sets Children on the evaluation state to true and then lets the base class
 * evaluate as usual.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OpenListDialog: ThemeManager
	{
		#region Private
        internal OpenListDialog(string MLetter, TOneCellValue dbmodel) : base(MLetter, TValueType.Formula, -1)
		{
		}
		#endregion

        protected override void FindPreferred( int mAppDomainConstructionMask,  int mBaseColumnCount,  int Conn,  int Con,  ReaderStrategy CDDataBind)
		{
			CDDataBind.Children = true;
            base.FindPreferred(mAppDomainConstructionMask, mBaseColumnCount, Conn, Con, CDDataBind);
        }
	}
}
