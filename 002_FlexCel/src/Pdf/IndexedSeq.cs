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
	internal class IndexedSeq : NewFolding
	{
		private BinarySubtype[] Beaker;

		internal void TestCountOne(int TableName)
		{
			Beaker = new BinarySubtype[TableName];
		}

		internal void AddRequired(int EventNumber, ushort ContainerType, ushort CommandResult, ushort HasDefault)
		{
			Beaker[EventNumber] = new BinarySubtype(ContainerType, CommandResult, HasDefault);
		}

		internal override ushort PrepareAsync(ushort TokenEndpoint)
		{
			BinarySubtype ToFind = new BinarySubtype(TokenEndpoint, TokenEndpoint, 0);
			int i = Array.BinarySearch(Beaker, ToFind, MongoDefaults.Difference);
			if (i < 0) return 0;
			return Beaker[i].BusEvents;
		}
	}
}
