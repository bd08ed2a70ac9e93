/*
 * Sums x^2 + y^2 over the cells of two equal-count ranges where both hold numbers. Example: cells
 * holding 3 and 4 contribute 9 + 16 = 25.
 */
namespace FlexCel.Core
{
internal sealed class RegisterAbout: PTableHeader
{
    internal RegisterAbout(TParsedTokenKind HttpPrefixes, TFunctionAndCache TypeFormat): base(2, HttpPrefixes, TypeFormat, true)
    {
    }

    protected override double PrepareMessage(double HttpPort)
    {
        return HttpPort * HttpPort;
    }

    protected override double ExecuteCount(double PapePolicies, double Creates)
    {
        return PapePolicies + Creates * Creates;
    }
}
}
