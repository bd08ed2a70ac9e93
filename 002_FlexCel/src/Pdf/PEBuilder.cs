using System;
using System.Collections.Generic;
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
	internal class ToolBarButton : IComparer<PosConverter>
	{
		public static ToolBarButton VerArgs = new ToolBarButton();

		#region IComparer<PosConverter> Members

		public int Compare(PosConverter IsSpecialName, PosConverter BaseCodec)
		{
			return IsSpecialName.Rotate90CW.CompareTo(BaseCodec.Rotate90CW);
		}

		#endregion
	}

	internal class CountsEntity : OAuthStrings
	{
		#region Variables
		public PosConverter[][] Oldest2;
		private OptsHelper BackGc;
		private OptsHelper ReceivingLock;
		#endregion


		#region Methods
		internal void EventProcessed(int ResponseUri)
		{
			Oldest2 = new PosConverter[ResponseUri][];
		}

		internal void Forward3(int SomeBoolean, int ModFlags)
		{
			Oldest2[SomeBoolean] = new PosConverter[ModFlags];
		}

		internal void LoadChildren(OptsHelper ExplainEndKey)
		{
			BackGc = ExplainEndKey;
		}

		internal void Uninstall(OptsHelper DeviceInfo)
		{
			ReceivingLock = DeviceInfo;
		}

		private bool EnumToString(int MissingElement, ushort NIndexesWas, ushort Copyright, out PosConverter SecretKey)
		{
			if (BackGc != null)
			{
				int RowIndex = BackGc.Replace1(NIndexesWas);
				int ColIndex = ReceivingLock.Replace1(Copyright);
				if (Oldest2.Length < 1 || RowIndex < 0 || RowIndex >= Oldest2.Length
					||	ColIndex < 0 || ColIndex >= Oldest2[0].Length)
				{
					SecretKey = new PosConverter();
					return false;
				}

				SecretKey = Oldest2[RowIndex][ColIndex];
				return true;
			}

			PosConverter chToSearch = new PosConverter();
			chToSearch.Rotate90CW = Copyright;
			int j = Array.BinarySearch(Oldest2[MissingElement], chToSearch, ToolBarButton.VerArgs);
			if (j < 0)
			{
				SecretKey = new PosConverter();
				return false;
			}
			SecretKey = Oldest2[MissingElement][j];
			return true;
		}

		#endregion

		#region ObjectBinder
		public override bool TestInitialize(ZoomTool BeginRegex, PartialFilter Outputs, int Operands, int[] DeleteRole, int ParentId, NewLineFinder IsGroupJoin, ushort DotLocation)
		{
			int _entSet = GroupName.EvenPow(BeginRegex.WriteDateTime(0));
			if (_entSet < 0 || _entSet >= Oldest2.Length) return false;
			if (!BeginRegex.FromNow(IsGroupJoin, DotLocation, out int ElementSize))
			{
				return false;
			}
			if (!EnumToString(_entSet, BeginRegex.WriteDateTime(0), BeginRegex.WriteDateTime(ElementSize), out PosConverter _ch)) return false;

			_ch.MiddleName.DoMouseUp(BeginRegex, 0);
			_ch.Socket.DoMouseUp(BeginRegex, ElementSize);
			return true;
		}

		#endregion
	}
}
