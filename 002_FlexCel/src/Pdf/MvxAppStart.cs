using System;
using FlexCel.Core;
using System.Reflection;
using ExcelRef = FlexCel.Core.XlsRef3d;
#if (MONOTOUCH || MONOMAC || ANDROID)
#else
using System.Drawing.Printing;
#endif
#if (WindowsCE)
using OpenNETCF.Drawing.Imaging;
using MissingType = System.Reflection.Missing;
#elif (PocketPC || COMPACTFRAMEWORK || SILVERLIGHT)
using MissingType = System.Object;
#else
using System.Drawing.Imaging;
using System.Resources;
using System.Security.Cryptography;

using MissingType = System.Reflection.Missing;
#endif

namespace FlexCel.Pdf
{
	internal class MvxAppStart : EditTextBox
	{
		public ScopeWrapper[][] Generated;
		private NewFolding EndLocation;
		private NewFolding OriginalValue;

		internal void CreatePoints(int WrappedMap)
		{
			Generated = new ScopeWrapper[WrappedMap][];
		}

		internal void Complete1(int DBUserName, int VarianceToken)
		{
			Generated[DBUserName] = new ScopeWrapper[VarianceToken];
		}

		internal void Percent1(NewFolding ReadState)
		{
			EndLocation = ReadState;
		}

		internal void CanBind(NewFolding NamespaceID)
		{
			OriginalValue = NamespaceID;
		}

		private bool LogOutResponse(int InnerContent, ushort TypeToValidate, ushort CanEvaluate, out ScopeWrapper Shortened)
		{
			if (EndLocation != null)
			{
				int i = this.EndLocation.PrepareAsync(TypeToValidate);
				int j = this.OriginalValue.PrepareAsync(CanEvaluate);

				if (Generated.Length < 1 || i < 0 || i >= Generated.Length || j < 0 || j >= Generated[0].Length)
				{
					Shortened = new ScopeWrapper();
					return false;
				}

				Shortened = Generated[i][j];
				return true;
			}

			ScopeWrapper FlObject = new ScopeWrapper();
			FlObject.MasterName = CanEvaluate;
			int index = Array.BinarySearch(Generated[InnerContent], FlObject, NodeData.NameTerminator);
			if (index < 0)
			{
				Shortened = new ScopeWrapper();
				return false;
			}

			Shortened = Generated[InnerContent][index];
			return true;
		}

		public override bool CreateTwo(LogEventInfo BoolValue, YubikeyResult Conditions, int CountChanged, int[] BaseAdress, int TryEnd, SparkleSetup ImageSource, ushort DocumentSize)
		{
			int NoComments = this.LeftButton.SetReadRole(BoolValue.AssertValid(0));
			if (NoComments < 0 || (EndLocation == null && NoComments >= Generated.Length)) return false;

			int m;
			if (!BoolValue.Replace4(ImageSource, DocumentSize, out m)) return false;

			ScopeWrapper VisualPick;
			if (!LogOutResponse(NoComments, BoolValue.AssertValid(0), BoolValue.AssertValid(m), out VisualPick)) return false;

			VisualPick.Screen.UpdateMetadata(BoolValue, 0);
			VisualPick.DelayExecution.UpdateMetadata(BoolValue, m);
			return true;
		}
	}
}
