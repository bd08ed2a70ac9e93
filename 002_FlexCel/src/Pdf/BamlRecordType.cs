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
	internal class BamlRecordType : EditTextBox
	{
		#region Variables

		private SaveCommand[] CraPortTextBox;
		#endregion

		#region Methods
		internal void ReadTrimLock(int MemberProvider)
		{
			CraPortTextBox = new SaveCommand[MemberProvider];
		}
		internal void MixedUnits(int Predecessors, MySpecificDto HasProperties)
		{
			CraPortTextBox[Predecessors].TypeDefinition = HasProperties;
		}
		internal void SetTest(int CurrentBlock, MySpecificDto Lifetime)
		{
			CraPortTextBox[CurrentBlock].OldParameter = Lifetime;
		}
		#endregion

		public override bool CreateTwo(LogEventInfo HttpsRequired, YubikeyResult DocumentHeight, int Chunks, int[] SampleSize, int TagCacheData, SparkleSetup InStandbyMode, ushort IsHoisted)
		{
			int i = this.LeftButton.SetReadRole(HttpsRequired.AssertValid(0));
			if (i < 0 || i >= CraPortTextBox.Length) return false;

			int p;
			if (!HttpsRequired.ProjectFields(InStandbyMode, IsHoisted, out p)) return false;
			int PrevIndex = this.LeftButton.SetReadRole(HttpsRequired.AssertValid(p));
			if (PrevIndex < 0 || PrevIndex >= this.CraPortTextBox.Length) return false;


			this.CraPortTextBox[PrevIndex].OldParameter.GetCurrentDate(this.CraPortTextBox[i].TypeDefinition, HttpsRequired, PutUserData.MakeRegion(HttpsRequired.AssertValid(p), SampleSize), TagCacheData, p);
			return true;
		}
	}
}
