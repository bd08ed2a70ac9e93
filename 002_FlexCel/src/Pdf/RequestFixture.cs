/*
 * Both methods throw NotImplementedException unconditionally, so any call fails at once and the
 * arguments are never read.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#nullable disable

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	internal class RequestFixture
	{
		internal void BindToName(TFontDataReader TypeFullName, uint Asserted)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}

		/// <summary>
		/// No TChunkByteArray is ever produced.
		/// </summary>
		internal TChunkByteArray Test1747(Severity CallbackUrl)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}
	}

}
#pragma warning restore 1591
