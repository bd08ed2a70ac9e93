/*
 * Carries the state of one copy operation: three integer indices, source and destination workbook
 * globals, the matching sheets and a values-only flag. Derived properties read external references
 * and names from whichever globals are present. The exporter is stored on and read from the source
 * globals, so whatever MakeArrayType stores is what Exporter, ToLineRange and GetLineRange then
 * use. Test2x2x0 translates a record index from the source list to the destination list.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class TCopyContext
    {
        /// <summary>
        /// Empty sets each index to -1. The list constructor treats a negative LoginButton or
        /// InlineSig as meaning no sheet.
        /// </summary>
        internal int GotoRemoval;
        internal int LoginButton;
        internal int InlineSig;
        [Borrower]
        internal readonly TSheet UsersStream;
        [Borrower]
        internal TSheet IoDispatcher;
        [Borrower]
        internal readonly TWorkbookGlobals Conditional;
        [Borrower]
        internal readonly TWorkbookGlobals ScssOption;
        internal readonly bool ValuesOnlyMask;

        [Borrower]
        internal TExcelObjectList DoKeywordRole;
        /// <summary>
        /// Returns null when there are no source globals, and DestRouter does the same for the
        /// destination.
        /// </summary>
        [Borrower]
        internal TExternalReferences SourceRouter => Conditional == null ? null : Conditional.ExternalReferences;
        [Borrower]
        internal TExternalReferences DestRouter => ScssOption == null ? null : ScssOption.ExternalReferences;

        [Borrower]
        internal TNameList SourcePropertyCase => Conditional == null ? null : Conditional.Names;
        /// <summary>
        /// Unlike DestRouter, this falls back to the source names when there are no destination
        /// globals, so a context with only source globals uses one name list for both sides.
        /// </summary>
        [Borrower]
        internal TNameList DestPropertyCase => ScssOption == null ? SourcePropertyCase : ScssOption.Names;

        /// <summary>
        /// Reads through Conditional without a null check, so it needs a non-null source globals
        /// object.
        /// </summary>
        internal TgaExporter Exporter => Conditional.pe38d76f54333440bb7753f62507f6608;
        /// <summary>
        /// A shared instance with all indices -1, no workbooks, no sheets and ValuesOnlyMask false.
        /// The TSheet casts select the single-sheet constructor, because a bare null would match
        /// both overloads.
        /// </summary>
        internal readonly static TCopyContext Empty =  new TCopyContext(-1, -1, -1, null, null, (TSheet)null, (TSheet)null, false);

        internal TCopyContext(int gotoRemoval, int loginButton, int inlineSig, TWorkbookGlobals conditional, TWorkbookGlobals scssOption, TSheet usersStream, TSheet ioDispatcher, bool valuesOnlyMask)
        {
            GotoRemoval = gotoRemoval;
            LoginButton = loginButton;
            InlineSig = inlineSig;
            Conditional = conditional;
            ScssOption = scssOption;
            UsersStream = usersStream;
            IoDispatcher = ioDispatcher;
            ValuesOnlyMask = valuesOnlyMask;            
            DoKeywordRole = null;
        }

        /// <summary>
        /// Chains with null sheets, then looks each sheet up by index. With loginButton 2 and a
        /// non-null list, UsersStream becomes usersStreams[2], while a null list or negative index
        /// leaves it null. UsersStream can still be assigned despite being readonly because this is
        /// a constructor.
        /// </summary>
        internal TCopyContext(int gotoRemoval, int loginButton, int inlineSig, TWorkbookGlobals conditional, TWorkbookGlobals scssOption, TSheetList usersStreams, TSheetList ioDispatchers, bool valuesOnlyMask) : this(gotoRemoval, loginButton, inlineSig, conditional, scssOption, (TSheet)null, (TSheet)null, valuesOnlyMask)
        {
            if (usersStreams != null && loginButton >= 0)
            {
                UsersStream = usersStreams[loginButton];
            }
            if (ioDispatchers != null && inlineSig >= 0)
            {
                IoDispatcher = ioDispatchers[inlineSig];
            }
        }

        /// <summary>
        /// Forwards to the exporter held by the source globals, as GetLineRange also does, so both
        /// need Conditional to be set.
        /// </summary>
        internal void ToLineRange()
        {
            Conditional.pe38d76f54333440bb7753f62507f6608.EscapeTest();
        }

        internal void GetLineRange()
        {
            Conditional.pe38d76f54333440bb7753f62507f6608.ForwardChar3();
        }

        /// <summary>
        /// Stores the exporter on the source globals rather than on this context, so it is shared
        /// with anything else reading those globals.
        /// </summary>
        internal void MakeArrayType(TgaExporter exporter)
        {
            this.Conditional.pe38d76f54333440bb7753f62507f6608 = exporter;            
        }

        /// <summary>
        /// Negative indices pass through unchanged, and so does any index when both globals are the
        /// same object. Otherwise the source record at that index is copied under this context. The
        /// destination list's IsDerivedFrom then supplies the returned index, and its found flag is
        /// ignored.
        /// </summary>
        public int Test2x2x0(int index)
        {
            if (index < 0)
            {
                return index;
            }

            if (this.ScssOption == this.Conditional)
            {
                return index;
            }

            bool found;
            TDxfRecord key = (TDxfRecord)(object)TBaseRecord.CopyOrNull(this.Conditional.bbd9ee7515c1646ecb777d518a9f9a49a[index], this);
            return this.ScssOption.bbd9ee7515c1646ecb777d518a9f9a49a.IsDerivedFrom(key, out found);
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal TExternalReferences e02d9cff117d940958c4c046289b5015f { get { return SourceRouter; } }
        /// <summary>
        /// An alias of DestRouter, matching the alias above for SourceRouter.
        /// </summary>
        internal TExternalReferences lfe14998be3e2459bbee2517c50380a99 { get { return DestRouter; } }
        /// <summary>The source workbook's defined names, which the name list walks when rows are inserted or copied.</summary>
        internal TNameList ExceedThis => SourcePropertyCase;
        /// <summary>The source workbook's defined names, where a copied formula's name token points (the name copier reads the name there).</summary>
        internal TNameList xba0229abe7a247a3b9024dc983bfe8eb => SourcePropertyCase;
        /// <summary>The destination workbook's defined names, searched for the copied name and added to when it is missing.</summary>
        internal TNameList z24c9c4c424354235ad4f0dab432f6b6a => DestPropertyCase;
        /// <summary>The exporter of the copy in progress; object links clone only under it.</summary>
        internal TgaExporter ctx_raster => Exporter;
        /// <summary>
        /// A second alias of Exporter, returning the same value as ctx_raster.
        /// </summary>
        internal TgaExporter pe947f8320cda4ca183d6aaeee8c2db0a => Exporter;
        #endregion
    }
}
