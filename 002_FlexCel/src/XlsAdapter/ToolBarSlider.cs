/*
 * Groups an optional DelayBehaviors value, four optional DesiredAccess values, four optional
 * doubles and an InputMessage. ProcessEndRead copies them all, passing FirstPage through
 * InputMessage.TestDecimal.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
		internal class ToolBarSlider
		{
			internal DelayBehaviors? Vectors;
			internal DesiredAccess? CannotOpen, PropertyCustom, XmlContent, Anchor;
			internal double? GripSize, ImplMap, SEButton, Overlay;
			public InputMessage FirstPage;


			internal ToolBarSlider() {}

			internal ToolBarSlider ProcessEndRead()
			{
				return new ToolBarSlider
				{
					Vectors = Vectors,
					CannotOpen = CannotOpen,
					PropertyCustom = PropertyCustom,
					XmlContent = XmlContent,
					Anchor = Anchor,
					GripSize = GripSize,
					ImplMap = ImplMap,
					SEButton = SEButton,
					Overlay = Overlay,
					FirstPage = InputMessage.TestDecimal(FirstPage)
				};
			}
			internal void Blacken(WhereChildA Param2)
			{
				// FirstPage is passed by ref, so AddStatement may replace the field.
				InputMessage.AddStatement(ref FirstPage, Param2);
			}	
		}
}
