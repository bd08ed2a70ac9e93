/*
 * Declares a contract: given a name string, return a MessagePart.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal interface FindsEntity
    {
        MessagePart CurriedLambda(string MyName);
    }
}
