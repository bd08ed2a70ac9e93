/*
 * Dispatches three kinds of font callbacks for one sender object, trying the per-instance
 * BulkUpdater before the static one shared by every instance. For font data and font folder
 * requests the static handler is skipped once the instance handler sets Applied. For FontEmbed
 * only one handler ever runs.
 */
using System;

namespace FlexCel.Pdf
{
   internal class Desaturate
   {
      [FlexCel.Core.Thoroughfare]
      internal object Recipient;
		internal BulkUpdater AssetElement; 
      public Desaturate(object TextEffects)
	  {
	     Recipient = TextEffects;
         AssetElement = new BulkUpdater();
	  } 
      /// <summary>
      /// True if either the static or the instance font-data handler is assigned.
      /// </summary>
      internal bool Recalculate()
      {
         return DrawingSurface.TypeForwarder != null || AssetElement.TypeForwarder != null;
      }

      internal void PeekOrDefault(GetFontDataEventArgs InDocument)
      {
			if (AssetElement.TypeForwarder != null)
			{
				AssetElement.TypeForwarder(Recipient, InDocument);
				if (InDocument.Applied) return;
			}

         if (DrawingSurface.TypeForwarder != null)
         {
            DrawingSurface.TypeForwarder(Recipient, InDocument);
            if (InDocument.Applied) return;
         }
      }

      internal bool GetCurrentDate()
      {
         return DrawingSurface.HashCode != null || AssetElement.HashCode != null;
      }

      internal void EndResize(GetFontFolderEventArgs IsPositive)
      {
			if (AssetElement.HashCode != null)
			{
				AssetElement.HashCode(Recipient, IsPositive);
				if (IsPositive.Applied) return;
			}

         if (DrawingSurface.HashCode != null)
         {
            DrawingSurface.HashCode(Recipient, IsPositive);
            if (IsPositive.Applied) return;
         }
      }

      internal bool GetGuidValue()
      {
         return DrawingSurface.LastBottom != null || AssetElement.LastBottom != null;
      }
      /// <summary>
      /// There is no Applied check here: the static handler runs only when no instance handler is
      /// assigned.
      /// </summary>
      internal void IsFullyTrusted(FontEmbedEventArgs InQueryString)
      {
		  if (AssetElement.LastBottom != null)
			  AssetElement.LastBottom(Recipient, InQueryString);
		  else if (DrawingSurface.LastBottom != null)
            DrawingSurface.LastBottom(Recipient, InQueryString);
      }

      /// <summary>
      /// Shared by all instances, so a handler assigned here applies to every Desaturate that has
      /// no instance handler of its own, or whose instance handler leaves Applied unset.
      /// </summary>
      internal static BulkUpdater DrawingSurface = new BulkUpdater();
   }
}
