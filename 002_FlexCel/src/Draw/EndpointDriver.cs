using System;

using FlexCel.Core;
using System.Runtime.InteropServices;
using System.Drawing.Text;
using System.Security;
using System.Security.Permissions;

#if (WPF)
using Color = System.Windows.Media.Color;
#else
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Draw
{
    internal class EndpointDriver: IDisposable
    {
        private bool Disposed;

        public readonly PrivateFontCollection UniqueChains;
        public readonly IntPtr STRING;

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public EndpointDriver(byte[] TestContext)
		{
			UniqueChains = new PrivateFontCollection();
			STRING = Marshal.AllocCoTaskMem(TestContext.Length);
			Marshal.Copy(TestContext, 0, STRING, TestContext.Length);			
			UniqueChains.AddMemoryFont(STRING, TestContext.Length);
		}

        protected virtual void Dispose(bool BaseAdress)
        {
            if (!Disposed)
            {
                if (BaseAdress)
                {
                    UniqueChains.Dispose();
                }
				if (STRING != IntPtr.Zero) Marshal.FreeCoTaskMem(STRING);

                Disposed = true;
            }
        }

        ~EndpointDriver()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
