using System.IO;
#if WPF
using Path = System.Windows.Shapes.Path;
#else
#endif

namespace FlexCel.Render
{
   internal static class SharpGridView
   {
      public static void WriteCommit(byte[] MyAmbrosia, Core.GroupBy IndentSize)
      {
      }
   }
}
