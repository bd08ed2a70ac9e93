/*
 * Internal interface whose single method maps a string to an OptionAction.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal interface JobKey
    {
        OptionAction TrickyCast3(string UserErrorIcon);
    }
}
