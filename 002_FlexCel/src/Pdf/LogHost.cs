/*
 * Pairs a ushort with an int stored plus one, so a default LogHost reads Contexts as -1.
 */
namespace FlexCel.Pdf
{
   internal struct LogHost
   {
      public readonly ushort Packed;
		private readonly int Ifaces;
      public LogHost(int Normalize, ushort Access)
      {
         Ifaces = Normalize + 1;
         Packed = Access;
      }

      public int Contexts
      {
         get
         {
            return Ifaces - 1;
         }
      }
   }
}
