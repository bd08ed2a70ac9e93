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
	internal class MainModule : EditTextBox
	{
		public SomeResource TheRequest;

		public override bool CreateTwo(LogEventInfo HasStrongName, YubikeyResult Addresses, int Implementation, int[] ModulesFolder, int NeedLocation, SparkleSetup RecordCount, ushort InnerFormat)
		{
			if (this.LeftButton.SetReadRole(HasStrongName.AssertValid(0)) < 0) return false;

			TheRequest.UpdateMetadata(HasStrongName, 0);
			return true;
		}
	}
}
