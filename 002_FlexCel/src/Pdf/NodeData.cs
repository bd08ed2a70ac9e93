using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;
using System.Reflection;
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
	internal class NodeData : IComparer<ScopeWrapper>
	{
		public static NodeData NameTerminator = new NodeData();

		#region IComparer<ScopeWrapper> Members

		public int Compare(ScopeWrapper ClientApp, ScopeWrapper NextCommandId)
		{
			return ClientApp.MasterName.CompareTo(NextCommandId.MasterName);
		}

		#endregion
	}
}
