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
	internal class MongoDefaults : IComparer<BinarySubtype>
	{
		public static MongoDefaults Difference = new MongoDefaults();

		#region IComparer<BinarySubtype> Members

		public int Compare(BinarySubtype RemoveMethod, BinarySubtype CreatesType)
		{
			if (RemoveMethod.ChunkEndNumber < CreatesType.CurrentLine) return -1;
			if (CreatesType.ChunkEndNumber < RemoveMethod.CurrentLine) return 1;
			return 0;
		}

		#endregion
	}
}
