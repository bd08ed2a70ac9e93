/*
 * Writes a PDF structure tree for tagged output. Each sheet is a Dependency that owns an optional
 * table part (NEButton) plus ranges of figure and chart elements. SuperClass collects cell and
 * figure content ids for a page and turns them into struct elements through an IPdfPageTagger.
 * CommandLine, the page tagger, writes each element and remembers which element owns each content
 * id, so that Parses can write the page's parent-tree array. SkillDialog holds the root's object
 * id and top-level children, and GetUnmanaged writes the root, the parent tree and the role map in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class GenericReader
    {

		[Borrower] protected AnyActionMatch Negative;
		[Borrower] protected BaseSource Effects;
		[Borrower] protected SkillDialog MetaData;
        protected GenericReader(BaseSource ActiveDocument, AnyActionMatch ThreadLocks, SkillDialog Expando)
        {
			Effects = ActiveDocument;
			Negative = ThreadLocks;
			MetaData = Expando;
        }

        /// <summary>
        /// Writes one struct element object with id Antonym. If HasImage is not positive, the
        /// element becomes a top-level child of the root and its parent is the root id. Otherwise
        /// HasImage is the parent id. The Frontbrakes callback runs while the dictionary is still
        /// open, so it can add extra entries such as the children or page.
        /// </summary>
        protected void DoubleQuote(int Antonym, int HasImage, string ExpiresIn, string ParamTypes, System.Action Frontbrakes)
        {
            if (HasImage <= 0)
                MetaData.AllDynamic(Antonym);

            TagController.UploadTextFile(Negative, Effects, Antonym);

            TypeDefTable.RunAsPrompt(Effects);
            TypeDefTable.ToNative(Effects, TPdfToken.TypeName, TPdfToken.StructElemName); // We always add the Type of the Structure Element.
            // The root id comes from ExplicitUnsafe, which allocates it on first use, so the root
            // can be referenced before its object is written.
            int AgeQuestion = HasImage <= 0? MetaData.ExplicitUnsafe(Negative): HasImage;
            TypeDefTable.StopService(Effects, TPdfToken.PName, TagController.SwitchOverBool(AgeQuestion));
            TypeDefTable.StopService(Effects, TPdfToken.SName, "/" + ExpiresIn); // / Figure, Formula, Chart.
            if (!string.IsNullOrEmpty(ParamTypes))
            	TypeDefTable.TypeDefField(Effects, TPdfToken.AltName, ParamTypes);
			
			Frontbrakes();

			TypeDefTable.IsNegative(Effects);
            TagController.IsInvocable(Effects);
        }

        public int GetObjectIds(int Containers)
        {
            // Callers treat the result as the first of Containers consecutive ids and address them
            // as base + offset.
            return Negative.CreateWriter(Containers);
        }

        public void AddStructTag(int TheProperty, int FciEnergy, IEnumerable<int> IsDisplayClass, string JobGroup, string TestDataPath)
        {
            DoubleQuote(TheProperty, FciEnergy, JobGroup, TestDataPath, () =>
            {
                SkillDialog.GetScopeUri(Effects, IsDisplayClass);
            });
        }
    }

    //--------------------------------------------
    internal class CommandLine 
		: GenericReader
        , IPdfPageTagger
        , IPdfTagger
    {
        private readonly int Hashing;
        private readonly List<int> ReferenceId;


        public CommandLine(BaseSource TableMappings, AnyActionMatch DateWithAllDay, SkillDialog BrushWidth, int ModuleName) : 
            base(TableMappings, DateWithAllDay, BrushWidth)
        {
            Hashing = ModuleName;
            ReferenceId = new List<int>();
        }

        /// <summary>
        /// Writes a leaf element whose K entry is the content id CreatesType, along with the page
        /// reference Hashing. It then records at ReferenceId[CreatesType] which element owns that
        /// content id.
        /// </summary>
        public void AddContentTag(int SqlDbType, int TargetElement, int CreatesType, string DecimalRange, string TileWidth)
        {
            DoubleQuote(SqlDbType, TargetElement, DecimalRange, TileWidth, () =>
            {
                TypeDefTable.GetLeaseId(Effects, TPdfToken.KName, CreatesType);
                TypeDefTable.StopService(Effects, TPdfToken.PgName, TagController.SwitchOverBool(Hashing));
            });
            // Pads with -1 so the list can be indexed by content id. For example, an empty list
            // with CreatesType 2 becomes [-1, -1, SqlDbType].
            for (int i = ReferenceId.Count; i <= CreatesType; i++)
                ReferenceId.Add(-1);

            ReferenceId[CreatesType] = SqlDbType;
        }

        /// <summary>
        /// Writes the page's array that maps content ids to their owning elements and returns that
        /// array's object id, or -1 when no content was tagged on this page. Gaps left by padding
        /// are written as null.
        /// </summary>
        internal int Parses()
        {
            if (this.ReferenceId.Count <= 0)
                return -1;
            int z = Negative.PeekUpperChar();

            TagController.UploadTextFile(Negative, Effects, z);
            BoxedDateTime.SetStartMode(Effects, TPdfTokens.GetString(TPdfToken.OpenArray));

            foreach (int k in this.ReferenceId)
            {
                if (k < 0)
                {
                    BoxedDateTime.SetProcedures(Effects, TPdfTokens.GetString(TPdfToken.NullText));
                    continue;
                }
                TagController.AsReadCommand(Effects, k);
            }

            BoxedDateTime.SetProcedures(Effects, TPdfTokens.GetString(TPdfToken.CloseArray));
            TagController.IsInvocable(Effects);
            return z;
        }
    }
    //--------------------------------------------

    internal class SkillDialog 
    {
        /// <summary>
        /// Object id of the tree root, allocated lazily by ExplicitUnsafe. -1 means it has not been
        /// allocated yet.
        /// </summary>
        private int EventFilter = -1;
        /// <summary>
        /// Ids of the root's top-level children, in the order they were added. Duplicates are kept.
        /// </summary>
        private readonly List<int> SentAsyncs = new List<int>();

        /// <summary>
        /// The root dictionary holds references to the parent tree and role map through ids taken
        /// from PeekUpperChar. LogData and SetWatermark then write those objects under the same
        /// ids, so the three steps must stay in this order. The next key written is
        /// NullByteArray.Generic + 1.
        /// </summary>
        public void GetUnmanaged(BaseSource AccessorFirst, AnyActionMatch IsInMemberBody, OneRowTable NullByteArray, IPdfTagActions GenericType)
        {
            AccessorFirst.SendCommand(IsInMemberBody);
            ExplicitUnsafe(IsInMemberBody);
            TagController.UploadTextFile(IsInMemberBody, AccessorFirst, EventFilter);

            TypeDefTable.RunAsPrompt(AccessorFirst);
			GetScopeUri(AccessorFirst, SentAsyncs);

            int AlertedLocation = IsInMemberBody.PeekUpperChar();
            LengthIs60(AccessorFirst, IsInMemberBody, AlertedLocation, NullByteArray.Generic + 1);
            int PreviousName = IsInMemberBody.PeekUpperChar();
            Example2(AccessorFirst, IsInMemberBody, PreviousName);

            TypeDefTable.ToNative(AccessorFirst, TPdfToken.TypeName, TPdfToken.StructTreeRootName);
            TypeDefTable.IsNegative(AccessorFirst);
            TagController.IsInvocable(AccessorFirst);

            LogData(AccessorFirst, IsInMemberBody, AlertedLocation, NullByteArray);

            SetWatermark(AccessorFirst, IsInMemberBody, PreviousName, GenericType);
            AccessorFirst.ToCapiKeyBlob(IsInMemberBody);
        }

        /// <summary>
        /// Writes nothing when there are no children, "K ref" for one child, and "K [ref ref ...]"
        /// for several. Each id is written one iteration late, so the last one can be written after
        /// the loop. For {5, 7, 9}: K is written at 5, then [ and 5 at 7, 7 at 9, and finally 9 and
        /// ].
        /// </summary>
        internal static void GetScopeUri(BaseSource ShowToDoList, IEnumerable<int> Shield)
        {
            if (Shield == null) return;

            int Count = 0;
            int LastK = 0;
            foreach (int k in Shield)
            {
                if (Count == 0)
                    BoxedDateTime.SetStartMode(ShowToDoList, TPdfTokens.GetString(TPdfToken.KName));

                if (Count > 0) //Always one less than Count, so we can start after the first one without
                    // additional comparisons
                {
                    if (Count == 1)
                        BoxedDateTime.SetStartMode(ShowToDoList, TPdfTokens.GetString(TPdfToken.OpenArray));

                    BoxedDateTime.SetProcedures(ShowToDoList, TagController.SwitchOverBool(LastK));

                }

                LastK = k;
                Count++;
            }

            // A single child needs a space after the K name, because no array bracket separates
            // them.
            if (Count == 1)
                BoxedDateTime.SetStartMode(ShowToDoList, " ");

            if (Count > 0)
                BoxedDateTime.SetStartMode(ShowToDoList, TagController.SwitchOverBool(LastK));

            if (Count > 1)
                BoxedDateTime.SetStartMode(ShowToDoList, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        private void LengthIs60(BaseSource PreviousLevel, AnyActionMatch ShortValue, int SalePrice, int PipelineItems)
        {
            TypeDefTable.StopService(PreviousLevel, TPdfToken.ParentTreeName, TagController.SwitchOverBool(SalePrice));
            TypeDefTable.GetLeaseId(PreviousLevel, TPdfToken.ParentTreeNextKeyName, PipelineItems);
        }

        /// <summary>
        /// Writes the parent-tree object as a Nums array of "key ref" pairs. Entries whose key or
        /// element id is negative are skipped, so gaps do not appear.
        /// </summary>
        private void LogData(BaseSource MessagesSent, AnyActionMatch DateTime1, int Cuisine, OneRowTable OperatorName)
        {
            TagController.UploadTextFile(DateTime1, MessagesSent, Cuisine);

            TypeDefTable.RunAsPrompt(MessagesSent);
            BoxedDateTime.SetStartMode(MessagesSent, TPdfTokens.GetString(TPdfToken.NumsName));
            BoxedDateTime.SetStartMode(MessagesSent, TPdfTokens.GetString(TPdfToken.OpenArray));

            for (int i = 0; i < OperatorName.ListName; i++)
            {
                RoundFunction OnNull = OperatorName[i];
                if (OnNull.Converted < 0 || OnNull.FullName < 0) continue;

                BoxedDateTime.SetStartMode(MessagesSent, OnNull.Converted.ToString(CultureInfo.InvariantCulture) + " ");
                BoxedDateTime.SetProcedures(MessagesSent, TagController.SwitchOverBool(OnNull.FullName));
            }
            BoxedDateTime.SetStartMode(MessagesSent, TPdfTokens.GetString(TPdfToken.CloseArray));

            TypeDefTable.IsNegative(MessagesSent);
            TagController.IsInvocable(MessagesSent);
        }

        private void Example2(BaseSource Headers, AnyActionMatch IsUndecided, int ServicePoint)
        {
            TypeDefTable.StopService(Headers, TPdfToken.RoleMapName, TagController.SwitchOverBool(ServicePoint));
        }
        /// <summary>
        /// Writes the role-map dictionary. DefineRoles adds its entries through a FooObject, so
        /// each role becomes a "/name/name" pair.
        /// </summary>
        private void SetWatermark(BaseSource IsNative, AnyActionMatch ReceivedEvents, int AppVirtualPath, IPdfTagActions TodayLower)
        {
            TagController.UploadTextFile(ReceivedEvents, IsNative, AppVirtualPath);

            TypeDefTable.RunAsPrompt(IsNative);

            TodayLower.DefineRoles(new FooObject(IsNative));

            TypeDefTable.IsNegative(IsNative);
            TagController.IsInvocable(IsNative);
        }

        /// <summary>
        /// Allocates the root id only once, so every caller sees the same id after the first call.
        /// </summary>
        internal int ExplicitUnsafe(AnyActionMatch HasNestedTypes)
        {
            if (EventFilter < 0)
                EventFilter = HasNestedTypes.PeekUpperChar();

            return EventFilter;
        }
        
        internal void AllDynamic(int SelectedFolder)
        {
            SentAsyncs.Add(SelectedFolder);
        }
    }

    //--------------------------------------------
    
    internal class OAuthWorkflow
    {
        /// <summary>
        /// Content id of the figure or chart, which OnInit passes as the K value of its element.
        /// </summary>
        public readonly int NameOfMonth;
        public readonly string Snapshots;
        public readonly FlexCel.Core.SentimentScore JobName;
        public OAuthWorkflow(int HasFixedSize, string LoadPalette, FlexCel.Core.SentimentScore RawImage)
        {
            NameOfMonth = HasFixedSize;
            Snapshots = LoadPalette;
            JobName = RawImage;
        }

        public string HasCreatorMaps
        {
            get
            {
                return ReadFileRecord(JobName);
            }
        }

        /// <summary>
        /// EndOfArray gives "Chart", and every other value gives "Figure". The result is used as
        /// the struct type name.
        /// </summary>
        public static string ReadFileRecord(FlexCel.Core.SentimentScore SequenceID)
		{
			switch (SequenceID)
			{
				case FlexCel.Core.SentimentScore.EndOfArray:
					return "Chart";
				default:
					return "Figure";
			}
		}
    }

    /// <summary>
    /// Gathers one page's tagged content before any elements are written. Cells are registered in
    /// content-id order by ClassInit and counted per row, and figures and charts are registered by
    /// TestAddSet. OnInit then reserves object ids and writes all of them.
    /// </summary>
    internal class SuperClass
    {
        private readonly List<OAuthWorkflow> Virtual = new List<OAuthWorkflow>();
        private readonly List<int> Outlining = new List<int>();
        /// <summary>
        /// Number of cells registered so far. It doubles as the offset of the next expected content
        /// id.
        /// </summary>
        private int ServiceUri;
        /// <summary>
        /// Row of the first cell registered. The per-row counts in Outlining are indexed relative
        /// to it.
        /// </summary>
        private int IdConvention = -1;
        /// <summary>
        /// Content id of the first cell registered. Later ids must follow it with no gaps.
        /// </summary>
        private int ClientCallback = -1;

        internal void TestAddSet(int CamelCase, string SerializerType, FlexCel.Core.SentimentScore NextSibling)
        {
            Virtual.Add(new OAuthWorkflow(CamelCase, SerializerType, NextSibling));
        }

        /// <summary>
        /// The first call fixes the base row and base content id. Later calls throw an internal
        /// error if the content id is not exactly the next one in sequence, or if the row lies
        /// before the first row. For example, calls (3, _, 10), (3, _, 11) and (5, _, 12) leave
        /// Outlining as [2, 0, 1] and ServiceUri as 3.
        /// </summary>
        internal void ClassInit(int ComboBox, int TestLogger, int Extent)
        {
            if (ServiceUri == 0)
            {
                this.ClientCallback = Extent;
                this.IdConvention = ComboBox;
            }
            else
            {
                if (ClientCallback + ServiceUri != Extent)
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                if (ComboBox < IdConvention)
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            }
            ServiceUri++;

            for (int j = Outlining.Count; j <= ComboBox - IdConvention; j++)
                this.Outlining.Add(0);
            Outlining[ComboBox - IdConvention]++;
        }

        internal void OnInit(Dependency DesiredWidth, IPdfPageTagger ListItemValue)
        {
            if (DesiredWidth.ILStart)
            {
                // Reserves one element id per cell. Continuing the example with base id 100, row 3
                // gets elements 100-101 for content 10-11, and row 5 gets element 102 for content
                // 12. CreateFunction is told each row's first id and its count.
                int StructParent = ListItemValue.GetObjectIds(ServiceUri);
                int n = 0;
                for (int i = 0; i < Outlining.Count; i++)
                {
                    DesiredWidth.CreateFunction(StructParent + n, IdConvention + i, Outlining[i]);
                    for (int j = 0; j < Outlining[i]; j++)
                    {
                        // The parent is the table part's Chunk1 plus the row offset, which assumes
                        // IdConvention - 1 + i lines up with that part's row elements.
                        ListItemValue.AddContentTag(StructParent + n, DesiredWidth.IntersectEdges() + IdConvention - 1 + i, ClientCallback + n, "TD", null);
                        n++;
                    }
                }
            }

            // Figures hang directly under the sheet element (ProxyFactory). Their id range is
            // recorded through AlterUrl, so Children lists them when the sheet element is written
            // later.
            int StructParent2 = ListItemValue.GetObjectIds(Virtual.Count);
            for (int i = 0; i < Virtual.Count; i++)
                ListItemValue.AddContentTag(StructParent2 + i, DesiredWidth.ProxyFactory, Virtual[i].NameOfMonth, Virtual[i].HasCreatorMaps, Virtual[i].Snapshots);
            DesiredWidth.AlterUrl(new TypeSchema(StructParent2, Virtual.Count));
        }
    }

    /// <summary>
    /// A range of consecutive element ids: the first id (AutoApproval) and the count
    /// (ExistingUrls).
    /// </summary>
    internal struct TypeSchema
    {
        public readonly int AutoApproval;
        public readonly int ExistingUrls;
        public TypeSchema(int ConnectionId, int UserId)
        {
            AutoApproval = ConnectionId;
            ExistingUrls = UserId;
        }
    }

    /// <summary>
    /// The sheet-level struct element. ProxyFactory is its object id. NEButton exists only when the
    /// sheet has a table part (CanonicalUrl &gt; 0), and ILStart reports whether it does.
    /// </summary>
    internal class Dependency
    {
        public List<TypeSchema> Unfold = new List<TypeSchema>();
        public readonly int ProxyFactory;
        private readonly UShortConstant NEButton;
        private readonly FlexCel.Core.TSheetType BlobNotFound;

        internal Dependency(int ObjectId, int CanonicalUrl, int SpaSwedish, int DefaultKey, int FirstItem, bool CuisinesIndian, FlexCel.Core.TSheetType LParToken)
        {
            ProxyFactory = ObjectId;
            BlobNotFound = LParToken;
            if (CanonicalUrl > 0)
                NEButton = new UShortConstant(CanonicalUrl, SpaSwedish, DefaultKey, FirstItem, CuisinesIndian);
        }

        internal void AlterUrl(TypeSchema EventLogHTML)
        {
            Unfold.Add(EventLogHTML);
        }

        /// <summary>
        /// Writes the table part first when there is one, then the sheet element with parent
        /// HeaderFontSize. Its children are the table part's ids followed by every recorded figure
        /// range.
        /// </summary>
        internal void GetRegisters(int HeaderFontSize, IPdfTagger Inventory)
        {
            if (NEButton != null)
                NEButton.ReloadLoaded(ProxyFactory, Inventory);
            Inventory.AddStructTag(ProxyFactory, HeaderFontSize, Children(), PercentEncode(), null);
        }

        private string PercentEncode()
        {
            switch (BlobNotFound)
            {
                case FlexCel.Core.TSheetType.Chart:
                    return "Chartsheet";
                case FlexCel.Core.TSheetType.Dialog:
                    return "Dialogsheet";
                case FlexCel.Core.TSheetType.Macro:
                    return "Macrosheet";
                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Yields ProtectedField..ProtectedField+TestDataPath-1 from the table part, then each
        /// TypeSchema range in the order it was added.
        /// </summary>
        private IEnumerable<int> Children()
        {
            if (NEButton != null)
                for (int i = 0; i < NEButton.TestDataPath; i++)
                    yield return NEButton.ProtectedField + i;

            for (int i = 0; i < Unfold.Count; i++)
            {
                for (int k = 0; k < Unfold[i].ExistingUrls; k++)
                    yield return Unfold[i].AutoApproval + k;
            }
        }

        /// <summary>
        /// Dereferences NEButton without a check, so it may only be called when ILStart is true, as
        /// OnInit does.
        /// </summary>
        internal int IntersectEdges()
        {
            return NEButton.Chunk1;
        }

        internal void CreateFunction(int OrderOfLoading, int LogUsername, int NumJobsFired)
        {
            // Rows with no cells, or sheets without a table part, add nothing.
            if (NumJobsFired == 0 || NEButton == null)
                return;

            NEButton.NumberCast(OrderOfLoading, LogUsername, NumJobsFired);
        }

        public bool ILStart
        {
            get { return NEButton != null; }
        }
    }

   
}
