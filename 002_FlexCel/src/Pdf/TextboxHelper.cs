/*
 * Records, for one page, which object each marked-content id belongs to. AddContentTag writes the
 * K and Pg entries through TestDistinct and stores the object at the slot for its id.
 * ScriptExecutor then writes these slots as an array object, with null for any gap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Diagnostics;

using System.Linq;
using System.Security;
using System.Security.Permissions;
using BOOL = System.Boolean;

namespace FlexCel.Pdf
{
   internal class TextboxHelper: SetContentType, IPdfPageTagger, IPdfTagger
	{
      /// <summary>
      /// Object id of the page, written as the Pg entry of every tag.
      /// </summary>
      private int MethodGroup;
      private List<int>AsyncWriter;

		public TextboxHelper(ValueMapping TraceEventType, MetroImage OwnerName, SubSubDest NewRangeStop, int HasNext): base(TraceEventType, OwnerName, NewRangeStop)
		{
			MethodGroup =  HasNext;
			AsyncWriter = new List<int>();
		}

	   public void AddContentTag(int IsString, int BeginCount, int IgnoredIfNull, string IsRecording, string ListenPrefixes)
		{
         TestDistinct(IsString, BeginCount, IsRecording, ListenPrefixes, () =>
		      {
               SetValueReport.GetSpanStack(Unaligned, TPdfToken.KName, IgnoredIfNull);
               SetValueReport.HasDefinition(Unaligned, TPdfToken.PgName, QueryCommand.Intercept(MethodGroup));
		      });
         // Pads the list up to the id with -1: with a count of 1 and an id of 3, slots 1 to 3 are
         // added, and then slot 3 is set.
         for (int i=AsyncWriter.Count; i<= IgnoredIfNull; i++) AsyncWriter.Add(-1);
         AsyncWriter[IgnoredIfNull] = IsString;
		}

		internal int ScriptExecutor()
		{
         // Returns -1 and writes nothing when no tag was added.
         if (AsyncWriter.Count <= 0) return -1;

         int objectId = Variance.GetAccessors();

         QueryCommand.GetString(Variance, Unaligned, objectId);
         DataElement.MergeStatus(Unaligned, AfterPipeline.DeleteObject(TPdfToken.OpenArray));
         foreach (int val in AsyncWriter)
         {
            // A -1 gap is written as null; any other value is written through
            // QueryCommand.Logical3.
            if (val < 0) DataElement.IsRunningOnMac(Unaligned, AfterPipeline.DeleteObject(TPdfToken.NullText));
            else QueryCommand.Logical3(Unaligned, val);
         }
         DataElement.IsRunningOnMac(Unaligned, AfterPipeline.DeleteObject(TPdfToken.CloseArray));
         QueryCommand.GetUsername(Unaligned);

		   return objectId;
		}
	}
}
