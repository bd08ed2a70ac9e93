/*
 * Declares an internal enumeration of seven named values for the rendering code.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace FlexCel.Render
{
	internal enum StatusForDto {SocketError, PngOptimizer, ShellVersion, DataFromFake2, AccessToken, BlueLevels, AssetElement }

}
