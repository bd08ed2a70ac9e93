using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;


#if (COMPACTDOTNET || FRAMEWORK35)
using LinqBridge;
#else
using System.Linq;

#endif


namespace FlexCel.XlsAdapter
{
	#region enums and helper classes

    class ProcSymMips : OAuthToken
    {
        private readonly Dictionary<int, string> FullVersion;
        private readonly TUIColor[] PrefSize;
        private readonly TLabColor[] CurrentHandler;

        public int ArgList;

        #region Constructors
        internal ProcSymMips(int IsInitOnly, byte[] Emptyweight, DebuggerObject Frontbrakes)
            : base(IsInitOnly, Emptyweight, Frontbrakes)
        {
            if (DirtyBaseText.Length < (2 + HasGet * 4) || GetThisValue(0) < HasGet)
            {
                byte[] NewBytes = new byte[2 + HasGet * 4];

                BuildTextMap(0, HasGet);

                Array.Copy(DirtyBaseText, 0, NewBytes, 0, DirtyBaseText.Length);
                Array.Copy(RewritePath.DirtyBaseText, DirtyBaseText.Length, NewBytes, DirtyBaseText.Length, NewBytes.Length - DirtyBaseText.Length);
                DirtyBaseText = NewBytes;
            }

            FullVersion = new Dictionary<int, string>();
            CurrentHandler = new TLabColor[HasGet];
            PrefSize = new TUIColor[HasGet];
            for (int i = 0; i < HasGet; i++)
            {
                TUIColor col = TUIColor.ToMont(unchecked((int)0xFF000000) | (TUIColor.WriteOpCode(LogCustomEvent(i))));
                CurrentHandler[i] = col;
                PrefSize[i] = col;
                FullVersion[col.ToArgb()] = string.Empty;
            }
        }

        internal static ProcSymMips GetSetting2()
        {
            byte[] Bytes = new byte[2 + HasGet * 4];

            FlexCel.Core.ByteArrayOps.SetUInt16(Bytes, 0, HasGet);

            for (int i = 0; i < HasGet; i++)
            {
                FlexCel.Core.ByteArrayOps.SetUInt32(Bytes, checked(2 + i * 4), Threads[i]);
            }

            return new ProcSymMips(146, Bytes, null);
        }
        #endregion

        #region public methods

        internal long LogCustomEvent(int SomeSource)
        {
            if (SomeSource >= HasGet || SomeSource < 0)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, SomeSource, "Palette Color Index", 0, HasGet - 1);

            return RemoveFolding(checked(2 + SomeSource * 4));
        }

        public void GetQueryAsync(int IsCancelled, TUIColor ColorReference)
        {
            long ColorArgb = TUIColor.WriteOpCode(ColorReference.ToArgb());
            if (IsCancelled >= HasGet || IsCancelled < 0)
                XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, IsCancelled, HasGet - 1);

            OutputXml(checked(2 + IsCancelled * 4), ColorArgb);

            int oldArgb = PrefSize[IsCancelled].ToArgb();
            PrefSize[IsCancelled] = ColorReference;
            CurrentHandler[IsCancelled] = ColorReference;
            bool stillUsed = false;
            for (int i = 0; i < PrefSize.Length; i++)
                if (PrefSize[i].ToArgb() == oldArgb) stillUsed = true;
            if (!stillUsed) FullVersion.Remove(oldArgb);
            FullVersion[PrefSize[IsCancelled].ToArgb()] = string.Empty;
            if (ArgList < Int32.MaxValue)
            {
                checked {ArgList++;}
            }
            else
            {
                checked {ArgList = Int32.MinValue;}
            }
        }

        public TUIColor GetPaletteColor(int ElseBlock)
        {
            if (ElseBlock >= HasGet || ElseBlock < 0)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, ElseBlock, "Palette Color Index", 0, HasGet - 1);
            return PrefSize[ElseBlock];
        }

        public TLabColor HashWith(int IsOnProvider)
        {
            if (IsOnProvider >= HasGet || IsOnProvider < 0)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, IsOnProvider, "Palette Color Index", 0, HasGet - 1);
            return CurrentHandler[IsOnProvider];
        }

        public bool AddDashes(TUIColor Chosen)
        {
            return FullVersion.ContainsKey(Chosen.ToArgb());
        }

        #endregion
        #region internal methods

        internal static int HasGet
        {
            get
            {
                return Threads.Length;
            }
        }

        internal bool AppendCookies()
        {
            for (int i = 0; i < HasGet; i++)
            {
                if (RewritePath.LogCustomEvent(i) != LogCustomEvent(i)) return false;
            }

            return true;
        }

        #endregion

        private static readonly long[] Threads = new long[]{
        0x000000,
        0xFFFFFF,
        0x0000FF,
        0x00FF00,
        0xFF0000,
        0x00FFFF,
        0xFF00FF,
        0xFFFF00,
        0x000080,
        0x008000,
        0x800000,
        0x008080,
        0x800080,
        0x808000,
        0xC0C0C0,
        0x808080,
        0xFF9999,
        0x663399,
        0xCCFFFF,
        0xFFFFCC,
        0x660066,
        0x8080FF,
        0xCC6600,
        0xFFCCCC,
        0x800000,
        0xFF00FF,
        0x00FFFF,
        0xFFFF00,
        0x800080,
        0x000080,
        0x808000,
        0xFF0000,
        0xFFCC00,
        0xFFFFCC,
        0xCCFFCC,
        0x99FFFF,
        0xFFCC99,
        0xCC99FF,
        0xFF99CC,
        0x99CCFF,
        0xFF6633,
        0xCCCC33,
        0x00CC99,
        0x00CCFF,
        0x0099FF,
        0x0066FF,
        0x996666,
        0x969696,
        0x663300,
        0x669933,
        0x003300,
        0x003333,
        0x003399,
        0x663399,
        0x993333,
        0x333333};


        internal static readonly ProcSymMips RewritePath = GetSetting2();
	}
    #endregion
    #region XXXRecords

    class JObject : OAuthToken
    {
        internal JObject(int ConventionPack, byte[] QueueEndpoint, DebuggerObject InfoMessages)
			: base(ConventionPack, QueueEndpoint, InfoMessages)
        {
        }
    }
    #endregion

	#region Records from 12.0 schema
    class FakeInputNode : FlexCel.Core.CookieEndpoint
    {
        internal FakeInputNode(int ImagePath, byte[] SafeMode, DebuggerObject PingWindow)
            : base(ImagePath, SafeMode, PingWindow)
        {
        }
    }

    class FakeConsumer : FlexCel.Core.CookieEndpoint
    {
        internal FakeConsumer(int SlidingTimeout, byte[] Bodychassis, DebuggerObject IsPointer)
            : base(SlidingTimeout, Bodychassis, IsPointer)
        {
        }
    }

	#endregion
}
