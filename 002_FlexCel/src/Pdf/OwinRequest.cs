/*
 * Writes the dictionary holding Fields and SigFlags for one optional TPdfSignature and returns
 * per-page widget data, with FooCommand supplying the field content. Nothing is written while
 * FooCommand.SeatName is not positive.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
   internal class OwinRequest : DelayedOption
   {
      private int signatureFieldsRef;
      private int SigFlags;
      private FooCommand LabelWidget;
      private TPdfSignature SWITCH;

      public OwinRequest(TPdfSignature aSignature)
      {
         // Stays -1 until AddNewChunk reserves an object number; later calls reuse that number.
         signatureFieldsRef = -1;
         LabelWidget = new FooCommand();
         this.SWITCH = aSignature;

         // Without a signature, SigFlags stays 0 and LabelWidget reads no field data.
         SigFlags = 0;
         if (SWITCH != null)
         {
            LabelWidget.ReadModule(new GridFile(SWITCH));
            SigFlags = 3;
         }
      }

      /// <summary>
      /// Returns -1 when there is nothing to write. GetBoundaries calls it first so the number
      /// exists before the object is started.
      /// </summary>
      internal int AddNewChunk(CustomProfile1 ctrl)
      {
         if (LabelWidget.SeatName <= 0)
            return -1;

         if (signatureFieldsRef < 0)
            signatureFieldsRef = ctrl.RouteResolver();

         return signatureFieldsRef;
      }

      internal void GetBoundaries(LazyInit handle, CustomProfile1 agnosticMetaData, ConfigLog PrivateSize)
      {
         if (LabelWidget.SeatName <= 0)
            return;

         AddNewChunk(agnosticMetaData);
         SymWriter.ExpectedLength(agnosticMetaData, handle, signatureFieldsRef);
         DelayedOption.VisitChildren(handle);

         DelayedOption.Within(handle, TPdfToken.FieldsName, LabelWidget.ReadNamedArg(handle, agnosticMetaData, false));
         DelayedOption.FindTool(handle, TPdfToken.SigFlagsName, SigFlags);
         DelayedOption.CloneContext(handle);

         SymWriter.CreateTagSpans(handle);

         LabelWidget.SetUiManager(handle, agnosticMetaData, PrivateSize);
      }

      /// <summary>
      /// Zero-based page for the signature: a visible signature's Page minus one, and the last page
      /// for any other signature or when out of range. With 5 pages, Page 3 gives 2 and Page 0
      /// gives 4.
      /// </summary>
      internal static int AsAlpha(TPdfSignature ModuleName, int ShouldValidate)
      {
         int page = 0;
         TPdfVisibleSignature fms = ModuleName as TPdfVisibleSignature;
         if (fms != null)
         {
            page = fms.Page - 1;
         }

         if (page < 0 || page >= ShouldValidate)
            page = ShouldValidate - 1;

         return page;

      }

      /// <summary>
      /// Returns widget references only on the signature's page; every other page gets an empty
      /// string.
      /// </summary>
      internal string ReadBinary(LazyInit LogEvent, CustomProfile1 DocumentSize, int WriteState, int ShowModifiers)
      {
         if (AsAlpha(SWITCH, ShowModifiers) != WriteState)
            return string.Empty;

         return LabelWidget.ReadNamedArg(LogEvent, DocumentSize, true);
      }

      internal bool TestId(int ErrorText, int IsLiteral)
      {
         if (AsAlpha(SWITCH, IsLiteral) != ErrorText)
            return false;

         return LabelWidget.GenLetFnInits();
      }

      internal int ConvertToList(LazyInit AssemblyId, CustomProfile1 ReferencedType)
      {
         return LabelWidget.TestTextIndex(AssemblyId, ReferencedType);
      }

      internal void ImplicitGrant(LazyInit NewImageHeight)
      {
         LabelWidget.ToLines(NewImageHeight);
      }
   }
}
