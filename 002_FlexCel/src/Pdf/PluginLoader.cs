/*
 * An immutable record of one attachment: two strings, a date, its kind and a delegate that
 * provides its data.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct PluginLoader
    {
        public readonly TPdfAttachmentDataProviderDelegate CantClose;
        public readonly string Qubitization;
        public readonly DateTime OriginalColor;
        public readonly String SetterBuilder;
        public readonly TPdfAttachmentKind ProfilingOff;

        /// <summary>
        /// Parameter order differs from field order: Street1 goes to Qubitization and SerializeJson
        /// to SetterBuilder.
        /// </summary>
        public PluginLoader(string Street1, string SerializeJson, DateTime ParsedOperator, TPdfAttachmentKind Policies, TPdfAttachmentDataProviderDelegate BookRestaurant)
        {
            CantClose = BookRestaurant;
            Qubitization = Street1;
            SetterBuilder = SerializeJson;
            OriginalColor = ParsedOperator;
            ProfilingOff = Policies;
        }
    }
}
