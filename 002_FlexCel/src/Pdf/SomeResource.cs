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
	internal struct SomeResource
	{
		internal Parser Opcode;
		internal short MaskType;
		internal short MutualAuth;
		internal short KeptRecords;
		internal short InitMap;

		public bool ListenPrefixes
		{
			get { return (this.Opcode & Parser.ErrMsgFormat) != 0; }
		}

		public bool LockType
		{
			get { return (this.Opcode & Parser.Users) != 0; }
		}

		public bool IssuedUtc
		{
			get { return (this.Opcode & Parser.NoNewTimeRetry) != 0; }
		}

		public bool DoToken
		{
			get { return (this.Opcode & Parser.CbParams) != 0; }
		}

		internal static int CloseContainer(Parser Viewport)
		{
			int Lines = 0;
			uint x = 1;
			for (int i = 0; i < 8; i++)
			{
				if ((Viewport & (Parser)x) != 0) Lines = checked(Lines + 2);
				x <<= 1;
			}
			return Lines;
		}

		internal void UpdateMetadata(LogEventInfo RotationY, int UnexpectedType)
		{
			TrieUriRouter BeamOnly = RotationY.LogExpected(UnexpectedType);

			if (Opcode == 0) return;
			if (ListenPrefixes) BeamOnly.PrevInAEL += this.MaskType;
			if (this.LockType) BeamOnly.WebmasterTools += this.MutualAuth;
			if (this.IssuedUtc) BeamOnly.WholeDocument += this.KeptRecords;
			if (this.DoToken) BeamOnly.ColorDict += this.InitMap;

			RotationY.LessOrEqual(UnexpectedType, BeamOnly);
		}
	}
}
