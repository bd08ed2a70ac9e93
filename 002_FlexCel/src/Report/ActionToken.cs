/*
 * Declares a four-member enum with default values zero through three.
 */
using System.Drawing.Design;
using FlexCel.Core;
using FlexCel.Render;
using System.Security.Cryptography;


namespace FlexCel.Report
{
	internal enum ActionToken { Mocks, RootNode, NestedTypes, ClassMeta };
}
