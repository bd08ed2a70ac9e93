/*
 * Constant-value node: the value is fixed at construction, with carriage returns in strings
 * replaced by spaces, and evaluation writes it out unchanged.
 */
using System;

namespace FlexCel.Report
{
	internal class PropertyChain: ThemeManager
	{
        internal object ElementType;
		
		#region Private
        internal PropertyChain(string MenuOrder, TOneCellValue IsEnum, object AppInfo, int CurrentStepIn):base(MenuOrder, TValueType.Property, CurrentStepIn)
		{
            object XcData = AppInfo;
            string str = XcData as string;
            // For example "a\r\nb" is stored as "a \nb".
            if (str != null && str.IndexOf('\r') >= 0) XcData = str.Replace('\r', ' ');
            ElementType = XcData;
        }
		#endregion

        protected override void FindPreferred( int FslPath,  int PFieldMap,  int mAppDomainConstructionMask,  int ColCount, ReaderStrategy mUserMap)
		{
            mUserMap.ExternalHttp = ElementType;
			mUserMap.LeaveImport = ORDERBY;
        }

    }
}
