/*
 * Abstract base that holds the shared references a concrete subclass works with and leaves the
 * parsing and writing steps to abstract members. The constructor creates its own CV_modifier and
 * stores the other objects passed in. ThunkFields and Invite are not set there, so they start at
 * zero. The virtual members supply defaults: ProcessRPC returns true, several hooks do nothing,
 * and RightBalance reports an internal error unless a subclass overrides it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	abstract class CV_Line_Flags
	{
		[Borrower]internal readonly CV_modifier XmlObject;
		[Borrower]internal readonly Histogram UpdateBuilder;
		[Borrower]internal readonly IFlexCelFontList MouseData;
		internal readonly QnAMakerDialog PrefixLength;
		internal uint ThunkFields;
		internal int Invite;

		internal readonly TXlsBiffVersion Linenum;

		[Borrower]protected readonly ActionToken CurComment;
		[Borrower]internal readonly ViewModel3 Launched;
		[Borrower]internal readonly TheBuildMethod PromptText;
		[Borrower]internal readonly OpenIdButton StringField;
		[Borrower]internal readonly HardEncoder FdFamORAssem;

		internal abstract void OnScrollChange(LightenBlendOp HeadRevision, bool ServerUrl);
		internal abstract void VisitConstant(MediaFixture IsConstructor, ref int InputDateTime);

		internal abstract void SetTop();
		internal abstract void WriteItems();
		public abstract Assign IsCompiling { get; }

		/// <summary>
		/// The parameter order differs from the field order: TypeUnderTest is stored in
		/// FdFamORAssem and FilePattern in PromptText.
		/// </summary>
		protected CV_Line_Flags(Histogram SkipDbVerify, IFlexCelFontList SourceIds, QnAMakerDialog BaseMarkTask, TXlsBiffVersion ModuleType, ActionToken SymMethod, ViewModel3 TimeoutDefault, HardEncoder TypeUnderTest, TheBuildMethod FilePattern, OpenIdButton IsRecording)
		{
			XmlObject = new CV_modifier();
			UpdateBuilder = SkipDbVerify;
			MouseData = SourceIds;
			PrefixLength = BaseMarkTask;
			Linenum = ModuleType;
			CurComment = SymMethod;
			Launched = TimeoutDefault;
			PromptText = FilePattern;
			StringField = IsRecording;
			FdFamORAssem = TypeUnderTest;
		}


		/// <summary>
		/// Forwards to OnScrollChange with a null first argument, so every override must accept
		/// null there.
		/// </summary>
		internal void LoadFunctions(bool Dashes)
		{
			OnScrollChange(null, Dashes);
		}

		internal virtual bool ProcessRPC()
		{
			return true;
		}

		internal abstract SetUpFixture MediaBubbling1(LightenBlendOp ShowTitleBar);
		internal virtual void InitializeApp(Supplier IsConnecting)
		{
		}

		internal abstract ToplevelBlock ToQueryString();

		internal virtual void IsBetterMatch(DatePrompt KbAnswer)
		{
		}

		internal virtual void Test2x1x2()
		{
		}

		internal virtual KayakRegistry RightBalance(LightenBlendOp Questions)
		{
			// The base version reports an internal error; the null return after it is reached only
			// if that call does not throw.
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		internal abstract SetUpFixture GetMeanColor();

		internal abstract HostLogger FindMembers();

		internal virtual void StoreElements()
		{
		}
	}
}
