/*
 * Internal enumeration of three members, IsParams, SatFactor and Extern, numbered 0 to 2.
 */
#pragma warning disable 1591

namespace FlexCel.Render
{
    internal enum EvalReader
    {
	IsParams, SatFactor, Extern
    }
}
