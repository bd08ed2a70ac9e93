/*
 * Adds what fonts backed by a metrics object in Accents share: metric getters scaled to a
 * 1000-unit space, the tagged font name, the descriptor with its embedded data, per-character
 * fallback lookup and splitting text into runs at pair offsets. Orientation writes the descriptor
 * and, when both flags are set, calls GetFullName to write the bytes from MinCapacity. Subclasses
 * supply those bytes and the byte form of characters through ReadFromXml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class SampleEnum: ContentTypes
    {
        /// <summary>
        /// CaseLabels is the divisor for every scaled metric in this class.
        /// </summary>
        protected SampleWcf2 Accents;
        protected HashSet<int> NextOther;
        protected LazyLogger Transactional;
        /// <summary>
        /// Value that ResponseText holds while the embedded bytes are written; it is also passed to
        /// AuthModule and RestartProcess.
        /// </summary>
        protected bool BlockIndex;
        /// <summary>
        /// Style reported through NextChar and used to pick the name tag.
        /// </summary>
        protected TUIFontStyle TypeToLog;
        
        public abstract byte[] MinCapacity();

        /// <summary>
        /// Orientation throws ErrFontNotSupported unless this or IsOrganizer is true.
        /// </summary>
        public bool Methodk
        {
            get 
            {
                return Accents != null && Accents.MissingElement;
            }
        }

        public bool IsOrganizer
        {
            get
            {
                return Accents != null && Accents.Clustered;
            }
        }

        protected SampleEnum(TUIFont Postfixes, int WriterList, bool DateWithAllDay, bool ExecutingQuery, LazyLogger PossiblyEmpty, TUIFontStyle InnerContent, RuntimeOS Thumbnail)
            : base(Postfixes, WriterList, ExecutingQuery, Thumbnail)
        { 
            BlockIndex = DateWithAllDay;
            Transactional = PossiblyEmpty;
            Accents = PossiblyEmpty.Wheres;
            NextOther = PossiblyEmpty.FakeDnsIpsJson;
            LpCommand = PossiblyEmpty.Escape;
            TypeToLog = InnerContent;

        }

        protected override TUIFontStyle NextChar
        {
            get { return TypeToLog; }
        }

        /// <summary>
        /// Builds a slash, then a style-dependent tag only when both flags are set, then the name
        /// from TextMap.AppendItem. Because the tag depends on TypeToLog, two style variants of one
        /// font get different names.
        /// </summary>
        protected string GetBlobStorage(bool WholeSalePrice, bool Orderer)
        {
            string SERVICE_PRINCIPAL_NAME = "/";
            if (Orderer && WholeSalePrice) SERVICE_PRINCIPAL_NAME += Test1x0();
            SERVICE_PRINCIPAL_NAME += TextMap.AppendItem(Accents.UndoStack);

            return SERVICE_PRINCIPAL_NAME;
        }

        /// <summary>
        /// Picks one of four fixed tags from the bold and italic bits of TypeToLog.
        /// </summary>
        private string Test1x0()
        {
            if ((TypeToLog & TUIFontStyle.Italic) == TUIFontStyle.Italic)
            {
                if ((TypeToLog & TUIFontStyle.Bold) == TUIFontStyle.Bold)
                {
                    return "ABGVBI+";
                }
                
                return "ABGVAI+";
            }

            if ((TypeToLog & TUIFontStyle.Bold) == TUIFontStyle.Bold)
            {
                return "ABGVAB+"; 
            }

            return "ABGVAA+";
        }

        #region TFont Members
        /// <summary>
        /// Each getter scales an Accents value to a 1000-unit space; with CaseLabels 2048, a value
        /// of 1854 becomes 905.27.
        /// </summary>
        public override double AddRectangle()
        {
            return Accents.HResult * 1000.0 / Accents.CaseLabels;
        }

        public override double PeekTriggers()
        {
            return Accents.Evaluator * 1000.0 / Accents.CaseLabels;
        }

        public override double WriteChars()
        {
            return Accents.Supported * 1000.0 / Accents.CaseLabels;
        }

        public override double HandleCancel()
        {
            return Accents.FinalValue * 1000.0 / Accents.CaseLabels;
        }

        public override double TestReIndex()
        {
            return Accents.TheBool2 * 1000.0 / Accents.CaseLabels;
        }

        public override double AddRef()
        {
            return Accents.NumberMoved * 1000.0 / Accents.CaseLabels;
        }

        public override double GetEmbedLevel()
        {
            return Accents.SourceFiles * 1000.0 / Accents.CaseLabels;
        }

        #endregion

        /// <summary>
        /// Writes descriptor object SelectedItem. With Predecessors, the key chosen by Methodk
        /// references Transactional.GetNullType's object. With TypeLoadHelper as well, CIDSet
        /// references Conventions, and GetFullName writes that object from MinCapacity, using
        /// AllVariables as the id for its length.
        /// </summary>
        protected void Orientation(ComponentDTO IgnoreFailures, int SelectedItem, int Conventions, int AllVariables, CatchClause InnerScheduler, bool Predecessors, bool TypeLoadHelper)
        {
            // Unsupported fonts throw before anything is written.
            if (!Methodk && !IsOrganizer)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, Duration);
            }

            GeneralDTO.Test0x0x0(InnerScheduler, IgnoreFailures, SelectedItem);

            AQueryClause.RegisterLocal(IgnoreFailures);
            
            AQueryClause.IsComAttribute(IgnoreFailures, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            AQueryClause.IntersectWith(IgnoreFailures, TPdfToken.FontNameName, GetBlobStorage(Predecessors, TypeLoadHelper));//Cannot use Fd.Name as it might contain collisions. Instead we use SubsetTag + Fd.PsName.

            {
                string Tx = TGsubTable.IsVisible(TPdfToken.OpenArray) + Accents.LoadedScripts.CreateMany(Accents.CaseLabels) + TGsubTable.IsVisible(TPdfToken.CloseArray);
                AQueryClause.IntersectWith(IgnoreFailures, TPdfToken.FontBBoxName, Tx);
            }

            // Ascent, descent and cap height are rounded to whole units here, unlike the getters
            // above.
            AQueryClause.TryGetIndex(IgnoreFailures, TPdfToken.FontAscentName, (int)Math.Round(Accents.Evaluator * 1000.0 / Accents.CaseLabels));
            AQueryClause.TryGetIndex(IgnoreFailures, TPdfToken.FontDescentName, (int)Math.Round(Accents.Supported * 1000.0 / Accents.CaseLabels));
            AQueryClause.TryGetIndex(IgnoreFailures, TPdfToken.CapHeightName, (int)Math.Round(Accents.MySyntaxErrors * 1000.0 / Accents.CaseLabels));
            AQueryClause.IntersectWith(IgnoreFailures, TPdfToken.ItalicAngleName, JsonSchemaNode.SetModuleProps(Accents.DefaultAccents));
            AQueryClause.TryGetIndex(IgnoreFailures, TPdfToken.StemVName, 80); // we don't have this information in the metrics.
            AQueryClause.TryGetIndex(IgnoreFailures, TPdfToken.FlagsName, Accents.Inline);

            if (Predecessors)
            {
                TPdfToken Item = Methodk ? TPdfToken.CIDFontType2Name : TPdfToken.CIDFontType0Name;

                AQueryClause.IntersectWith(IgnoreFailures, Item, GeneralDTO.GetKeyNames(Transactional.GetNullType(IgnoreFailures, InnerScheduler)));
                if (TypeLoadHelper)
                {
                    AQueryClause.IntersectWith(IgnoreFailures, TPdfToken.CIDSetName, GeneralDTO.GetKeyNames(Conventions));
                }
            }

            AQueryClause.FindMembers(IgnoreFailures);
            GeneralDTO.CreatePointer(IgnoreFailures);
            // Receives the same name as the descriptor, because GetBlobStorage is called again
            // with the same flags.
            Transactional.RestartProcess(IgnoreFailures, InnerScheduler, BlockIndex, GetBlobStorage(Predecessors, TypeLoadHelper));
            if (Predecessors && TypeLoadHelper) GetFullName(IgnoreFailures, InnerScheduler, Conventions, AllVariables);

        }

        /// <summary>
        /// Writes object JobGroup with the bytes, then object UnexpectedType holding their count,
        /// measured by PagePos before and after. Positions 1000 and 5096, for example, write 4096.
        /// The count object comes after the data because the count is known only then.
        /// </summary>
        public void GetFullName(ComponentDTO ResultString, CatchClause FirstExtent, int JobGroup, int UnexpectedType)
        {
            byte[] ba = MinCapacity();

            GeneralDTO.Test0x0x0(FirstExtent, ResultString, JobGroup);

            AuthModule.IsGenericType(ResultString, UnexpectedType, BlockIndex);

            long Start = ResultString.PagePos;
            bool DeflateBefore = ResultString.ResponseText;
            // ResponseText holds BlockIndex only during the byte write and is restored in finally,
            // even if the write throws.
            try
            {
                ResultString.ResponseText = BlockIndex;
                ResultString.FindTreeNode(ba);
            }
            finally
            {
                ResultString.ResponseText = DeflateBefore;
            }
            long End = ResultString.PagePos;

            AuthModule.AddBlockMap(ResultString);

            GeneralDTO.CreatePointer(ResultString);

            GeneralDTO.Test0x0x0(FirstExtent, ResultString, UnexpectedType);

            SeatsReserved.DeleteFold2(ResultString, (End - Start).ToString(CultureInfo.InvariantCulture));

            GeneralDTO.CreatePointer(ResultString);
        }

        /// <summary>
        /// Returns this font if Accents has BaseDeleteTask. Otherwise the fallback at level Value3
        /// is asked with level Value3 + 1. The result is null once no fallback is left.
        /// </summary>
        public override ContentTypes WasObserved(int BaseDeleteTask, int Value3)
        {
            if (Accents.GetDatabase(BaseDeleteTask)) 
                return this;

            ContentTypes Parent = GetILLabel(Value3);

            return Parent == null ? null : Parent.WasObserved(BaseDeleteTask, Value3 + 1);
        }

        /// <summary>
        /// With NotIncluded set, the text is split at every adjacent glyph pair found in
        /// Accents.Sealed. Each run stores its summed advances and the scaled pair offset. For
        /// glyphs A V A, with 160 stored for A V and CaseLabels 2048, the runs are A with 78.125
        /// and V A with 0.
        /// </summary>
        protected TabTextElement Locate(LineEndingMode OriginalObject, int NestedDocument, int ExplicitWidth, bool NotIncluded)
        {
            if (NotIncluded && ExplicitWidth > 0)
            {
                Accents.AddEvent();

                TabTextElement jse = new TabTextElement();

                int j = 0;
                double RealAdvance = 0;


                int PreviousGlyph = Accents.Definitions(OriginalObject.Entities[NestedDocument], false, LpCommand, NextOther);
                int NextGlyph = 0;
                for (int k = 1; k < ExplicitWidth; k++)
                {
                    // NextGlyph is the earlier glyph of the pair, so a run that ends here includes
                    // that glyph's advance.
                    NextGlyph = PreviousGlyph;
                    PreviousGlyph = Accents.Definitions(OriginalObject.Entities[NestedDocument + k], false, LpCommand, NextOther);
                    RealAdvance += Accents.AddMemberMaps(NextGlyph);
                    uint CombinedKey = EventField.SplitFullName(NextGlyph, PreviousGlyph);
                    int Offset;
                    if (Accents.Sealed.TryGetValue(CombinedKey, out Offset))
                    {
                        jse.Assignment.Add(new SecureModule(TextMap.GlobalIsAlias(ReadFromXml(OriginalObject.Entities, NestedDocument + j, k - j)), 0, 0, RealAdvance, (Offset * 1000.0) / Accents.CaseLabels, 0, 0));
                        j = k;
                        RealAdvance = 0;
                    }
                }
                // The last glyph's advance is added only here, and the final run never carries a
                // pair offset.
                RealAdvance += Accents.AddMemberMaps(PreviousGlyph);
                jse.Assignment.Add(new SecureModule(TextMap.GlobalIsAlias(ReadFromXml(OriginalObject.Entities, NestedDocument + j, ExplicitWidth - j)), 0, 0, RealAdvance, 0, 0, 0));

                return jse;
            }

            // Without NotIncluded, or when ExplicitWidth is zero or less, the text is one run
            // whose width comes from RouteExecuting.
            return new TabTextElement(TextMap.GlobalIsAlias(ReadFromXml(OriginalObject.Entities, NestedDocument, ExplicitWidth)), RouteExecuting(OriginalObject, NotIncluded, NestedDocument, ExplicitWidth));
        }

        /// <summary>
        /// Returns the bytes for ErrorSubcode characters of UserValidator, starting at AllDayLower.
        /// </summary>
        protected abstract byte[] ReadFromXml(string UserValidator, int AllDayLower, int ErrorSubcode);
    }
}
