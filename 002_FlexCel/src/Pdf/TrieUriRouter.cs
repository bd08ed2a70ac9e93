using System;
using FlexCel.Core;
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
	internal struct TrieUriRouter
	{
		internal double PrevInAEL;
		internal double WebmasterTools;
		internal double WholeDocument;
		internal double ColorDict;

		public bool Version2
		{
			get
			{
				return PrevInAEL != 0 || WebmasterTools != 0;
			}
		}
		public bool NOrbitals
		{
			get
			{
				return WholeDocument != 0 || ColorDict != 0;
			}
		}
	}
}
