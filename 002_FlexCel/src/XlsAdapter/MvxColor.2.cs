/*
 * Holds a rectangle in EMU coordinates and links the SeqReadResult stored in BeginColumn back to
 * itself through HostServer. CreateTeam builds the rectangle from a corner point and two extents,
 * then passes an angle to ForwardChar3, which swaps width and height around the centre for angles
 * near 90 or 270 degrees. ArrayFor clears that back-link after the base cleanup, and OnExpanding
 * points the copy's reader at the copy instead of at the source.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region MvxColor
    internal class MvxColor : Job1Listener
    {
        #region Constructor
        internal MvxColor(OAuthToken isControl, NewDelegate settProgId, FileMetadata pscript, ServiceRemoved verticalGap)
            : base(isControl, settProgId, pscript, verticalGap)
        {
            CanBeVolatile();
        }

        internal static MvxColor CreateTeam(NewDelegate OemModule, FileMetadata CtrlSet, ServiceRemoved TmpGal, TDrawingPoint first, long assTotal, long Zero, double mValue)
        {
            // The right edge is the point's X plus Zero and the bottom is its Y plus assTotal, so
            // both extents grow from the same corner.
            MvxColor ret = new MvxColor(new OAuthToken(0, 61455, 16), OemModule, CtrlSet, TmpGal)
            {
                UNQUOTE = first.X.Emu,
                GuidField = first.Y.Emu,
                ColumnIndex = first.X.Emu + Zero,
                MdVirtual = first.Y.Emu + assTotal
            };
            ret.DefaultAccept = ret.StartVC;
            // A null array makes ForwardChar3 rewrite the four bounds in place instead of
            // reporting them.
            ret.ForwardChar3(null, mValue);
            return ret;
        }

        #endregion

        #region protected methods
        protected void CanBeVolatile()
        {
            if (BeginColumn != null)
            {
                ((SeqReadResult)BeginColumn).HostServer = this;
            }
        }
        #endregion

        #region Public methods

        internal override void ArrayFor()
        {
            base.ArrayFor();

            // Runs after the base cleanup, so the reader stops referring to this instance.
            if (BeginColumn != null)
            {
                ((SeqReadResult)BeginColumn).HostServer = null;
            }
        }

        /// <summary>
        /// The angle is first brought into [0, 360), so -90 becomes 270. Example with left 0, top
        /// 0, right 100, bottom 40 at 90 degrees: centre (50, 20), new left round(50 - 20) = 30,
        /// new top round(20 - 50) = -30, right 30 + 40 = 70, bottom -30 + 100 = 70, a 40 by 100 box
        /// on the same centre.
        /// </summary>
        public void ForwardChar3(long[] aValues, double angle)
        {
            while (angle < 0) angle += 360;		//transform it to [0, 360)
            angle %= 360;

            if ((angle >= 45 && angle < 135) ||
                (angle >= 225 && angle < 315)) // swap dimensions.
            {
                double xC = (this.UNQUOTE + this.ColumnIndex) / 2.0;
                double yC = (this.GuidField + this.MdVirtual) / 2.0;
                long oldWidth = this.ColumnIndex - this.UNQUOTE;
                double newWidth = (double)oldWidth / 2;
                long oldHeight = this.MdVirtual - this.GuidField;
                double newHeight = (double)oldHeight / 2;

                // With an array the swapped bounds go to indexes 0 to 3 and the fields keep their
                // values.
                if (aValues != null)
                {
                    aValues[0] = (long)Math.Round(xC - newHeight);
                    aValues[1] = (long)Math.Round(yC - newWidth);
                    aValues[2] = aValues[0] + oldHeight;
                    aValues[3] = aValues[1] + oldWidth;
                }
                else
                {
                    this.UNQUOTE = (long)Math.Round(xC - newHeight);
                    this.GuidField = (long)Math.Round(yC - newWidth);
                    this.ColumnIndex = this.UNQUOTE + oldHeight;
                    this.MdVirtual = this.GuidField + oldWidth;
                }
            }
            else
            {
                // Outside the swap ranges the bounds are only copied out; with a null array
                // nothing changes.
                if (aValues != null)
                {
                    aValues[0] = this.UNQUOTE;
                    aValues[1] = this.GuidField;
                    aValues[2] = this.ColumnIndex;
                    aValues[3] = this.MdVirtual;
                }
            }
        }
        #endregion

        protected override VenuePage OnExpanding(int New, int PrevPermanent, FileMetadata AllowOverrideDefinition, NewDelegate EmitOutboundOue, HorzJoinRec Patch)
        {
            MvxColor ret = (MvxColor)base.OnExpanding(New, PrevPermanent, AllowOverrideDefinition, EmitOutboundOue, Patch);
            ret.CanBeVolatile();

            // Leaves the copy's reader pointing at the copy rather than at the instance it was
            // copied from.
            if (ret.BeginColumn != null)
            {
                ((SeqReadResult)ret.BeginColumn).HostServer = ret;
            }
            return ret;
        }
    }
    #endregion
}
