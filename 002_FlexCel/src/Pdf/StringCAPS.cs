/*
 * An immutable record of an integer, a string and an InsideBehavior value; IdHack turns the
 * behavior into a label through GenShiftMask.
 */
namespace FlexCel.Pdf
{
    internal class StringCAPS
    {
        public readonly int DbPathDefault;
        public readonly string FdHasDefault;
        public readonly FlexCel.Core.InsideBehavior LpRebootMsg;

        public StringCAPS(int CorThread, string Existing, FlexCel.Core.InsideBehavior ModulesFolder)
        {
            DbPathDefault = CorThread;
            FdHasDefault = Existing;
            LpRebootMsg = ModulesFolder;
        }

        public string IdHack
        {
            get
            {
                return GenShiftMask(LpRebootMsg);
            }
        }

        public static string GenShiftMask(FlexCel.Core.InsideBehavior LineTrackers)
        {
            // Only Reflect gives "Chart"; every other value, undefined numbers included, gives
            // "Figure".
            switch (LineTrackers)
            {
                case FlexCel.Core.InsideBehavior.Reflect:
                    return "Chart";
                default:
                    return "Figure";
            }
        }
    }
}
