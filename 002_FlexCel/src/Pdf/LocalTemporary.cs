/*
 * A dictionary keyed by string; its ZoomFactor list stays null until OnMouseDown replaces it with
 * a new empty list.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal sealed class LocalTemporary: Dictionary<string, ReadEventsBody>
	{
        internal List<string> ZoomFactor;

        internal void OnMouseDown()
        {
            ZoomFactor = new List<string>();
        }
    }
}
