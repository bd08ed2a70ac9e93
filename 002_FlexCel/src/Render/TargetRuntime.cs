/*
 * Holds five mutable doubles, set in parameter order by a single constructor; the struct does
 * nothing beyond storing them.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct TargetRuntime
    {
        public double PrevToken;
        public double EmptyBuffer;
        public double Basename;
        public double Ambience;
        public double BaseRuleSet;
        public TargetRuntime(double NestedStruct, double ContainerPort, double PostRequest, double WriteEncoding, double BadExtension)
        {
            PrevToken = NestedStruct;
            EmptyBuffer = ContainerPort;
            Basename = PostRequest;
            Ambience = WriteEncoding;
            BaseRuleSet = BadExtension;
        }
    }
}
