/*
 * Base for PDF annotations. Disconnected reserves the annotation's object number. A subclass's
 * LookupVar then calls GetMethod, which opens that object, writes the shared entries and reserves
 * the appearance object. The subclass adds its own entries and calls Dereference, which closes the
 * annotation and writes an empty form XObject as its appearance.
 */
using System;

namespace FlexCel.Pdf
{
	internal abstract class OidExtensions : JsonTextWriter
	{
		internal abstract void LookupVar(ExitKind NoMatch, Destructor LockHandler, _COR_VERSION UniversalTime);

		/// <summary>
		/// Annotation object number, set by Disconnected; GetMethod needs it set first.
		/// </summary>
		internal int BracketRegex;

		/// <summary>
		/// Appearance object number, set in PartialCycle2 and reused by GetAssociation, so
		/// Dereference must follow GetMethod.
		/// </summary>
		internal int Palette;
		
        /// <summary>
        /// These four values go in order into TUIRectangle for Rect; the last two also give the
        /// appearance BBox, which starts at 0, 0.
        /// </summary>
        internal double BlockType;
        internal double CurrentSize;
        internal double NewPos;
        internal double ResultIndexed;

		protected OidExtensions(double XrdElements, double MissingElement, double IsMandatory, double IsParams)
		{
			BlockType = XrdElements;
			CurrentSize = MissingElement;
            NewPos = IsMandatory;
			ResultIndexed = IsParams;
		}
		
		internal virtual int Disconnected(Destructor ShowVersion)
		{
			BracketRegex = ShowVersion.SetStrictMode();
            return BracketRegex;
		}

		protected void GetMethod(ExitKind GitRepoRoot, Destructor SomeBool)
		{
			RedFixture.InNamespace(SomeBool, GitRepoRoot, BracketRegex);
			JsonTextWriter.SetDeleteRoles(GitRepoRoot);
			JsonTextWriter.EnableShutdown(GitRepoRoot, TPdfToken.TypeName, TPdfToken.AnnotName);
			JsonTextWriter.ReadLeb128(GitRepoRoot, TPdfToken.RectName, TableJoin.GetProfile(new FlexCel.Core.TUIRectangle(BlockType, CurrentSize, NewPos, ResultIndexed), true));

		    DateTime createdDate = BirthDate.WriteEnumValue();

            JsonTextWriter.ReadLeb128(GitRepoRoot, TPdfToken.MName, BirthDate.GetViewEngine(createdDate));
            // F 4 sets the Print bit of the PDF annotation flags.
            JsonTextWriter.WithUsingScope(GitRepoRoot, TPdfToken.FName, 4);
            JsonTextWriter.EnableShutdown(GitRepoRoot, TPdfToken.BorderName, TPdfToken.Border0);

            PartialCycle2(GitRepoRoot, SomeBool);
		}

        private void PartialCycle2(ExitKind Secondaries, Destructor GroupKeyword)
        {
			Palette = GroupKeyword.SetStrictMode();
            
            Vector.StubBundle(Secondaries, TPdfTokens.GetString(TPdfToken.APName));
            JsonTextWriter.SetDeleteRoles(Secondaries);
            JsonTextWriter.ReadLeb128(Secondaries, TPdfToken.NName, RedFixture.ParsePaths(Palette));
            JsonTextWriter.TestFindById(Secondaries);
        }

        protected void Dereference(ExitKind Deselect, Destructor IssueMarker)
		{
			JsonTextWriter.TestFindById(Deselect);
			RedFixture.SetToolTip(Deselect);
            this.GetAssociation(Deselect, IssueMarker);
		}

        private void GetAssociation(ExitKind ThreadLocks, Destructor ViewResolver)
        {
			RedFixture.InNamespace(ViewResolver, ThreadLocks, Palette);
            JsonTextWriter.SetDeleteRoles(ThreadLocks);
			// Length is 0 because the appearance stream has no content, only a bounding box.
			JsonTextWriter.WithUsingScope(ThreadLocks, TPdfToken.LengthName, 0);
			JsonTextWriter.EnableShutdown(ThreadLocks, TPdfToken.TypeName, TPdfToken.XObjectName);
			JsonTextWriter.EnableShutdown(ThreadLocks, TPdfToken.SubtypeName, TPdfToken.FormName);
            JsonTextWriter.ReadLeb128(ThreadLocks, TPdfToken.BBoxName, TableJoin.CloseDocument(new FlexCel.Core.TUIRectangle(0, 0, NewPos, ResultIndexed), true));
            JsonTextWriter.TestFindById(ThreadLocks);
            FormatGroup.GetDomainBase(ThreadLocks);
            FormatGroup.WarnException(ThreadLocks);

            RedFixture.SetToolTip(ThreadLocks);
        }
	}
}
