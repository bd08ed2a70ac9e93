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
	internal struct BinarySubtype
	{
		public ushort CurrentLine;
		public ushort ChunkEndNumber;
		public ushort BusEvents;

		public BinarySubtype(ushort BodyHandler, ushort IsBase, ushort ThirdOne)
		{
			this.CurrentLine = BodyHandler;
			this.ChunkEndNumber = IsBase;
			this.BusEvents = ThirdOne;
		}
	}
}
