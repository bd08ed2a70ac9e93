/*
 * Builds an image-fit node from a tag with up to four arguments and hands the resulting
 * RESTCommand to the output on each run. OnEndOpen splits the tag text and matches the first
 * argument against the InRow keyword set and the second against the InCol set. It compiles the
 * third and fourth arguments into expressions. Absent arguments stay ClassMeta or null, and
 * RunProcess stores the command in TimerPeriod before the base step.
 */
using System;
namespace FlexCel.Report
{
	internal class MouseLLHook : FileParameter
	{
		internal RESTCommand MustOverride;

		private MouseLLHook(string Posted, TOneCellValue PreComments, ActionToken PropertyMap, ActionToken ScopeVariables, TOneCellValue GenerationId, TOneCellValue Performers): base(Posted, TValueType.ImgFit, -1)
		{
			this.MustOverride = new RESTCommand(PropertyMap, ScopeVariables, GenerationId, Performers);
		}

		internal static MouseLLHook OnEndOpen(FlexCel.Core.ExcelFile TheProperty, CSharpAssembly IndexName, FileActions CommitStampEnd, FlexCelReport IsCustom, TOneCellValue RotationX, FlexCel.Core.TRichString FrameworkName, FlexCel.Core.TRichString Clients)
		{
			ActionToken rowFit = ActionToken.ClassMeta;
			ActionToken HasIndexBuilder = ActionToken.ClassMeta;
			TOneCellValue typeRichString = null;
			TOneCellValue typeRichString2 = null;

			// TestClass fills these four positions, and positions it leaves empty keep null.
			FlexCel.Core.TRichString[] args = new FlexCel.Core.TRichString[4];
			OutputVisitor.TestClass(FrameworkName, Clients, args, true);

			// Arguments are read by position, so an empty first argument still lets the second set
			// its mode.
			if (args[0] != null) rowFit = MouseLLHook.RemoveFlag(args[0].ToString());
			if (args[1] != null) HasIndexBuilder = MouseLLHook.ReadFixedArg(args[1].ToString());

			// Each expression gets its own row tracker, passed by reference to GetChunkName and
			// then on to SetEndpoint.
			int scopeVariablesRow = -1;
			int generationIdRow = -1;

			if (args[2] != null)
			{
				typeRichString = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(TheProperty, args[2], ref scopeVariablesRow), TheProperty, IndexName, scopeVariablesRow, CommitStampEnd, IsCustom);
			}

			if (args[3] != null)
			{
				typeRichString2 = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(TheProperty, args[3], ref generationIdRow), TheProperty, IndexName, generationIdRow, CommitStampEnd, IsCustom);
			}

			return new MouseLLHook(FrameworkName.ToString(), RotationX, rowFit, HasIndexBuilder, typeRichString, typeRichString2);
		}



		/// <summary>
		/// Blank or whitespace-only text means ClassMeta. Otherwise the untrimmed text must equal
		/// InRow, DontGrow or DontShrink, ignoring case, which map to Mocks, NestedTypes and
		/// RootNode. Anything else is reported with ErrInvalidImgFitParameter.
		/// </summary>
		private static ActionToken RemoveFlag(string ZoomToWindow)
		{
			if (ZoomToWindow == null || ZoomToWindow.Trim().Length == 0) return ActionToken.ClassMeta;
			if(string.Equals(ZoomToWindow, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return ActionToken.Mocks;
			if(string.Equals(ZoomToWindow, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return ActionToken.NestedTypes;
			if(string.Equals(ZoomToWindow, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return ActionToken.RootNode;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgFitParameter, ZoomToWindow, ReportTag.StrInRow);
			return ActionToken.ClassMeta;
		}

		/// <summary>
		/// Same mapping as RemoveFlag, with InCol in place of InRow.
		/// </summary>
		private static ActionToken ReadFixedArg(string HasOperators)
		{
			if(HasOperators == null || HasOperators.Trim().Length == 0) return ActionToken.ClassMeta;
			if(string.Equals(HasOperators, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return ActionToken.Mocks;
			if(string.Equals(HasOperators, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return ActionToken.NestedTypes;
			if(string.Equals(HasOperators, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return ActionToken.RootNode;
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidImgFitParameter, HasOperators, ReportTag.StrInCol);
			return ActionToken.ClassMeta;
		}

        protected override void RunProcess(int NotNullOne, int Confidence, int IsBuiltIn, int SourceValue, PersonTwo Ordinal)
		{
			Ordinal.TimerPeriod = MustOverride;
			base.RunProcess(NotNullOne, Confidence, IsBuiltIn, SourceValue, Ordinal);
		}
	}
}
