/*
 * Declares an enum of two explicit negative values, -1 and -2, with no zero member.
 */
using System.Drawing.Design;
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;


namespace FlexCel.Report
{
	internal enum MyCustomDate { MdReuseSlot = -1, IpDefault = -2 }
}
