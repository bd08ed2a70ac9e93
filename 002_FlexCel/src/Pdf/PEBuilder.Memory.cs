using System;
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
	internal class CloseFn
	{
		#region Static Members
		#endregion

		#region Variables
		public ushort[] WindowsDash;
		public ushort[] ClusterSizeEnv;
		public ushort[] NElectrons;
		public ArrayWrapper[] UnaryAddress;
		#endregion


		#region Constructors
		#endregion

		#region Properties
		#endregion
		#region Methods
		#endregion

		#region Object Methods
		internal bool CreateForLine(ZoomTool IsForwarder, int IsDebugging, OptsHelper AddReferences, OptsHelper FullLength, OptsHelper SourceTypes, bool IsAnsiClass, NewLineFinder Signum, ushort IsDead, out int CssClass)
		{
			CssClass = 0;
			if (IsForwarder.IsValidType(IsDebugging + ClusterSizeEnv.Length - 1))
				return false;

			int i = 0; int j = IsDebugging - 1;

			while (i < ClusterSizeEnv.Length)
			{
				++j;
				if (IsForwarder.IsValidType(j))
					return false;

				ushort _charValue = IsForwarder.WriteDateTime(j);

				if (Signum.GetIndent(_charValue, IsDead)) continue;
				if (IsAnsiClass)
				{
					if (FullLength == null) return false;
					_charValue = FullLength.Replace1(_charValue);
				}
				if (ClusterSizeEnv[i] != _charValue) return false;

				i++;
			}

			if (WindowsDash != null)
			{
				i = 0;
				int j2 = IsDebugging - 1;

				while (i < WindowsDash.Length)
				{
					--j2;
					if (IsForwarder.IsValidType(j2))
						return false;
					ushort _charValue2 = IsForwarder.WriteDateTime(j2);

					if (Signum.GetIndent(_charValue2, IsDead)) continue;
					if (IsAnsiClass)
					{
						if (AddReferences == null) return false;
						_charValue2 = AddReferences.Replace1(_charValue2);
					}
					if (WindowsDash[i] != _charValue2) return false;

					i++;
				}
			}

			if (NElectrons != null)
			{
				if (IsForwarder.IsValidType(IsDebugging + ClusterSizeEnv.Length + NElectrons.Length - 1))
					return false;

				int j3 = j;
				i = 0;
				while (i < NElectrons.Length)
				{
					++j3;
					if (IsForwarder.IsValidType(j3))
						return false;

					ushort _charValue3 = IsForwarder.WriteDateTime(j3);

					if (Signum.GetIndent(_charValue3, IsDead)) continue;
					if (IsAnsiClass)
					{
						if (SourceTypes == null) return false;
						_charValue3 = SourceTypes.Replace1(_charValue3);
					}
					if (NElectrons[i] != _charValue3) return false;
					i++;
				}
			}
			CssClass = j - IsDebugging + 2; 
			return true;
		}

		#endregion
	}
}
