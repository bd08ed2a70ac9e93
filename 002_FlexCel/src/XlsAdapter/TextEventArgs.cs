/*
 * Holds a 56-entry color table in the payload: a count at offset 0, then four bytes per color. It
 * is mirrored in TUIColor and TLabColor arrays and in a set of ARGB values in use. The static
 * Queue instance, built from SomeValue, supplies defaults and pads short payloads. CanProcess3
 * keeps the payload, arrays and set in step and bumps a change counter.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
    internal class TextEventArgs: HexFixture
    {
        /// <summary>
        /// Set of ARGB values currently in the palette. Only the keys matter.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Int32, string> TheMedia;
        private readonly TUIColor[] Tabbed;
        private readonly TLabColor[] NextInSEL;

        /// <summary>
        /// Change counter that wraps to int.MinValue after int.MaxValue.
        /// </summary>
        public int ReplayMessages = 0;

        internal TextEventArgs(int ForeignKeys, byte[] ShellVersion, BindingInit IsAutoLayout)
            : base(ForeignKeys, ShellVersion, IsAutoLayout)
        {
            // A short payload, or one whose count is below 56, keeps its own bytes and takes the
            // remainder from Queue, with the count rewritten as 56. Example: a 42-byte payload
            // keeps colors 0–9 and takes 10–55 from Queue.
            if (GrfStateBits.Length < 2 + ImportAction * 4 || CreateMatch(0) < ImportAction)
            {
                byte[] d = new byte[2 + ImportAction * 4];
                TestDistinctId(0, ImportAction);
                Array.Copy(GrfStateBits, 0, d, 0, GrfStateBits.Length);
                Array.Copy(Queue.GrfStateBits, GrfStateBits.Length, d, GrfStateBits.Length, d.Length - GrfStateBits.Length);
                GrfStateBits = d;

            }

            TheMedia = new System.Collections.Generic.Dictionary<Int32, string>();

            NextInSEL = new TLabColor[ImportAction];
            Tabbed = new TUIColor[ImportAction];
            for (int i = 0; i < ImportAction; i++)
            {
                // The stored value passes through WriteOpCode and is OR'ed with 0xFF000000 to
                // force full alpha.
                TUIColor c = TUIColor.ToMont(unchecked((int)0xFF000000) | TUIColor.WriteOpCode(Test2798(i)));
                NextInSEL[i] = (TLabColor)c;
                Tabbed[i] = c;
                TheMedia[c.ToArgb()] = string.Empty;
            }
        }

        private static readonly long[] SomeValue = new long[] 
                    {0x00000000, 0x00FFFFFF, 0x000000FF, 0x0000FF00, 0x00FF0000, 0x0000FFFF, 0x00FF00FF, 0x00FFFF00,     //0-7
                    0x00000080, 0x00008000, 0x00800000, 0x00008080, 0x00800080, 0x00808000, 0x00C0C0C0, 0x00808080,      //8-15
                    0x00FF9999, 0x00663399, 0x00CCFFFF, 0x00FFFFCC, 0x00660066, 0x008080FF, 0x00CC6600, 0x00FFCCCC,      //16-23
                    0x00800000, 0x00FF00FF, 0x0000FFFF, 0x00FFFF00, 0x00800080, 0x00000080, 0x00808000, 0x00FF0000,      //24-31
                    0x00FFCC00, 0x00FFFFCC, 0x00CCFFCC, 0x0099FFFF, 0x00FFCC99, 0x00CC99FF, 0x00FF99CC, 0x0099CCFF,      //32-39
                    0x00FF6633, 0x00CCCC33, 0x0000CC99, 0x0000CCFF, 0x000099FF, 0x000066FF, 0x00996666, 0x00969696,      //40-47
                    0x00663300, 0x00669933, 0x00003300, 0x00003333, 0x00003399, 0x00663399, 0x00993333, 0x00333333};     //48-55

        /// <summary>
        /// SomeValue must stay declared above this field, because static initializers run in
        /// textual order. Queue's own payload is already complete, so its constructor never reads
        /// Queue, which is still null at that point.
        /// </summary>
        internal static readonly TextEventArgs Queue = SetResetPeriod();
        internal static TextEventArgs SetResetPeriod()
        {
            byte[] c = new byte[2 + ImportAction * 4];

            FlexCel.Core.ChildDto.PopLast(c, 0, ImportAction);
            for (int i = 0; i < ImportAction; i++)
            {
                FlexCel.Core.ChildDto.AddAfterSelf(c, 2 + i * 4, SomeValue[i]);
            }

            return new TextEventArgs(146, c, null);
        }

        /// <summary>
        /// Index must be 0–55, otherwise ErrXlsIndexOutBounds is raised.
        /// </summary>
        internal long Test2798(int LoadedScripts)
        {
            if (LoadedScripts >= ImportAction || LoadedScripts < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, LoadedScripts, "Palette Color Index", 0, ImportAction - 1);
            return TestMapByte(2 + LoadedScripts * 4);
        }

        /// <summary>
        /// A bad index raises ErrTooManyEntries. The old ARGB stays in the set while another index
        /// still holds it. Example: if 3 and 8 are both red and 3 becomes blue, red remains
        /// present.
        /// </summary>
        public void CanProcess3(int EndDateTime, TUIColor Deployments)
        {
            long aa = TUIColor.WriteOpCode(Deployments.ToArgb());
            if (EndDateTime >= ImportAction || EndDateTime < 0) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, EndDateTime, ImportAction - 1);
            InsertAsRight(2 + EndDateTime * 4, aa);
            int oldArgb = Tabbed[EndDateTime].ToArgb();
            Tabbed[EndDateTime] = Deployments;
            NextInSEL[EndDateTime] = (TLabColor)Deployments;
            bool stillUsed = false;
            for (int i = 0; i < Tabbed.Length; i++)
                if (Tabbed[i].ToArgb() == oldArgb) stillUsed = true;
            if (!stillUsed) TheMedia.Remove(oldArgb);
            TheMedia[Tabbed[EndDateTime].ToArgb()] = string.Empty;
            if(ReplayMessages < int.MaxValue) ReplayMessages++;
            else ReplayMessages = int.MinValue;
        }

        public TUIColor WordBoundary1(int OAuthConsumers)
        {
            if (OAuthConsumers >= ImportAction || OAuthConsumers < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, OAuthConsumers, "Palette Color Index", 0, ImportAction - 1);
            return Tabbed[OAuthConsumers];
        }
        
        public TLabColor ColorLiterals(int Values4)
        {
            if (Values4 >= ImportAction || Values4 < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, Values4, "Palette Color Index", 0, ImportAction - 1);
            return NextInSEL[Values4];
        }

        public bool IsInsideType(TUIColor Indexed)
        {
            return TheMedia.ContainsKey(Indexed.ToArgb());
        }

        internal static int ImportAction
        {
            get { return 56;}
        }

        /// <summary>
        /// Compares the stored payload values with Queue for every index, not the cached colors.
        /// </summary>
        internal bool TestEqual()
        {
            for (int i = 0; i < ImportAction; i++)
            {
                if (Queue.Test2798(i) != Test2798(i)) return false;
            }
            return true;
        }

    }

}
