/*
 * Declares an internal enum of three constants valued 0, 1 and 2.
 */
using System.Xml.Serialization;
using System.IO.Compression;

namespace FlexCel.Report
{
    internal enum HoganSettings
    {
        ForceLogLevel = 0, SourceLevel = 1, StartingTime = 2,
    }
}
