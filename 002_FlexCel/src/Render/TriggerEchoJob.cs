/*
 * Writes one SVG tspan element per call, around a callback that emits the text and its styling.
 * With no font, the defaults given at construction are used. With a font, the font, decoration and
 * a solid brush of its color are built, and the vertical offset is the font's style position minus
 * the value DirectCast returns for that font. The pen and reading order always come from
 * construction. Each call passes the offset left by the previous call and then replaces it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using FlexCel.Core;


namespace FlexCel.Render;
internal class TriggerEchoJob(XmlWriter ClientId,
	TUIInfo PausedReason, double ShowArguments,
	TUIFont FauxHomePath, TUITextDecoration CreationDate, TUIPen IsAttribute,
	TUIBrush XrdsAutoAnswer, TFlxReadingOrder Lifetime, double DateTimeN,
	Action<string, TUIFont?, TUITextDecoration?, TUIPen?, TUIBrush?, TFlxReadingOrder, double, double> HasDynamic,
	Func<TUIFont, double> IsValueType) : LayoutRenderer
{
	private readonly XmlWriter ParentFactory = ClientId;
	private readonly TUIInfo MethodMapKey = PausedReason;
	private double AddMethod = ShowArguments;

	private readonly TUIFont FromPosition = FauxHomePath; //Font

	private readonly TUITextDecoration FNaked = CreationDate; //TextDecoration

	private readonly TUIPen ParamType = IsAttribute; //Pen

	private readonly TUIBrush GoodbyeMessage = XrdsAutoAnswer; //Brush

	private readonly TFlxReadingOrder Truncator = Lifetime; //ReadingOrder

	private readonly double TopLeftOffset = DateTimeN;


	private readonly Action<string, TUIFont?, TUITextDecoration?, TUIPen?, TUIBrush?, TFlxReadingOrder, double, double> Endfilter = HasDynamic;


	private readonly Func<TUIFont, double> DirectCast = IsValueType;

	public void PutBlockAsync(string TrueExpr, TFlxFont? CanBeSet)
	{
		ParentFactory.WriteStartElement("tspan");
		// With no font given, the span uses the defaults from construction and goes back to the
		// default offset from the previous span's one.
		if (CanBeSet == null)
		{
			Endfilter(TrueExpr, FromPosition, FNaked, ParamType, GoodbyeMessage, Truncator, TopLeftOffset, AddMethod);
			AddMethod = TopLeftOffset;
		}
		else
		{
			TUIFont EndActivityStarted = MethodMapKey.GetUIFont(CanBeSet);
			TUITextDecoration subType = MethodMapKey.GetUITextDecoration(CanBeSet);
			// The brush exists only for this span and is disposed once the callback returns, so
			// the callback must not keep a reference to it.
			using (TUIBrush subBrush = TUISolidBrush.Create(MethodMapKey.GetUIColor(CanBeSet.Color)))
			{
				double subTop = MethodMapKey.GetY(EndActivityStarted, CanBeSet.Style) - DirectCast(EndActivityStarted);
				Endfilter(TrueExpr, EndActivityStarted, subType, ParamType, subBrush, Truncator, subTop, AddMethod);

				AddMethod = subTop;
			}
		}
		ParentFactory.WriteEndElement();
	}
}
