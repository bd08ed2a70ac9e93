/*
 * Mirrors the thirteen parts of TDrawingTextProperties as plain fields so they can be set one at a
 * time. Unacknowledged copies them out of TDrawingTextProperties.Empty, and VkKeyScanEx builds a
 * TDrawingTextProperties back from the current field values.
 */
using System.Security.Permissions;

namespace FlexCel.Core
{
	internal struct DynamicTable
	{
		public TFillStyle HiddenFrame;
		public TLineStyle ItemIdReprompt;
		public TEffectProperties VisibilityMask;
		public TDrawingColor? ActualUser;
		public TDrawingUnderline LastWriteDate;

		public TThemeTextFont? Capture;
		public TThemeTextFont? TypeDefinition; 
		public TThemeTextFont? DebugSave;

		public TThemeTextFont? Precision;

		public TDrawingHyperlink IndexName;
		public TDrawingHyperlink CatchingUp;
		public bool PlainText;
		public TDrawingTextAttributes PasswordOnlyOk;


		public TDrawingTextProperties VkKeyScanEx()
		{
			// Argument order must match the TDrawingTextProperties constructor; neighbours of the
			// same type, such as the four theme fonts, would compile even if swapped.
			return new TDrawingTextProperties(HiddenFrame, ItemIdReprompt, VisibilityMask, ActualUser, LastWriteDate, Capture, TypeDefinition,DebugSave, Precision, IndexName, CatchingUp, PlainText, PasswordOnlyOk);

		}



		public static DynamicTable Unacknowledged
		{
			get
			{
				TDrawingTextProperties tmp = TDrawingTextProperties.Empty;
				// A struct local made without new must have every field assigned before it is
				// returned, so any field added to this struct must also be copied here.
				DynamicTable Result;
				Result.HiddenFrame = tmp.Fill;
				Result.ItemIdReprompt = tmp.Line;
				Result.VisibilityMask = tmp.Effects;
				Result.ActualUser = tmp.Highlight;
				Result.LastWriteDate = tmp.Underline;

				Result.Capture = tmp.Latin;
				Result.TypeDefinition = tmp.EastAsian;
				Result.DebugSave = tmp.ComplexScript;

				Result.Precision = tmp.Symbol;

				Result.IndexName = tmp.HyperlinkClick;
				Result.CatchingUp = tmp.HyperlinkMouseOver;
				Result.PlainText = tmp.RightToLeft;
				Result.PasswordOnlyOk = tmp.Attributes;




				return Result;
			}
		}


	}
}
