using System.IO;
using FlexCel.Core;

namespace FlexCel.Resources
{
    /// <summary>
    /// Reads an embedded resource of the FlexCel assembly whole.
    /// </summary>
    internal static class ResourceBytes
    {
        /// <summary>
        /// Returns the bytes of the embedded resource with the given name; a missing resource is an internal error.
        /// </summary>
        internal static byte[] Read(string name)
        {
            using (Stream s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream(name))
            {
                if (s == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }
    }
}
