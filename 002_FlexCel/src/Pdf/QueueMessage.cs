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
	internal class QueueMessage : NewFolding
	{
		internal ushort ConfigsDefault;
		internal ushort[] CantClose;

		internal void GetVisualChild(int TestContext)
		{
			CantClose = new ushort[TestContext];
		}

		internal void HasObjectType(int RouteType, ushort EndRegexType)
		{
			CantClose[RouteType] = EndRegexType;
		}

		internal override ushort PrepareAsync(ushort DarkColor)
		{
			if (DarkColor < ConfigsDefault || checked(DarkColor - ConfigsDefault) >= CantClose.Length) return 0;
			return CantClose[checked(DarkColor - ConfigsDefault)];
		}
	}
}
