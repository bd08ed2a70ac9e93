/*
 * Declares an enum with sequential values zero to five plus two explicit members, 1000 and 1001.
 */
using System.Drawing.Design;
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;


namespace FlexCel.Report
{
	internal enum UnaryPixelOps
	{
		FileName = 0,
		TypeDict = 1,
		TypeCount = 2,
		Terminating = 3,
		NextPos = 4,
		Querystring = 5,
		FullProperty = 1001,
		Scavenged = 1000
	}
}
