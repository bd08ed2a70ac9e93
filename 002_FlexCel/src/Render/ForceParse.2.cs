/*
 * Adds PDF tagging to the canvas, and only when the tag mode is Full. AddConstructor and AddEvent
 * open a marked-content block on the writer and GetCommand closes it, so each block that is opened
 * needs a matching GetCommand call. Numbered blocks take the page's current id and advance it,
 * while artifact blocks use -1. ResetMarkedContentIds starts the count at each page, and
 * IsCollection records how many ids were used from a given start.
 */
namespace FlexCel.Render
{
	using System;
	using System.IO;
	using FlexCel.Core;
	using FlexCel.Pdf;

	internal partial class ForceParse
	{
		/// <summary>
		/// Chains to the constructor that takes only the writer, then keeps the tagging mode and
		/// the structure; with a null structure the blocks are still tagged, but nothing is
		/// recorded in it.
		/// </summary>
		internal ForceParse(PdfWriter writer, TTagMode mode, XmlSerializer structure): this(writer)
		{
			tagMode = mode;	
			tagStructure = structure;
		}

        /// <summary>
        /// Marked-content ids count up within a page from zero, which ResetMarkedContentIds sets. Each tagged
        /// block uses the current id and then advances it, so ids are never reused on a page.
        /// </summary>
        public void AddConstructor(int tagId, int mcid)
        {
            if (tagMode != TTagMode.Full) return;
            // The block is tagged with the page's own id, while tagId and mcid go only to the
            // structure record together with that id.
            pdf.TagContentBegin("P", currentMcid, null);
            if (tagStructure != null) tagStructure.CreateArray(tagId, mcid, currentMcid);
            currentMcid++;
        }

        public void AddEvent(SessionState tagType, string tagText)
        {
            if (tagMode != TTagMode.Full) return;
            switch (tagType)
            {
                case SessionState.EagerMapTypes:
                    pdf.TagContentBegin(DialogTrace.GetRgssOffsets(tagType), currentMcid, null);
                    if (tagStructure != null) tagStructure.EnsureIndex(currentMcid, tagText, tagType);
                    currentMcid++;
                    break;

                // Header and footer blocks are artifacts with id -1 and don't advance the counter:
                // after ids 0 and 1 and a header, the next numbered block gets 2.
                case SessionState.Boundary:
                    pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case SessionState.Explicit:
                    pdf.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                    break;

                case SessionState.ArrayType:
                    pdf.TagContentBegin("P", currentMcid, null);
                    currentMcid++;
                    break;

                case SessionState.DispatchType:
                    pdf.TagContentBegin(DialogTrace.GetRgssOffsets(tagType), currentMcid, null);
                    if (tagStructure != null) tagStructure.EnsureIndex(currentMcid, tagText, tagType);
                    currentMcid++;
                    break;

                case SessionState.LoadedPlugins:
                    pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case SessionState.RightShiftRole:
                    pdf.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
                    break;

                case SessionState.Inner:
                    pdf.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;
            }

        }

        public void GetCommand()
        {
            if (tagMode != TTagMode.Full) return;
            pdf.TagContentEnd();
        }

        public void ResetMarkedContentIds()
        {
            currentMcid = 0;
        }

        public void IsCollection(int index, int firstMcid)
        {
            if (tagMode != TTagMode.Full) return;
            // Each entry is a count of ids, not an id: with firstMcid 3 and currentMcid 7 the
            // entry is 4.
            if (index == 0) parentTree.ScopeList = firstMcid;
            parentTree[index] = currentMcid - firstMcid;
        }

        /// <summary>
        /// The id that the next numbered block will get.
        /// </summary>
        public int BodyHandler
        {
            get
            {
                return currentMcid;
            }
        }


        private int currentMcid;
        private readonly TTagMode tagMode;
        private XmlSerializer tagStructure;
        private IsMasterResult parentTree = new IsMasterResult();
    }
}
