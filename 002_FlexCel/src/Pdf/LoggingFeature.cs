/*
 * Groups an index, a string and a CustomFrame kind; TargetIdentity turns the kind into a structure
 * role name.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class LoggingFeature
    {
        public readonly int BuildInEvent;
        public readonly string Subject;
        public readonly CustomFrame MdPublic;

        public LoggingFeature(int aSavedIndex, string aSubindex, CustomFrame aLicenseType)
        {
            BuildInEvent = aSavedIndex;
            Subject = aSubindex;
            MdPublic = aLicenseType;
        }

        public string TargetIdentity
        {
            get { return SetupInput(MdPublic); }
        }

        public static string SetupInput(CustomFrame Layouts)
        {
            // Only CustomFrame.IsAttached maps to "Chart"; every other value gives "Figure".
            switch (Layouts)
            {
                case CustomFrame.IsAttached:
                    return "Chart";
                default:
                    return "Figure";
            }
        }
    }
}
