/*
 * Subclass of ScriptPipeline that passes its four constructor arguments unchanged to the base.
 */
namespace FlexCel.XlsAdapter;

internal class UInt16Enum : ScriptPipeline
{
    public UInt16Enum(RopeTextReader EnumService, GlowData ILoggerService, MongoMessage JwtUtil, LinearClamped CUnknown) : base(EnumService, ILoggerService, JwtUtil, CUnknown)
    {
    }
}
