/*
 * Collects the resources a PDF page uses and writes them out. It writes the name blocks under the
 * FontName, XObjectName, PatternName, ColorSpaceName and ExtGStateName tokens, and then the
 * objects themselves. Each registration method builds a candidate, returns an equal entry already
 * stored, or else adds the candidate with the list's current count as its index. SortDescending
 * writes the names through ConnectAsync, which also fills and sorts the font key list that
 * MiLightRed walks when it writes the fonts. A RoundFunction set through DisposeOutPts, if any, is
 * told about every entry handed out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class BsonObject
    {
        #region Variables
        /// <summary>
        /// Font entries keyed by the string ReplaceMode2 builds; CModReqD holds the same keys
        /// sorted for output.
        /// </summary>
        private UnboxCast Element = new UnboxCast();

        /// <summary>
        /// Shared by every font entry created in GetChunkName, together with IfRequired and
        /// StateVisible.
        /// </summary>
        private DispatchReader RegisterLink = new DispatchReader();

        /// <summary>
        /// These lists stay sorted by each element type's default comparison, so BinarySearch can
        /// find an equal entry and new ones go in at ~i without breaking the order.
        /// </summary>
        private List<StructInfo> FrameFunc = new List<StructInfo>();
        private List<GuidHeap> IsConvertable = new List<GuidHeap>();
        private List<MatchData> Tracking = new List<MatchData>();
        private List<SimpleCommand> TernaryOp = new List<SimpleCommand>();
        private List<MiniLexer> ColumnExpires = new List<MiniLexer>();
        private List<ClassWithArray> ParentBundle = new List<ClassWithArray>();

        /// <summary>
        /// Passed by ref to GuidHeap.MakeArc when the color space block is written, which stores
        /// its result back here; MiLightRed later passes it to GuidHeap.SetAsIncoming.
        /// </summary>
        internal int RecurMismatch;
        #endregion

        private FlexCel.Pdf.BehaviorSearch IfRequired;

        private bool StateVisible;

        #region Constructor

        /// <summary>
        /// With a non-null Departures the string is split on ';' into the list CreateOptional
        /// indexes; with null, CreateOptional always returns null.
        /// </summary>
        internal BsonObject(string Departures, bool OutputStream, BehaviorSearch OpenIdChannel)
        {
            StateVisible = OutputStream;
            IfRequired = OpenIdChannel;
            if (Departures != null)
            {
                BlobElement = Departures.Split(new char[] { ';' });
            }
        }

        #endregion

        private string[] BlobElement;

        private RoundFunction SetMethod;

        /// <summary>
        /// Returns null when there is no list or SpanColor is past its end. Otherwise it registers
        /// a 10-point font named by that item as embedded and subset with the key flag set, so a
        /// repeated name and style give back the same entry.
        /// </summary>
        public MockBuilder CreateOptional(int SpanColor, TUIFontStyle UpdatedTime, bool SeatTypeId)
        {
            if (BlobElement == null || BlobElement.Length <= SpanColor) return null;
            using (TUIFont D65 = TUIFont.Create(BlobElement[SpanColor], 10, UpdatedTime))
            {
                MockBuilder StringList = GetChunkName(TFontMapping.DontReplaceFonts, D65, true, TFontEmbed.Embed, TFontSubset.Subset, SeatTypeId, TPdfType.Standard, VpathSym32.DisabledMode1());
                return StringList;
            }

        }

        #region Internal methods
        /// <summary>
        /// Groups go out in a fixed order: fonts, XObjects, the pattern group with its color space,
        /// then ExtGState, and each one is skipped when empty. With TimeToLive the whole output is
        /// wrapped in one more NoEndComment/EvalComplete pair.
        /// </summary>
        internal void SortDescending(NodeWrapper FormIndex, MemberCache CamelCaseText, bool TimeToLive)
        {
            if (TimeToLive) NullableEnums.NoEndComment(FormIndex);

            ConnectAsync(FormIndex, CamelCaseText, Element);

            Combinator(FormIndex, CamelCaseText, FrameFunc);

            AddPaintBrush(FormIndex, CamelCaseText, IsConvertable, Tracking, TernaryOp, ref RecurMismatch);

            InitCollection(FormIndex, CamelCaseText, ParentBundle);

            if (TimeToLive) NullableEnums.EvalComplete(FormIndex);
        }

        /// <summary>
        /// Writes nothing when no fonts are registered. Fonts are written in sorted key order
        /// rather than insertion order, and only entries whose CharacterSet is true are written.
        /// </summary>
        internal static void ConnectAsync(NodeWrapper Passives, MemberCache RankCode, UnboxCast DebugModule)
        {
            int c = DebugModule.Count;
            if (c <= 0) return;

            AXmlDocument.SafePeekString(Passives, TPdfTokens.GetString(TPdfToken.FontName));
            NullableEnums.NoEndComment(Passives);

            DebugModule.OnEndRead();
            // CModReqD is filled from the dictionary keys and then sorted, so the output order
            // does not depend on how the dictionary enumerates.
            foreach (string FontKey in DebugModule.Keys)
            {
                DebugModule.CModReqD.Add(FontKey);
            }
            DebugModule.CModReqD.Sort();

            foreach (string FKey in DebugModule.CModReqD)
            {
                MockBuilder FB = DebugModule[FKey];
                // Entries with CharacterSet false are left out here and again in MiLightRed.
                if (FB.CharacterSet) FB.WriteElements(Passives, RankCode);
            }
            NullableEnums.EvalComplete(Passives);

        }

        internal static void Combinator(NodeWrapper Renderer, MemberCache TokenEndpoint, List<StructInfo> TextEffects)
        {
            int c = TextEffects.Count;
            if (c <= 0) return;

            AXmlDocument.SafePeekString(Renderer, TPdfTokens.GetString(TPdfToken.XObjectName));
            NullableEnums.NoEndComment(Renderer);
            for (int i = 0; i < c; i++)
            {
                TextEffects[i].ReadConstant(Renderer, TokenEndpoint);
            }
            NullableEnums.EvalComplete(Renderer);
        }

        /// <summary>
        /// Patterns, soft masks and functions share one PatternName block, written in that order.
        /// The block is skipped only when all three lists are empty.
        /// </summary>
        internal static void AddPaintBrush(NodeWrapper IsUnique, MemberCache MaxVersion, List<GuidHeap> FloatGlobalId, List<MatchData> Street2, List<SimpleCommand> ExtraData, ref int IsWindows)
        {
            int cPatterns = FloatGlobalId.Count; int cSmasks = Street2.Count; int cFunc = ExtraData.Count;
            if (cPatterns + cFunc + cSmasks <= 0) return;

            AXmlDocument.SafePeekString(IsUnique, TPdfTokens.GetString(TPdfToken.PatternName));
            NullableEnums.NoEndComment(IsUnique);
            for (int i = 0; i < cPatterns; i++)
            {
                FloatGlobalId[i].MsgtryPkg(IsUnique, MaxVersion);
            }

            for (int i = 0; i < cSmasks; i++)
            {
                Street2[i].MsgtryPkg(IsUnique, MaxVersion);
            }

            for (int i = 0; i < cFunc; i++)
            {
                ExtraData[i].MsgtryPkg(IsUnique, MaxVersion);
            }
            NullableEnums.EvalComplete(IsUnique);

            if (cPatterns <= 0) return; //shadings are only included when there is a pattern

            // MakeArc's result replaces IsWindows; when called from SortDescending that is
            // RecurMismatch.
            AXmlDocument.SafePeekString(IsUnique, TPdfTokens.GetString(TPdfToken.ColorSpaceName));
            NullableEnums.NoEndComment(IsUnique);
            IsWindows = GuidHeap.MakeArc(IsUnique, MaxVersion, IsWindows);
            NullableEnums.EvalComplete(IsUnique);
        }

        /// <summary>
        /// Writes the ExtGStateName block, or nothing when the list is empty.
        /// </summary>
        internal static void InitCollection(NodeWrapper FastDecode, MemberCache NotFound, List<ClassWithArray> IsShiftMasked)
        {
            int c = IsShiftMasked.Count;
            if (c <= 0) return;

            AXmlDocument.SafePeekString(FastDecode, TPdfTokens.GetString(TPdfToken.ExtGStateName));
            NullableEnums.NoEndComment(FastDecode);
            for (int i = 0; i < c; i++)
            {
                IsShiftMasked[i].FixIndentation(FastDecode, NotFound);
            }
            NullableEnums.EvalComplete(FastDecode);
        }

        /// <summary>
        /// Writes the registered objects in the same group order as SortDescending. Fonts are read
        /// from CModReqD, so only keys ConnectAsync has put there are written.
        /// </summary>
        internal void MiLightRed(NodeWrapper ActiveDocument, MemberCache SelectedIndex)
        {
            if (Element.Count > 0)
            {
                ActiveDocument.FindBaseMember(SelectedIndex);
                foreach (string FKey in Element.CModReqD)
                {
                    MockBuilder FB = Element[FKey];
                    if (FB.CharacterSet) FB.CompileModule(ActiveDocument, SelectedIndex);
                }
                ActiveDocument.PostParameter(SelectedIndex);
            }

            int count = FrameFunc.Count;
            for (int i = 0; i < count; i++)
            {
                FrameFunc[i].StubBundle(ActiveDocument, SelectedIndex);
            }


            count = IsConvertable.Count;
            for (int i = 0; i < count; i++)
            {
                IsConvertable[i].CopyUpTo(ActiveDocument, SelectedIndex);
            }
            // Called once after the pattern loop, and only when there is at least one pattern.
            if (count > 0) GuidHeap.SetAsIncoming(ActiveDocument, SelectedIndex, RecurMismatch);

            count = Tracking.Count;
            for (int i = 0; i < count; i++)
            {
                Tracking[i].ParseGuid(ActiveDocument, SelectedIndex);
            }

            count = TernaryOp.Count;
            for (int i = 0; i < count; i++)
            {
                TernaryOp[i].GenBodyCode(ActiveDocument, SelectedIndex);
            }

            // Nothing in this class adds to ColumnExpires; the list is handed to each new
            // SimpleCommand in ReplaceWhere.
            count = ColumnExpires.Count;
            for (int i = 0; i < count; i++)
            {
                ColumnExpires[i].SetField(ActiveDocument, SelectedIndex, StateVisible);
            }

            count = ParentBundle.Count;
            for (int i = 0; i < count; i++)
            {
                ParentBundle[i].RemoveGotos(ActiveDocument, SelectedIndex);
            }
        }
        #endregion

        #region Fonts

        /// <summary>
        /// Registers or reuses the font through ToMont, then gives the entry LoadedScripts and has
        /// it write to IsComImport at the font's point size, updating TokenSecret by ref.
        /// </summary>
        internal MockBuilder BatchInsert(NodeWrapper IsComImport, TFontMapping DefaultPoint,
            TUIFont TypeLoadHelper, string LoadedScripts,
            TFontEmbed IsVariadic, TFontSubset AutoFlush, bool Namespace, TPdfType ToolName, VpathSym32 JoinKeyword, ref string TokenSecret)
        {
            MockBuilder FB = ToMont(DefaultPoint, TypeLoadHelper, LoadedScripts, IsVariadic, AutoFlush, Namespace, ToolName, JoinKeyword);

            FB.SeqReturnsSelf(LoadedScripts);

            FB.Constantify(IsComImport, TypeLoadHelper.SizeInPoints, ref TokenSecret);
            return FB;
        }

        internal static string Diamond(TUIFont YOffset, bool OffsetLayer)
        {
            return ReplaceMode2(YOffset.Name, YOffset.Italic, YOffset.Bold, OffsetLayer);
        }
        /// <summary>
        /// Key is three 0/1 characters for Sprites, ResponseFlag and DebugMessages in that order,
        /// followed by the name. For example, name Arial with ResponseFlag true, DebugMessages
        /// false and Sprites false gives 010Arial.
        /// </summary>
        internal static string ReplaceMode2(string IsFailed, bool ResponseFlag, bool DebugMessages, bool Sprites)
        {
            string Kernel32 = Sprites ? "1" : "0";
            string RawRead = ResponseFlag ? "1" : "0";
            string SetName = DebugMessages ? "1" : "0";

            return Kernel32 + RawRead + SetName + IsFailed;
        }

        internal MockBuilder ToMont(TFontMapping MinifyOutput, TUIFont FooValue, string SyncRoot,
            TFontEmbed BirthDay, TFontSubset FlushCount, bool TargetKeyword, TPdfType NavPage3, VpathSym32 SomeOtherValue)
        {
            // The key flag comes from CascadeMode.ReadEventAsync on SyncRoot, so the same font may
            // get two entries depending on that text.
            bool Events = CascadeMode.ReadEventAsync(SyncRoot);
            return GetChunkName(MinifyOutput, FooValue, Events, BirthDay, FlushCount, TargetKeyword, NavPage3, SomeOtherValue);
        }

        internal MockBuilder GetChunkName(TFontMapping ExternAliases, TUIFont ImageSize, bool PocoChild,
            TFontEmbed ShowTitleBar, TFontSubset BuildInfo, bool PausedReason, TPdfType IsDictionary, VpathSym32 ObjectCount)
        {
            // Size is not part of the key, since Diamond uses only name, italic, bold and the
            // flag, so fonts that differ only in size share one entry.
            string FKey = Diamond(ImageSize, PocoChild);

            MockBuilder FB;
            if (Element.ContainsKey(FKey)) FB = Element[FKey];
            else
            {
                // A new entry receives Element.Count before it is added, which numbers the entries
                // 0, 1, 2 in creation order.
                FB = MockBuilder.AsWrite(ExternAliases, ImageSize, PocoChild, Element.Count, ShowTitleBar, BuildInfo, StateVisible, PausedReason, IsDictionary, IfRequired, RegisterLink, this, ObjectCount);
                Element.Add(FKey, FB);
            }
            // The callback runs for found and new entries alike.
            if (SetMethod != null) SetMethod.PerformQuery(FKey, FB);
            return FB;
        }
        #endregion
        #region Images
        #region WriteImageToPdf
        /// <summary>
        /// The writer's SomeBool is part of the image candidate, so the same image can be stored
        /// twice under different writer settings.
        /// </summary>
        internal void WriteTo(NodeWrapper UsingToken, TUIImage HasReturnLabel, Stream ProviderHelper, long Plugin, bool Projects)
        {
            StructInfo FrameFunc2 = ConvertValue(HasReturnLabel, ProviderHelper, Plugin, Projects, UsingToken.SomeBool);
            FrameFunc2.Present(UsingToken);
        }


        internal StructInfo ConvertValue(TUIImage EventId, Stream SampleSize, long SelectionEnd, bool FromAssetPath, bool Metrics)
        {
            // With three images stored, a new candidate gets index 3. If BinarySearch returns -2
            // it is inserted at position 1; if it finds an equal entry, that entry is returned and
            // the candidate is dropped. Indexes therefore stay unique while the list keeps
            // comparer order.
            StructInfo FrameFunc2 = new StructInfo(EventId, FrameFunc.Count, SampleSize, SelectionEnd, FromAssetPath, Metrics);
            int i = FrameFunc.BinarySearch(0, FrameFunc.Count, FrameFunc2, null);
            if (i < 0) FrameFunc.Insert(~i, FrameFunc2); else FrameFunc2 = FrameFunc[i];
            if (SetMethod != null) SetMethod.StatusMessage8(FrameFunc2);
            return FrameFunc2;
        }
        #endregion
        #region WriteShading
        internal void Increment(NodeWrapper Secondary, TUIHatchStyle FilePattern, TUIColor Runner)
        {
            // Runner is not given to the candidate, so it cannot affect which stored entry is
            // reused; it only reaches RemapToken.
            GuidHeap IsConvertable2 = new GuidHeap(IsConvertable.Count, FilePattern);
            int i = IsConvertable.BinarySearch(0, IsConvertable.Count, IsConvertable2, null);
            if (i < 0) IsConvertable.Insert(~i, IsConvertable2); else IsConvertable2 = IsConvertable[i];
            if (SetMethod != null) SetMethod.TrickyCast2(IsConvertable2);
            IsConvertable2.RemapToken(Secondary, Runner);
        }
        #endregion

        #region WriteSMask
        internal void ClearBindings(NodeWrapper Repository, TUIImage PropertyName, double[] WrappedProxy)
        {
            // Same find-or-insert as ConvertValue, with the writer's SomeBool again part of the
            // candidate.
            MatchData Tracking2 = new MatchData(Tracking.Count, PropertyName, WrappedProxy, Repository.SomeBool);
            int i = Tracking.BinarySearch(0, Tracking.Count, Tracking2, null);
            if (i < 0) Tracking.Insert(~i, Tracking2); else Tracking2 = Tracking[i];

            if (SetMethod != null) SetMethod.OpenStreamCore(Tracking2);
            Tracking2.GetNewInstance(Repository);
        }
        #endregion
        #endregion
        #region Function
        internal void TriggerFired(NodeWrapper Latitude, MongoQueryable TotalBytesSent,
            TUIColorBlend PrimitiveValue, TUIRectangle Exponent, TPointF Server, TUIRectangle Ethnicity, string TypeToValidate)
        {
            SimpleCommand Sf142 = ReplaceWhere(TotalBytesSent, PrimitiveValue, Exponent, Server, Ethnicity, TypeToValidate);
            Sf142.GetCecilObject(Latitude);
        }

        /// <summary>
        /// Same find-or-insert as ConvertValue; new commands also get ColumnExpires and the
        /// callback current at creation.
        /// </summary>
        internal SimpleCommand ReplaceWhere(MongoQueryable IsInitialized, TUIColorBlend FileSearch,
            TUIRectangle SymbolWriter, TPointF Changed, TUIRectangle BeginLine, string IsOverride)
        {
            SimpleCommand Sf142 = new SimpleCommand(TernaryOp.Count, IsInitialized, FileSearch, SymbolWriter, Changed, BeginLine, IsOverride, ColumnExpires, SetMethod);
            int i = TernaryOp.BinarySearch(0, TernaryOp.Count, Sf142, null);
            if (i < 0) TernaryOp.Insert(~i, Sf142); else Sf142 = TernaryOp[i];
            if (SetMethod != null) SetMethod.TestQueryAll(Sf142);
            return Sf142;
        }
        #endregion

        internal void NotJson1(NodeWrapper UsingAliases, int MyProperty, TPdfToken QuoteName, ConcreteObject TypeInstance, string LastContact)
        {
            // Nothing is registered or written when the writer's SomeBool is false.
            if (!UsingAliases.SomeBool) return;
            ClassWithArray lgData2 = NodeStart(MyProperty, QuoteName, TypeInstance, LastContact);
            lgData2.SpawnMethod(UsingAliases);
        }

        internal ClassWithArray NodeStart(int ParentGroup, TPdfToken TheInt2, ConcreteObject Boolean2, string Components)
        {
            ClassWithArray lgData2 = new ClassWithArray(ParentBundle.Count, ParentGroup, TheInt2, Boolean2, Components);
            int i = ParentBundle.BinarySearch(0, ParentBundle.Count, lgData2, null);
            if (i < 0) ParentBundle.Insert(~i, lgData2); else lgData2 = ParentBundle[i];
            if (SetMethod != null) SetMethod.ReadAcceptType(lgData2);
            return lgData2;
        }

        #region  Refresh Support

        /// <summary>
        /// Sets the callback used by every registration method; null turns notification off.
        /// </summary>
        internal void DisposeOutPts(RoundFunction IsInMemberBody)
        {
            SetMethod = IsInMemberBody;
        }
        internal void ToGenerator(MockBuilder SubProperty2)
        {
            // Rebuilds an entry's key from its Mappings, HasParams and ExportedTypes with the flag
            // forced to 1 and reports it to the callback; Element itself is not changed.
            string FKey = ReplaceMode2(SubProperty2.Mappings, SubProperty2.HasParams, SubProperty2.ExportedTypes, true);
            if (SetMethod != null) SetMethod.PerformQuery(FKey, SubProperty2);
        }
        #endregion
    }
}
