/*
 * Draws one run of text through an IFlxGraphics using drawing state fixed at construction:
 * graphics, font parser, default font, decoration and brush, scale factors and vertical offsets.
 * The constructor only stores its fifteen arguments. RedirectToUrl uses the stored defaults when
 * no TFlxFont is given. Otherwise it builds a font, decoration and brush from that font, and draws
 * with the same baseline formula. FillColor is passed by reference to every DrawString call, so a
 * change DrawString makes to it carries over to the next call on the same instance.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
namespace FlexCel.Render
{
    internal class CookieState : FlexCel.Core.ScriptServices
    {
        private FlexCel.Core.ExcelFile CallSuffix;
        private FlexCel.Core.IFlxGraphics CharacterClass;
        private FlexCel.Core.UshortParser GroupChange;
        /// <summary>
        /// Multiplied with ErrorCorId and the style factor to get the size handed to the font
        /// parser when a run has its own TFlxFont.
        /// </summary>
        private double PropertyDescriptor;
        private FlexCel.Core.TUITextDecoration InterfacesMap;
        /// <summary>
        /// Shared horizontal position, passed by ref to DrawString on every call.
        /// </summary>
        private double FillColor;
        private double ExceptionId;
        private double IsSpecialName;
        private double CommandPrinter;
        private FlexCel.Core.TTextAndUnicodeInfo AccessCode;
        private double LayoutProperty;
        private double ErrorCorId;
        private FlexCel.Core.TUIFont MoreServices;
        private FlexCel.Core.TUIBrush TransitionMap;
        private Func<FlexCel.Core.TExcelColor, FlexCel.Core.TUIColor> EventInit;
        /// <summary>
        /// The font, decoration and brush passed here are the defaults used when RedirectToUrl gets
        /// a null font; this class never disposes them.
        /// </summary>
        public CookieState(FlexCel.Core.ExcelFile Format, FlexCel.Core.IFlxGraphics SetMethodDefault, FlexCel.Core.UshortParser RtlSetProperty, double MethodSubtype, FlexCel.Core.TUITextDecoration CheckResult, double LineType, double LoadedRuntime, double CodeError, double AssignmentMsg, FlexCel.Core.TTextAndUnicodeInfo RelatedInstanceProp, double AssetRuntime, double TableDataIndex, FlexCel.Core.TUIFont NamePrefix, FlexCel.Core.TUIBrush ElementNamespace, Func<FlexCel.Core.TExcelColor, FlexCel.Core.TUIColor> MemberData)
        {
            CallSuffix = Format;
            CharacterClass = SetMethodDefault;
            GroupChange = RtlSetProperty;
            PropertyDescriptor = MethodSubtype;
            InterfacesMap = CheckResult;
            FillColor = LineType;
            ExceptionId = LoadedRuntime;
            IsSpecialName = CodeError;
            CommandPrinter = AssignmentMsg;
            AccessCode = RelatedInstanceProp;
            LayoutProperty = AssetRuntime;
            ErrorCorId = TableDataIndex;
            MoreServices = NamePrefix;
            TransitionMap = ElementNamespace;
            EventInit = MemberData;
        }
        public void RedirectToUrl(string manager, FlexCel.Core.TFlxFont cpars)
        {
            // Each call wraps the plain string in new text info, taking the reading order from the
            // stored AccessCode.
            FlexCel.Core.TTextAndUnicodeInfo f = new FlexCel.Core.TTextAndUnicodeInfo((FlexCel.Core.TRichString)manager, AccessCode.DefinedReadingOrder());
            if (cpars == null)
            {
                // Vertical position is IsSpecialName + CommandPrinter, minus LayoutProperty less
                // the default font's descent.
                CharacterClass.DrawString(f, MoreServices, InterfacesMap, TransitionMap, ref FillColor, IsSpecialName + CommandPrinter - (LayoutProperty - CharacterClass.FontDescent(MoreServices)), true, ExceptionId, null);
                return;
            }

            // Only the run's style decides the size factor and vertical offset used below.
            SimpleJob1 styleInfo = new SimpleJob1(cpars.Style);
            // Font size is the product of three factors; for example 1.5 * 1 * 2 gives 3.
            FlexCel.Core.TUIFont font = GroupChange.TestTwoInts(cpars, PropertyDescriptor * styleInfo.SystemFilename * ErrorCorId);
            FlexCel.Core.TUITextDecoration deco = FlexCel.Core.ExcelFont.ConvertTextDecoration(cpars);
            // The brush is created per call and disposed by the using block; PrintBlackAndWhite
            // forces black instead of the converted run color.
            using (FlexCel.Core.TUIBrush b = FlexCel.Core.TUISolidBrush.Create(CallSuffix.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : EventInit(cpars.Color)))
            {
                // Same baseline formula as the default path, but the offset comes from the style
                // and the descent from the run font.
                CharacterClass.DrawString(f, font, deco, b, ref FillColor, IsSpecialName + styleInfo.RunInsertTest(CharacterClass, font) - (LayoutProperty - CharacterClass.FontDescent(font)), true, ExceptionId, null);
            }
        }
    }
}
