/*
 * CommandRan2 writes one page object: its type, parent, contents, media box, optional annotation
 * array, resources and structure parent. DbiDbgHdr is the base for annotations placed in a
 * rectangle. Each annotation writes its dictionary and a separate empty form XObject that serves
 * as its appearance. CodeBlockEntry keeps a page's annotations, builds the Annots array of their
 * object references and writes them. Order matters: TestIn calls TestAddressOf, which assigns each
 * annotation's object number (CachedChunks) before GetInterface writes it. DualIdentifier reserves
 * Patterns before PathsEqual writes the appearance stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	
	
	internal static class UdtSym
	{
		internal static void CommandRan2(JsonLists DataStream, int ParentId, LoginFixture Page, AbortException PageState, Watcher Xref, int FirstValue, int SecondValue, ref int ResourceIndex)
		{
			SpecialMessage.GetTextRun(Xref, DataStream, Page.Remaining);
			Required.SpecTestDivInt(DataStream);

			// Type
			Required.TestJoin(DataStream, TPdfToken.TypeName, TPdfToken.PageName);
			// Parent
			Required.RadioToggle(DataStream, TPdfToken.ParentName, SpecialMessage.CanBind(ParentId));
			// Contents
			Required.RadioToggle(DataStream, TPdfToken.ContentsName, SpecialMessage.CanBind(Page.OutStr.Workers));

			// MediaBox
			Required.RadioToggle(DataStream, TPdfToken.MediaBoxName, (RunnerForm.GetJobBuilder(TPdfToken.OpenArray) + "0 0 "	+ MessageHeader.CheckError(Page.OutStr.Normal.Width * 72d / 100d)	+
				" " + MessageHeader.CheckError(Page.OutStr.Normal.Height * 72d / 100d) + RunnerForm.GetJobBuilder(TPdfToken.CloseArray)));

			// Annots is written only when the page holds annotations or PageState reports entries
			// for this range.
			if (Page.HmacProvider.UrlDecode(PageState, FirstValue, SecondValue))
			{
				Required.RadioToggle(DataStream, TPdfToken.AnnotsName, Page.HmacProvider.TestIn(DataStream, Xref, PageState, FirstValue, SecondValue));
			}

			// Resources
			Page.FieldBuilders.PeekUpperChar(DataStream, Xref, ref ResourceIndex);

			// StructParents
			if (Page.NiSource >= 0) Required.ReadAssembly(DataStream, TPdfToken.StructParentsName, Page.NiSource);

			Required.MixinWithArgs(DataStream); //End of page dictionary.

			// Write page object
			SpecialMessage.UpdateToken(DataStream);
		}

	}

	internal abstract class DbiDbgHdr : Required
	{
        /// <summary>
        /// Object number of the annotation, taken from Xref in TestAddressOf.
        /// </summary>
        internal int CachedChunks;
        /// <summary>
        /// Object number reserved for the appearance stream in WriteAppearance.
        /// </summary>
        internal int Patterns;
		internal double CallVirt;
		internal double Initialised;
		internal double NetType;
		internal double SomeField;

		internal abstract void GetInterface(JsonLists DataStream, Watcher Xref, OpCodeInfo Info);
		protected DbiDbgHdr(double X, double Y, double Width, double Height)
		{
			CallVirt = X;
			Initialised = Y;
			NetType = Width;
			SomeField = Height;
		}

		internal virtual int TestAddressOf(Watcher Xref)
		{
			CachedChunks = Xref.ForJob();
			return CachedChunks;
		}


		protected void DualIdentifier(JsonLists DataStream, Watcher Xref)
		{
			SpecialMessage.GetTextRun(Xref, DataStream, CachedChunks);
			Required.SpecTestDivInt(DataStream);
			Required.TestJoin(DataStream, TPdfToken.TypeName, TPdfToken.AnnotName);
			// GenerateName writes its second pair as Right and Bottom, both derived from the
			// stored X, Y, width and height.
			Required.RadioToggle(DataStream, TPdfToken.RectName, MessageHeader.GenerateName(new TUIRectangle(CallVirt, Initialised, NetType, SomeField), true));
			DateTime now = StdScheduler.GetField();
			Required.RadioToggle(DataStream, TPdfToken.MName, StdScheduler.DropAllIndexes(now));
			// Flag value 4 is the PDF annotation Print flag.
			Required.ReadAssembly(DataStream, TPdfToken.FName, 4);
			Required.TestJoin(DataStream, TPdfToken.BorderName, TPdfToken.Border0);
			WriteAppearance(DataStream, Xref);
		}

		void WriteAppearance(JsonLists DataStream, Watcher Xref)
		{
			// The appearance stream's number is reserved here so the /N entry can refer to it
			// before that object is written.
			Patterns = Xref.ForJob();
			UpdateVisible(DataStream, RunnerForm.GetJobBuilder(TPdfToken.APName));
			Required.SpecTestDivInt(DataStream); //APn entry
			Required.RadioToggle(DataStream, TPdfToken.NName, SpecialMessage.CanBind(Patterns));
			Required.MixinWithArgs(DataStream);
		}


		/// <summary>
		/// Closes the annotation dictionary and object opened by DualIdentifier; subclasses can add
		/// entries between the two calls. It then writes the appearance stream.
		/// </summary>
		protected void PathsEqual(JsonLists DataStream, Watcher Xref)
		{
			Required.MixinWithArgs(DataStream);
			SpecialMessage.UpdateToken(DataStream);

			WriteAppearanceStream(DataStream, Xref);
		}

		void WriteAppearanceStream(JsonLists DataStream, Watcher Xref)
		{
			SpecialMessage.GetTextRun(Xref, DataStream, Patterns);
			Required.SpecTestDivInt(DataStream);
			Required.ReadAssembly(DataStream, TPdfToken.LengthName, 0);
			Required.TestJoin(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			Required.TestJoin(DataStream, TPdfToken.SubtypeName, TPdfToken.FormName);
			// The bounding box starts at the origin and uses only the annotation's width and
			// height.
			Required.RadioToggle(DataStream, TPdfToken.BBoxName, MessageHeader.SetTextEffects(new TUIRectangle(0, 0, NetType, SomeField), true));
			Required.MixinWithArgs(DataStream);
			MethodAction.ToHttpUrl(DataStream);
			MethodAction.NewCoClass(DataStream);

			SpecialMessage.UpdateToken(DataStream);
		}
	}

	internal class CodeBlockEntry
	{
		private List<DbiDbgHdr> Items;

		internal CodeBlockEntry()
		{
            Items = new List<DbiDbgHdr>();
		}

        private int Count
		{
			get { return Items.Count; }
		}



		internal bool UrlDecode(AbortException PageState, int FirstValue, int SecondValue)
		{
			// Any stored annotation is enough to need Annots, without asking PageState.
			if (Count > 0) return true;
			return PageState.SetAutoIncPK(FirstValue, SecondValue);
		}

		internal string TestIn(JsonLists DataStream, Watcher Xref, AbortException PageState, int FirstValue, int SecondValue)
		{
			StringBuilder ret = new StringBuilder();
            int j = 0;

            int count = Count;
			for (int i = 0; i < count; i++)
			{
				j=Items[i].TestAddressOf(Xref);
				
				if (i > 0) ret.Append(" ");
				ret.Append(SpecialMessage.CanBind(j));
			}

			// Entries from PageState follow the annotation references, separated by a space.
			string clip = PageState.TestTwoClauses(DataStream, Xref, FirstValue, SecondValue);
			if (clip.Length > 0)
			{
				ret.Append(" ");
				ret.Append(clip);
			}

			// Returns an empty string instead of an empty array when there are no annotations and
			// no PageState entries.
			if (ret.Length == 0) return string.Empty;
			return RunnerForm.GetJobBuilder(TPdfToken.OpenArray) + ret.ToString() + RunnerForm.GetJobBuilder(TPdfToken.CloseArray);
		}

		internal void SaveToMemory(JsonLists DataStream, Watcher Xref, OpCodeInfo Info)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				Items[i].GetInterface(DataStream, Xref, Info);
			}
		}

		internal void ReplyError(DbiDbgHdr Item)
		{
			Items.Add(Item);
		}
	}

	internal class BaseExtension : Dictionary<string, string>
	{
		
	}
}
