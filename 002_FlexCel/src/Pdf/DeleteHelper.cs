/*
 * Writes one PDF page object: its type, the parent pages node, a reference to the page contents
 * and a media box from the paper size. It adds an annotations entry when the render's link data
 * asks for one.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
    internal static class DeleteHelper
    {
        internal static void InStates(PersonModel tw, int pagesId, EmptyCast render, LeafOEM2 outlines, Identifier fontData, int resourcesId, int parent)
        {
            fontData.MatchReference(render.Printer, tw);
            Manifest.HasView(tw, render.Printer);

            WritePrepares.TestJoinConfig(tw);
            WritePrepares.LoadResources(tw, TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.PageName));
            WritePrepares.LoadResources(tw, TPdfToken.ParentName, Manifest.WithBehavior(pagesId));
            WritePrepares.LoadResources(tw, TPdfToken.ContentsName, Manifest.WithBehavior(render.CachePath.ColumnCalendar));
            // The media box spans from 0 0 to the width and height scaled by 72/100, so a width of
            // 850 becomes 612.
            WritePrepares.LoadResources(tw, TPdfToken.MediaBoxName, OrderStatus.CheckIt(TPdfToken.OpenArray) + "0 0 " + ToolBarLabel.GetGuid(render.CachePath.LastWritten.Width * 72.0 / 100.0) + " " + ToolBarLabel.GetGuid(render.CachePath.LastWritten.Height * 72.0 / 100.0) + OrderStatus.CheckIt(TPdfToken.CloseArray));

            // Annotations are written only when BindCommand returns true, and the same outlines,
            // resources and parent arguments are passed to both calls.
            if (render.Permanent.BindCommand(outlines, resourcesId, parent))
            {
                WritePrepares.LoadResources(tw, TPdfToken.AnnotsName, render.Permanent.GetIntOptional(tw, fontData, outlines, resourcesId, parent));
            }


            WritePrepares.CompleteItem(tw);
            Manifest.PrintString(tw);
        }




    }
}
