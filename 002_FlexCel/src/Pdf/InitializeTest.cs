/*
 * Static helpers write PDF dictionary syntax into a NodeWrapper, and three element classes use
 * them to emit the Pages tree, the document information dictionary and a DocMDP dictionary.
 * GeoNearResult owns the list of pages and a BsonObject that holds the shared resources, and it
 * forwards brush, font and image requests to that object. Page-related calls (bookmark-like
 * entries, numbering, signature lookup) act on the most recently added page, so pages must be
 * added through ExecuteScalar before those calls. Each Save-style method wraps its output between
 * VBLexerMemento.TimeInsert, which gets the object number, and VBLexerMemento.CreateNode.
 */
using FlexCel.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Pdf
{
    #region Utilities
    /// <summary>
    /// Helper methods to write PDF dictionary entries.
    /// </summary>
    internal class NullableEnums: AXmlDocument
    {
        

        public static void NoEndComment(NodeWrapper HistorySize)
        {
            // Opens a dictionary. Every caller pairs it with EvalComplete after its entries.
            TestTwelve(HistorySize, TPdfTokens.GetString(TPdfToken.StartDictionary));
        }

 
        public static void EvalComplete(NodeWrapper CanShutdown)
        {
            SafePeekString(CanShutdown, TPdfTokens.GetString(TPdfToken.EndDictionary));
        }


        public static void WriteRaw(NodeWrapper HandlerFactory, TPdfToken Local, string Types)
        {
            // Writes the key token, one space, then the value text as given, so the value must
            // already be valid PDF syntax.
            TestTwelve(HandlerFactory, TPdfTokens.GetString(Local) + " " + Types);
        }

        public static void AddMethods(NodeWrapper Excludes, TPdfToken Base, string DocumentHeight)
        {
            // Writes the key followed by the string opening delimiter. ReadMethods then writes the
            // text between the delimiters.
            TestTwelve(Excludes, TPdfTokens.GetString(Base) + TPdfTokens.GetString(TPdfToken.OpenString));
            ReadMethods(Excludes, DocumentHeight);
            TestTwelve(Excludes, TPdfTokens.GetString(TPdfToken.CloseString));
        }

        public static void HeaderMotion(NodeWrapper Euids, TPdfToken Schemas, int Restart)
        {
            // The number is formatted by LineManager.OnInlineField before it is written as the
            // entry's value.
            WriteRaw(Euids, Schemas, LineManager.OnInlineField(Restart));			
        }

        internal static void Passes(NodeWrapper Next, TPdfToken PreRef, TPdfToken AddedOn)
        {
            string Added = TPdfTokens.GetString(PreRef);
            string New4 = TPdfTokens.GetString(AddedOn);
            // A PDF name starts with '/', which already separates it from the key. Any other value
            // needs a space. For example, TypeName and PagesName give "/Type/Pages".
            if (New4[0] != '/') Added += " ";
            TestTwelve(Next, Added + New4);
        }

    }
    #endregion

    #region Elements
    /// <summary>
    /// Represents the Pages node.
    /// </summary>
    internal class GeoNearResult: NullableEnums
    {
        /// <summary>
        /// Pages in the order they were added. This order is used for the Kids array, the Count
        /// entry and the per-page writing loop.
        /// </summary>
        private List<NumberState> Controls;
        /// <summary>
        /// The object number of this Pages node, passed to TimeInsert when it is written.
        /// </summary>
        internal int FnDo8;
        private BsonObject InCall;
        /// <summary>
        /// The next value handed out by BindThenBy. It starts at 0 and grows by one per page that
        /// gets numbered.
        /// </summary>
        internal int MessageType;

        internal GeoNearResult(int CurrentLayer, string BaseClassMap, bool AddedItems, BehaviorSearch Value3)
        {
            Controls = new List<NumberState>();
            InCall = new BsonObject(BaseClassMap, AddedItems, Value3);
            FnDo8 = CurrentLayer;
        }

        internal void ExecuteScalar(int Status, int Counter9, TPaperDimensions ReceiveCalls)
        {
            NumberState DirectTool = new NumberState(Status, new RevisionClass(Counter9, ReceiveCalls), new NotReallyAView());
            Controls.Add(DirectTool);
            // The resources object is told about the new page's Nextpage value as soon as the page
            // exists.
            InCall.DisposeOutPts(DirectTool.Nextpage);
        }

        internal int BuildStatement(int GetName)
        {
            // Page numbers are 1-based here, unlike the 0-based indexer. With 3 pages, 0 or 4 is
            // rejected with ErrInvalidPageNumber.
            if (GetName < 1 || GetName > Controls.Count) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, GetName, Controls.Count);
            return Controls[GetName - 1].IsCompleted;
        }

        internal NumberState this[int Capabilities]
        {
            get {return Controls[Capabilities];}
        }


        internal void SelectNode(NodeWrapper ActualName, MemberCache SourceId, StagedTask TheGuid2)
        {
            // Writes the Pages dictionary first, then each page, then the remaining resource
            // objects. Count and Kids both come from Controls, so they always agree.
            VBLexerMemento.TimeInsert(SourceId, ActualName, FnDo8);
            NoEndComment(ActualName);
            Passes(ActualName, TPdfToken.TypeName, TPdfToken.PagesName);
            BeginSession(ActualName, SourceId);
            HeaderMotion(ActualName, TPdfToken.CountName, Controls.Count);

            SafePeekString(ActualName, TPdfTokens.GetString(TPdfToken.ResourcesName));
            // The resources are written inline as the value of the Resources key, before the
            // dictionary is closed.
            InCall.SortDescending(ActualName, SourceId, true);
            EvalComplete(ActualName);
            VBLexerMemento.CreateNode(ActualName);

            int q = Controls.Count;
            for (int i = 0; i < q; i++)
            {
                NumberState p = Controls[i];
                // Each page gets its index and the total page count. The shared RecurMismatch
                // field of the resources object is passed by reference, so each page sees the
                // changes made by the previous one.
                SigType.ReadFromString(ActualName, FnDo8, p, TheGuid2, SourceId, i, q, ref InCall.RecurMismatch);
                p.ObjectId.TestSerializeB(ActualName, SourceId, this);
            }
            InCall.MiLightRed(ActualName, SourceId);
        }

        private void BeginSession(NodeWrapper CausedByTag, MemberCache WriterList)
        {
            SafePeekString(CausedByTag, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
            // One entry per page, in list order, taken from that page's IsCompleted value, which
            // is also what BuildStatement returns.
            for (int i = 0; i < Controls.Count; i++) VBLexerMemento.IsMappedByChar(CausedByTag, Controls[i].IsCompleted);
            SafePeekString(CausedByTag, TPdfTokens.GetString(TPdfToken.CloseArray));
        }
        #region Call Through

        internal MockBuilder SetSource(NodeWrapper CustomerId, TFontMapping QuitMenuItem, TUIFont MinHistory, string BigInteger, TFontEmbed CurrentState, TFontSubset NewRangeStop, bool RawValues, TPdfType DocumentHeight, VpathSym32 ChildNode, ref string ReturnLabel)
        {
            return InCall.BatchInsert(CustomerId, QuitMenuItem, MinHistory, BigInteger, CurrentState, NewRangeStop, RawValues, DocumentHeight, ChildNode, ref ReturnLabel);
        }

        internal MockBuilder ApplyWith(TFontMapping IndentEnumBody, TUIFont Parents, string IsValueType, TFontEmbed CaretOffset, TFontSubset FetchResponse, bool HasOutModifier, TPdfType Element, VpathSym32 FormattingType)
        {
            return InCall.ToMont(IndentEnumBody, Parents, IsValueType, CaretOffset, FetchResponse, HasOutModifier, Element, FormattingType);
        }

        internal void LogsForBottle(NodeWrapper LastYYValue, TUIImage IsLiteral, System.IO.Stream IntoIdentifier, long Packages, bool ImageLinks)
        {
            InCall.WriteTo(LastYYValue, IsLiteral, IntoIdentifier, Packages, ImageLinks);
        }


        internal void AddHorzJoin(NodeWrapper ClassMap, TUIHatchBrush IgnoredIfNull)
        {
            InCall.Increment(ClassMap, IgnoredIfNull.HatchStyle, IgnoredIfNull.ForegroundColor);
        }

        internal void ExpandMacro(NodeWrapper NavPage2, TUITextureBrush Orientation, double[] Emails)
        {
            InCall.ClearBindings(NavPage2, Orientation.Image, Emails);
        }

        internal void ReadOpCode(NodeWrapper Cookies, TUILinearGradientBrush PostProperty, TUIRectangle TriggerFlags, TUIRectangle IdleWaitTime, string SelectionPath)
        {
            
			TUIColorBlend Options = PostProperty.InterpolationColors;
			int LastIndex = Options.Count - 1;
			// Only the first and last stops are checked. A translucent end adds a soft mask before
			// the color gradient itself is drawn.
			if (Options[0].Color.A != 255 || Options[LastIndex].Color.A != 255)
			{
				if (Cookies.SomeBool)
				{
					TUIColorBlend cbPath = new TUIColorBlend(2);
					// The mask is a two-stop grayscale gradient whose gray level equals each end's
					// alpha. For example, alpha 128 at the start gives the color (128,128,128) at
					// position 0.
					cbPath[0] = new TUIGradientStop(0, TUIColor.FromArgb(Options[0].Color.A, Options[0].Color.A, Options[0].Color.A));
					cbPath[1] = new TUIGradientStop(1, TUIColor.FromArgb(Options[LastIndex].Color.A, Options[LastIndex].Color.A, Options[LastIndex].Color.A));
					SimpleCommand ShallowOperation = InCall.ReplaceWhere(MongoQueryable.TwitterSearch, cbPath, TriggerFlags, TriggerFlags.Location, IdleWaitTime, SelectionPath);
					// The mask reuses the same rectangle and gradient kind as the color brush, so
					// it covers exactly the painted area.
					Test1Chunk(Cookies, 255, TPdfToken.CommandSetAlphaBrush, ShallowOperation.ParseFile(), LineManager.NotTest(TriggerFlags, true));
				}
			}
            // The color gradient is written every time, whether or not a mask was added.
            InCall.TriggerFired(Cookies, MongoQueryable.TwitterSearch, Options, TriggerFlags, TriggerFlags.Location, IdleWaitTime, SelectionPath);
        }

        internal void GetNodeAt(NodeWrapper FirstSegment, TUIPathGradientBrush CommandTimeout, TUIRectangle IsErrorEnabled, TUIRectangle CanPage, TPointF NoWildcardUri, string StepExpression)
        {
            
			TUIColorBlend Options = CommandTimeout.InterpolationColors;
			int LastIndex = Options.Count - 1;
			// Same mask logic as ReadOpCode, but for a path gradient. It uses TargetType and the
			// explicit center point instead of the rectangle's location.
			if (Options[0].Color.A != 255 || Options[LastIndex].Color.A != 255)
			{
				if (FirstSegment.SomeBool)
				{
					TUIColorBlend cbPath = new TUIColorBlend(2);
					cbPath[0] = new TUIGradientStop(0, TUIColor.FromArgb(Options[0].Color.A, Options[0].Color.A, Options[0].Color.A));
					cbPath[1] = new TUIGradientStop(1, TUIColor.FromArgb(Options[LastIndex].Color.A, Options[LastIndex].Color.A, Options[LastIndex].Color.A));
					SimpleCommand ShallowOperation = InCall.ReplaceWhere(MongoQueryable.TargetType, cbPath, IsErrorEnabled, NoWildcardUri, CanPage, StepExpression);
					Test1Chunk(FirstSegment, 255, TPdfToken.CommandSetAlphaBrush, ShallowOperation.ParseFile(), LineManager.NotTest(IsErrorEnabled, true));
				}
			}
            InCall.TriggerFired(FirstSegment, MongoQueryable.TargetType, Options, IsErrorEnabled, NoWildcardUri, CanPage, StepExpression);
        }

        internal void Test1Chunk(NodeWrapper TraceLevel, int MaxResults, TPdfToken JsonSerializer, ConcreteObject CurrentView, string AsBsonValue)
        {
            InCall.NotJson1(TraceLevel, MaxResults, JsonSerializer, CurrentView, AsBsonValue);
        }
        #endregion
        #region Bookmarks
        internal void IsXmlType(double Layouts, double IsDebugEnabled, double SpecificName, double Formats, string CurrentPolicy)
        {
            // With no pages the entry is dropped silently. Otherwise it is attached to the last
            // page added.
            if (Controls.Count <= 0) return;
            {Controls[Controls.Count - 1].ObjectId.RemoveLine(new DbUtil(Layouts, IsDebugEnabled, SpecificName, Formats, CurrentPolicy));}
        }

        internal void GetSchemaTable(double TypeMap, double XrdsAutoAnswer, double LessThan, double Millis, int Instances, double SelectedText, double SalePrice)
        {
            if (Controls.Count <= 0) return;
            {Controls[Controls.Count - 1].ObjectId.RemoveLine(new StartOption(TypeMap, XrdsAutoAnswer, LessThan, Millis, Instances, SelectedText, SalePrice));}
        }

        internal void AddWithAlias(double VersionMajor, double FriendlyName, double IsGenericType, double EscapedValue, string PropertyChain, TPdfCommentProperties ReturnType)
        {
            if (Controls.Count <= 0) return;
            {Controls[Controls.Count - 1].ObjectId.RemoveLine(new ETagTuple(VersionMajor, FriendlyName, IsGenericType, EscapedValue, PropertyChain, ReturnType));}
        }
        #endregion

        
        
        internal NumberState PrintBlankLine(TPdfSignature KeyContainer)
        {
            // StagedTask.Replace7 maps the signature and page count to a 0-based index into
            // Controls, which must be in range.
            int Pages = StagedTask.Replace7(KeyContainer, Controls.Count);
            return Controls[Pages];
        }


        #region Outlines
        internal void BindThenBy()
        {
            // A negative Gen0Size marks a page not yet numbered. A page keeps its first number, so
            // repeated calls for the same page do nothing. At least one page must exist, because
            // index -1 on an empty list throws.
            if (Controls[Controls.Count - 1].Gen0Size >= 0) return;
            Controls[Controls.Count - 1].Gen0Size = MessageType;
 
            MessageType++;
        }


        #endregion

        public int SegmentCount
        {
            get {return Controls.Count;}
        }

        internal void AsFound(int ErrorStream)
        {
            // Always updates the most recently added page, so the same precondition applies: at
            // least one page must exist.
            Controls[Controls.Count - 1].Scrollable = ErrorStream;
        }

    }
    #endregion

    #region outlines
    /// <summary>
    /// Represents the document information dictionary.
    /// </summary>
    internal class GsaslProperty: NullableEnums
    {
        internal int ResponseCodec;

        internal void DetokenizeUrl(NodeWrapper ViewPath, MemberCache UsingScopes, TPdfProperties NonceLength, DateTime AsString)
        {
           
            // The number from CheckNotNull is stored in ResponseCodec, so callers can refer to
            // this dictionary after it is written.
            ResponseCodec = UsingScopes.CheckNotNull();
            VBLexerMemento.TimeInsert(UsingScopes, ViewPath, ResponseCodec);
            NoEndComment(ViewPath);

			// Each text entry is written only when its value is non-null and non-empty. Missing
			// fields leave no key at all.
			if (NonceLength.Title != null && NonceLength.Title.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.TitleName, NonceLength.Title);
                SafePeekString(ViewPath, string.Empty);
            }

			if (NonceLength.Author != null && NonceLength.Author.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.AuthorName, NonceLength.Author);
                SafePeekString(ViewPath, string.Empty);
            }

			if (NonceLength.Subject != null && NonceLength.Subject.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.SubjectName, NonceLength.Subject);
                SafePeekString(ViewPath, string.Empty);
            }

			if (NonceLength.Keywords != null && NonceLength.Keywords.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.KeywordsName, NonceLength.Keywords);
                SafePeekString(ViewPath, string.Empty);
            }

			if (NonceLength.Creator != null && NonceLength.Creator.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.CreatorName, NonceLength.Creator);
                SafePeekString(ViewPath, string.Empty);
            }

            string ProducerValue = CreateHandle();
			if (ProducerValue != null && ProducerValue.Length > 0)
			{
				AddMethods(ViewPath, TPdfToken.ProducerName, ProducerValue);
                SafePeekString(ViewPath, string.Empty);
            }

            // CreationDate is always written, formatted from the given DateTime by
            // Process.TestAsString.
            WriteRaw(ViewPath,TPdfToken.CreationDateName, Process.TestAsString(AsString));
            EvalComplete(ViewPath);
            VBLexerMemento.CreateNode(ViewPath);
        }

        public static string CreateHandle()
        {
            // Producer text is the fixed Producer token followed directly by the version string of
            // the assembly returned by CheckedExpr.FindPlugin, with no separator.
            string ProducerValue = TPdfTokens.GetString(TPdfToken.Producer);
			ProducerValue += CheckedExpr.FindPlugin().GetName().Version.ToString();
			return ProducerValue;
        }


    }
    #endregion

    #region Action
    internal class ReplDelegate: NullableEnums
    {
		/// <summary>
		/// -1 means no object number has been fetched yet. GetAge replaces it on first use.
		/// </summary>
		private int AssignHash = -1;

        internal void RunTests(NodeWrapper IsDateTime, MemberCache NonceStrength, int PocoProperty)
        {
			
			// A negative value writes nothing and fetches no number.
			if (GetAge(IsDateTime, NonceStrength, PocoProperty) < 0) return;
			if (PocoProperty < 0) return;

            VBLexerMemento.TimeInsert(NonceStrength, IsDateTime, AssignHash);
            NoEndComment(IsDateTime);
			// The single DocMDP entry holds the permission value converted by
			// VBLexerMemento.Transform.
			WriteRaw(IsDateTime, TPdfToken.DocMDPName, VBLexerMemento.Transform(PocoProperty));
            EvalComplete(IsDateTime);
            VBLexerMemento.CreateNode(IsDateTime);
        }

        internal int GetAge(NodeWrapper Endpoints, MemberCache LeafChildren, int FlowDirection)
		{
			if (FlowDirection < 0) return -1;
            // The number is fetched once and then reused. If the first call gets n, every later
            // call with a non-negative argument returns n, so references made before and after
            // writing match.
            if (AssignHash < 0) AssignHash = LeafChildren.CheckNotNull();
			return AssignHash;
		}

    }
    #endregion

    /// <summary>
    /// A string-to-string dictionary that adds no members of its own.
    /// </summary>
    internal class HomeViewModel: Dictionary<string, string>
    {
    }
}
