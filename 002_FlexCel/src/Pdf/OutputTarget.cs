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
	internal class OutputTarget : EditTextBox
	{
		#region Variables
		private AfterPipeline[] PwcsName;
		private AfterPipeline[] StartLocation;
		private ushort[] LocalModeAuth;
		#endregion

		#region Methods
		internal void UnsafeCode(int Models)
		{
			PwcsName = new AfterPipeline[Models];
		}
		internal void ReadEventAsync(int IDontWork)
		{
			StartLocation = new AfterPipeline[IDontWork];
		}
		internal void ResolveEntity(int RatingsCount, AfterPipeline LetKeyword)
		{
			PwcsName[RatingsCount] = LetKeyword;
		}
		internal void GetILOffset(int IsBuiltIn, AfterPipeline Updates)
		{
			StartLocation[IsBuiltIn] = Updates;
		}
		internal void ReadFatMethod(int JobInstance)
		{
			LocalModeAuth = new ushort[JobInstance];
		}
		internal void Discover(int ActiveRoute, ushort TheTextBox)
		{
			LocalModeAuth[ActiveRoute] = TheTextBox;
		}
		#endregion

		public override bool DoRound(LogEventInfo HtmlAttributes, YubikeyResult IsPrimitive, int Religion, SparkleSetup HasInterfaces, ushort ShowMinButton)
		{
			int NewColumnEvents = this.LeftButton.SetReadRole(HtmlAttributes.AssertValid(0));
			if (NewColumnEvents < 0 || NewColumnEvents >= LocalModeAuth.Length) return false;

			if (!this.GetLastLine2(HtmlAttributes, HasInterfaces, ShowMinButton)) return false;

			ushort ViewerInfo = LocalModeAuth[NewColumnEvents];
			HtmlAttributes.AboutClicked(0, ViewerInfo);

			return true;
		}

		private bool GetLastLine2(LogEventInfo SomeProperty, SparkleSetup ClientType, ushort AddAnnotations)
		{
			if (PwcsName != null)
			{
				int p = 0;
				int j = 0;
				while (j < PwcsName.Length)
				{
					p = checked(p - 1);
					if (SomeProperty.RShiftSByte(p)) return false;
					ushort Idx = SomeProperty.AssertValid(p);

					if (!ClientType.AtomHat1(Idx, AddAnnotations))
					{
						if (PwcsName[j].SetReadRole(Idx) < 0) return false;
						j = checked(j + 1);
					}
				}
			}

			if (StartLocation != null)
			{
				int q = 0;
				int j = 0;
				while (j < StartLocation.Length)
				{
					q = checked(q + 1);
					if (SomeProperty.RShiftSByte(q)) return false;
					ushort Idx = SomeProperty.AssertValid(q);

					if (!ClientType.AtomHat1(Idx, AddAnnotations))
					{
						if (StartLocation[j].SetReadRole(Idx) < 0) return false;
						j = checked(j + 1);
					}
				}
			}
			return true;
		}
	}
}
