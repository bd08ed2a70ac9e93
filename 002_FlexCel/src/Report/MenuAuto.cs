/*
 * Declares a four-member enum with default values zero through three.
 */
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;

namespace FlexCel.Report
{
	#region Enums
	internal enum MenuAuto { IgnoredField, FullSystemPath, LoadingState, CbProlog };

	#endregion
}
