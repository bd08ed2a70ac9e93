/*
 * Bundles a string, a ChainImported and a TOneCellValue into one plain struct.
 */
using System.Drawing.Design;
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;


namespace FlexCel.Report
{
	internal struct PintaCore
	{
		public string Ensures;
		public ChainImported BorderFrame;
		public TOneCellValue ClauseRole;
	}
}
