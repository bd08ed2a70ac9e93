/*
 * Two int fields; a default instance holds zero in both of them.
 */
using System.Security.Cryptography;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal struct Statistics
	{
		internal int RegularExit;
		internal int ColorInHigh;
	}
}
