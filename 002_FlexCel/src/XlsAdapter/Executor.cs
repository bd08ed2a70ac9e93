/*
 * Exposes three values from the SingleNodeJs bytes: byte 2 as a number and two bits of byte 0 as
 * flags.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlxCellRange = FlexCel.Core.TXlsCellRange;

namespace FlexCel.XlsAdapter
{
	internal class Executor : ModuleSecurity
	{
		#region Constructors

        internal Executor(int IsPassive, byte[] RequestDate, LayoutParser LastReading) : base(IsPassive, RequestDate, LastReading) { }

		#endregion
        #region Procedures
        #endregion

        #region Properties
        internal int DummyParameter
        {
            get { return SingleNodeJs[2]; }
        }

        internal bool Standalone
        {
            // These flags are inverted, so they are true when their bit is clear. For example,
            // byte 0 set to 0x12 makes both Standalone and DefaultLocator false.
            get { return (SingleNodeJs[0] & 0x10) == 0; }
        }

        internal bool DefaultLocator
        {
            get { return (SingleNodeJs[0] & 0x2) == 0; }
        }

		#endregion
	}
}
