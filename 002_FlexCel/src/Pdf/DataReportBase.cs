using FlexCel.Core;
#if (MONOTOUCH || XAMARINMAC) && !FULLYMANAGED
using CoreGraphics;
using UIColor = UIKit.UIColor;
using RectangleF = CoreGraphics.CGRect;
using PointF = CoreGraphics.CGPoint;
using SizeF = CoreGraphics.CGSize;
#elif WINDOWS_UWP
using TextRange = Windows.UI.Xaml.Documents.TextRange;
#else
using RectangleF = System.Drawing.RectangleF;
using PointF = System.Drawing.PointF;
using SizeF = System.Drawing.SizeF;
#endif

namespace FlexCel.Pdf
{
	internal class DataReportBase : OAuthStrings
	{
		#region Methods
		protected void StaticCall(ArrayWrapper[] RestCMD, ZoomTool HasBeenSet, PartialFilter Orderings, int GridFS, int DoubleValue, NewLineFinder Metrics)
		{
			if (GridFS > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < RestCMD.Length; i++)
			{
				ArrayWrapper currRuleCmd = RestCMD[i];
				if (currRuleCmd.Nodes < Orderings.HoistedVariant)
				{
					FooObject _rule = Orderings[currRuleCmd.Nodes];
					for (int j = 0; j < _rule.HasIdIndex.Length; j++)
					{
						MvxWpfSetup r = _rule.HasIdIndex[j];
						if (r != null)
						{
							if (r.Present(HasBeenSet, Orderings, GridFS + 1, Metrics, _rule.Synchronizer)) break;
						}
					}
				}
			}
		}

		protected void Release(ArrayWrapper[] RootUrl, ZoomTool LogsDir, PartialFilter ActualPolicies, int DialogName, int TimeMillis, int[] Constraint, int OutputValues, NewLineFinder UserStateId)
		{
			if (DialogName > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < RootUrl.Length; i++)
			{
				ArrayWrapper currRuleCmd = RootUrl[i];
				if (currRuleCmd.Nodes < ActualPolicies.HoistedVariant)
				{
					FooObject _rule = ActualPolicies[currRuleCmd.Nodes];
					for (int j = 0; j < _rule.HasIdIndex.Length; j++)
					{
						MvxWpfSetup r = _rule.HasIdIndex[j];
						if (r != null)
						{
							if (r.TestInitialize(LogsDir, ActualPolicies, DialogName + 1, Constraint, OutputValues, UserStateId, _rule.Synchronizer)) break;
						}
					}
				}
			}

			LogsDir.GetSetter(TimeMillis);
		}
		#endregion
	}
}
