/*
 * Declares a four-member internal enum, whose zero value is Unloaded.
 */
using FlexCel.Core;
namespace FlexCel.Core {
	internal enum SuperClass {Unloaded, FileFound, TheRouteData, DataRecord}
}
