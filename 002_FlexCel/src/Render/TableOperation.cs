/*
 * Data record that pairs a header or footer position with two strings, a flag and an image format.
 * The constructor's last argument, HasParams, sets MdPinvokeImpl, while TestName sets ComboMap.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region INTERNAL

	internal class TableOperation
	{
        #region Internal Fields (5)

        internal THeaderAndFooterPos OldOffset;
        internal string ComboMap;
        internal string MdPinvokeImpl;
        internal bool StackBefore;
        internal THtmlImageFormat MasterInfo;
		#endregion Internal Fields

		#region Internal Constructors (1)

		internal TableOperation(THeaderAndFooterPos CloseAll, string TestName, bool UrlOverride, THtmlImageFormat PreviousPath, string HasParams)
		{
			this.OldOffset = CloseAll;
			this.ComboMap = TestName;
			this.StackBefore = UrlOverride;
            this.MasterInfo = PreviousPath;
            this.MdPinvokeImpl = HasParams;
		}
		#endregion Internal Constructors
	}
	#endregion
}
