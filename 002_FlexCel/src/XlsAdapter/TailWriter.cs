using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Keeps the option table and its reference list in step: an option appears in Unknown exactly
    /// when its SizeBuf value points at a shared collection entry, and RemapBlockCopy,
    /// ThrowException and BackpatchSize walk Unknown to release, copy or swap those entries.
    /// </summary>
    internal class TailWriter : ReplDelegate
    {
        #region Variables
        /// <summary>
        /// Passed with the flag true to MemberKind by FindMembers for every option whose value is a
        /// collection reference.
        /// </summary>
        internal long LastStage;

        #region Serialized
        /// <summary>
        /// The option table. A value is either a byte block (UpdatedTime, bytes in AskForAttendee),
        /// a collection reference (HourlyWage, entry in Component1), a reference written with index
        /// zero (Friction), or a fixed 32-bit number in ButtonToolTip; ConstructType checks the
        /// kinds in that order.
        /// </summary>
        private Dictionary<Core.TShapeOption, ButtonMixin> SizeBuf;
        /// <summary>
        /// Set only by the single-argument constructor; EndDateTime returns it before consulting
        /// anything else, and ThrowException copies it to the clone.
        /// </summary>
        private int? TextProvider;
        /// <summary>
        /// Options whose values reference shared collection entries, in the order they were added;
        /// entries here must have a HourlyWage-style reference in SizeBuf because ClearAllState
        /// reads Component1 for them.
        /// </summary>
        private List<Core.TShapeOption> Unknown;
        /// <summary>
        /// Fallback for the fBackground and fLockAgainstGrouping flags when their mask bits are
        /// absent (see ForMode); null reads as false. ExecuteSync and the image factories set it to
        /// true.
        /// </summary>
        private bool? EsBoth;
        /// <summary>
        /// Cached fill. When set, ReadEndArray returns a clone of it instead of decoding fill
        /// options; GetAndSet on fillColor clears it so the next read decodes the new color.
        /// </summary>
        private Core.TShapeFill Paintcan;
        /// <summary>
        /// Cached line; RotateLeft returns a clone and CreateOutput the object itself when it is
        /// set.
        /// </summary>
        private Core.TShapeLine JoinInner;
        /// <summary>
        /// Shape type last passed to TryJoin, kept even when AnyElement is not changed;
        /// TestReadString uses it when no preset matches AnyElement.
        /// </summary>
        private Core.TShapeType InlineField;
        /// <summary>
        /// Holds a transform list (MaxLoc), SharedDict, YyDefRed and TypeElement; CreateTypeMap
        /// prefers its MaxLoc over transforms derived from options.
        /// </summary>
        internal TFormulaCellContext UnescapeIndex;
        /// <summary>
        /// Counterpart of UnescapeIndex filled by SetCaret's picture path (GetTsiToken,
        /// MoveCaretRight, SetIndexerTest) and read back by UnclosedTest when it rebuilds the blip
        /// and by PushToken.
        /// </summary>
        internal TFormulaCellContext SecretType;

        /// <summary>
        /// Geometry object. When non-null, AfterSelf is true, which lets ConstructType write
        /// adjusted arrow values; GetDbProvider and TestReadString return it or a copy.
        /// </summary>
        private Core.ComLogManager BindingMode = null;
        #endregion

        #region Not serialized
        /// <summary>
        /// Cached font filled lazily by DeleteCalendar; a null result is not remembered, so the
        /// lookup repeats.
        /// </summary>
        private Core.TShapeFont FakeControl;
        private Core.TShapeEffects RPRealmUriSsl;
        /// <summary>
        /// Effect style; when it carries an outer shadow effect, the shadow getters read color,
        /// distance and direction from it instead of from options.
        /// </summary>
        private Core.TEffectStyle DayOfMonth0;
        public Core.TChildAnchor BulkIndex;
        /// <summary>
        /// Hyperlink for pihlShape, set by GetCtorTypes; ExecuteGit returns it before decoding the
        /// stored block.
        /// </summary>
        private Core.TDrawingHyperlink Editing;
        private Core.TDrawingHyperlink BadOtp;
        /// <summary>
        /// Per-stop alpha bytes from TypeChar (0 to 255, 255 for no alpha); CreatePing uses them as
        /// stop opacities and FindMembers passes them to MatchAny.
        /// </summary>
        private byte[] LineDirty;
        /// <summary>
        /// Text object loaded by DynamicMap; SetupBase, AllSentence and OnGripExpose write into it,
        /// so it must be assigned before those run.
        /// </summary>
        private Core.DynamicLoader CurrentTarget;
        public TTextHorzOverflow? ErrorShown;
        public TTextVertOverflow? ActiveArgument;
        /// <summary>
        /// True after TryJoin when no text was supplied.
        /// </summary>
        public bool HasFieldRVA;
        /// <summary>
        /// Set once DynamicMap has loaded CurrentTarget from a TYPE_ENUM child; after that a null
        /// CurrentTarget is also returned without another lookup.
        /// </summary>
        private bool BuilderField = false;
        /// <summary>
        /// Cached string from TriggersFired or HandleJoins; null means not loaded yet.
        /// </summary>
        private string StartDate;
        #endregion
        #endregion

        /// <summary>
        /// IsUnfixed runs before EsBoth is cleared, so the record starts with empty collections and
        /// no flag fallback.
        /// </summary>
        internal TailWriter(StateMachine InToken, TryFinally MainModule, Department Squirrel, NewsSkillState ByStream)
            : base(InToken, MainModule, Squirrel, ByStream)
        {
            // Re-applies MemStreams through BlockCopyChars and allocates the table and reference
            // list.
            IsUnfixed();

            // IsUnfixed set this to false; null here means ForMode falls back to false without a
            // stored value distinguishing it.
            EsBoth = null;
        }

        #region Properties
        /// <summary>
        /// Resets the option table, reference list and cached fill, line and geometry to empty, and
        /// the shape type to NotPrimitive. Called by the main constructor, by SaveContext before
        /// parsing, and on each clone so Result receives its own collections before the source's
        /// entries are copied in.
        /// </summary>
        private void IsUnfixed()
        {
            // Routes MemStreams through the parent setter so a CecilLoader parent receives this
            // record as IteratorClass.
            BlockCopyChars(MemStreams);

            Unknown = new List<Core.TShapeOption>(1);
            SizeBuf = new Dictionary<Core.TShapeOption, ButtonMixin>();
            EsBoth = false;
            Paintcan = null;
            JoinInner = null;
            BindingMode = null;
            InlineField = Core.TShapeType.NotPrimitive;
        }

        /// <summary>
        /// The setter goes through BlockCopyChars, so assigning a new parent also gives a
        /// CecilLoader parent its back reference to this record.
        /// </summary>
        internal override NewsSkillState ActualPolicies
        {
            get
            {
                return base.ActualPolicies;
            }
            set
            {
                BlockCopyChars(value);
            }
        }

        /// <summary>
        /// Stores the parent in the base property, then, when the parent is a CecilLoader, points
        /// its IteratorClass here; RemapBlockCopy sets it back to null.
        /// </summary>
        private void BlockCopyChars(NewsSkillState BaseString)
        {
            base.ActualPolicies = BaseString;

            CecilLoader Selectors;
            if (Core.FlxUtils.IsType<CecilLoader>(MemStreams, out Selectors))
            {
                Selectors.IteratorClass = this;
            }
        }
        #endregion

        /// <summary>
        /// No parent or context and IsUnfixed is not run, so SizeBuf and Unknown stay null;
        /// EndDateTime returns BeepCount for such records.
        /// </summary>
        internal TailWriter(Int32 BeepCount)
            : base(null, null, null, null)
        {
            TextProvider = BeepCount;
        }

        /// <summary>
        /// Order matters: IsUnfixed empties the table, UserOnly receives the bytes, ExecuteSync
        /// parses them into SizeBuf and clears UserOnly, and ReadLocalTime is set equal to
        /// WrappedObject so both size counters start from the same value.
        /// </summary>
        private static TailWriter SaveContext(TailWriter MyAmbrosia, byte[] MaximumLength)
        {
            MyAmbrosia.IsUnfixed();
            MyAmbrosia.UserOnly = MaximumLength;
            MyAmbrosia.ExecuteSync(null);
            MyAmbrosia.ReadLocalTime = MyAmbrosia.WrappedObject;
            return MyAmbrosia;
        }

        /// <summary>
        /// Builds a picture shape record: the image bytes are registered in the shared collection,
        /// the returned index is patched into the template table, the table is parsed, and then
        /// each image property is applied through the setters, which adjust the size counters as
        /// options are added or removed.
        /// </summary>
        internal static TailWriter TestBlue(byte[] RawValue, Core.TXlsImgType Northing, Core.TBaseImageProperties AccessorSecond, string MTA2STA, TryFinally CamelCase, Department RoleName, NewsSkillState Databases)
        {
            TailWriter CodeCode = new TailWriter(new StateMachine(51, 61451, 18), CamelCase, RoleName, Databases);

            byte[] Data =
                {
                    4,65,0,0,0,0,191,1,0,0,1,0,191,3,0,0,8,0
            };

            // ApproxEquals runs on the constructed record so the image lands in its own
            // collection; the stored value is index + 1 because ExecuteSync subtracts one when
            // reading it. Example: index 0 is written as 1 into bytes 2 to 5, the value slot of
            // the first six-byte entry, and read back as entry 0.
            Core.LittleEndian.SetUInt32(Data, 2, CodeCode.ApproxEquals(RawValue, Northing) + 1);

            CodeCode = SaveContext(CodeCode, Data);
            // Set after SaveContext, whose IsUnfixed call resets it to false.
            CodeCode.EsBoth = true;
            CodeCode.ValuePlusOne = AccessorSecond.FileName;
            // CurrentPC's setter calls DynamicErasure.WrapNoEncrypt before and after the change,
            // so the record must already be attached to a context with that object.
            CodeCode.CurrentPC = MTA2STA;
            // A TransparentColor of -1 casts to 0xFFFFFFFF, which equals the setter's default, so
            // pictureTransparent is removed rather than stored.
            CodeCode.CursorIds = AccessorSecond.TransparentColor;
            
            // These setters remove the option when the value equals its default (0, 0x10000 and 0
            // respectively) instead of storing it.
            CodeCode.ExpiredMessage = AccessorSecond.Brightness;
            CodeCode.LuisResult = AccessorSecond.Contrast;
            CodeCode.IsAbstract = AccessorSecond.Gamma;

            // Only false is written for these two flags; when true, whatever the parsed table
            // holds is kept, which with EsBoth true reads as true if the mask bit is absent.
            if (!AccessorSecond.PreferRelativeSize)
            {
                CodeCode.NumberToLimit = AccessorSecond.PreferRelativeSize;
            }

            if (!AccessorSecond.LockAspectRatio)
            {
                CodeCode.SnapshotAge = AccessorSecond.LockAspectRatio;
            }

            // Only true is written for BiLevel and Grayscale; a false value leaves the
            // pictureActive bits from the table untouched.
            if (AccessorSecond.BiLevel)
            {
                CodeCode.Heading = AccessorSecond.BiLevel;
            }

            if (AccessorSecond.Grayscale)
            {
                CodeCode.IsWarning = AccessorSecond.Grayscale;
            }

            // A null CropArea removes all four crop options; each side equal to 0 is removed too.
            CodeCode.ImageAlign = AccessorSecond.CropArea;

            // Brings ReadLocalTime to WrappedObject once all properties are applied.
            CodeCode.ReadLocalTime = CodeCode.WrappedObject;

            return CodeCode;
        }

        /// <summary>
        /// Builds a record from a fixed option table with no image or property arguments; all such
        /// factories differ only in the StateMachine arguments and the table handed to SaveContext.
        /// </summary>
        internal static TailWriter DisposeAll(TryFinally InQueryString, Department IsBsonDocument, NewsSkillState FileChunks, Int32 ReaderId)
        {
            TailWriter GridSearch = new TailWriter(new StateMachine(147, 61451, 54), InQueryString, IsBsonDocument, FileChunks);

            byte[] Data =
                {
                    128, 0, 0, 0, 0, 0, 191, 0, 8, 0, 8, 0, 88, 1, 0, 0, 0, 0, 129, 1, 80, 0, 0, 8, 131, 1, 80, 0, 0, 8, 191, 1, 16, 0, 17, 0, 1, 2, 0, 0, 0, 0, 63, 2, 3, 0, 3, 0, 191, 3, 2, 0, 10, 0
                };
            // The table is parsed as-is; no values are patched before SaveContext.
            return SaveContext(GridSearch, Data);
        }

        /// <summary>
        /// Same pattern with a twelve-byte table.
        /// </summary>
        internal static TailWriter BuildHelpCard(TryFinally BuilderStack, Department MaximumAge, NewsSkillState BlobEndpoint)
        {
            TailWriter CallApp = new TailWriter(new StateMachine(35, 61451, 12), BuilderStack, MaximumAge, BlobEndpoint);

            byte[] Data =
                {
                    191, 0, 8, 0, 8, 0, 191, 1, 16, 0, 17, 0
                };
            return SaveContext(CallApp, Data);
        }

        internal static TailWriter MoveCaretDown2(TryFinally IsChildContext, Department NoEncryption, NewsSkillState MovedItems)
        {
            TailWriter NoLoadConfig = new TailWriter(new StateMachine(51, 61451, 18), IsChildContext, NoEncryption, MovedItems);

            byte[] Data =
                {
                    4, 0, 0, 0, 0, 0, 127, 0, 4, 0, 4, 0, 191, 3, 0, 0, 0, 0
                };
            return SaveContext(NoLoadConfig, Data);
        }

        internal static TailWriter ResetFloatMode(TryFinally FixedInstances, Department ShouldValidate, NewsSkillState TotalIndexSize)
        {
            TailWriter BasicInfo = new TailWriter(new StateMachine(51, 61451, 18), FixedInstances, ShouldValidate, TotalIndexSize);

            byte[] Data =
                {
                    191, 0, 8, 0, 8, 0, 129, 1, 9, 0, 0, 8, 192, 1, 64, 0, 0, 8
                };
            return SaveContext(BasicInfo, Data);
        }

        internal static TailWriter VisitConstant(TryFinally ParsedOperator, Department Assistant, NewsSkillState PrefixText)
        {
            TailWriter UUencoding = new TailWriter(new StateMachine(67, 61451, 24), ParsedOperator, Assistant, PrefixText);

            byte[] Data =
                {
                    127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 255, 1, 0, 0, 8, 0, 191, 3, 0, 0, 2, 0
                };
            return SaveContext(UUencoding, Data);
        }

        /// <summary>
        /// Shares its StateMachine arguments with ShowOrFocus; only the sixty-byte tables differ.
        /// </summary>
        internal static TailWriter TestEnumName(TryFinally CorFunction, Department ImportFromFile, NewsSkillState DefaultTitle)
        {
            TailWriter OnlineApp = new TailWriter(new StateMachine(163, 61451, 60), CorFunction, ImportFromFile, DefaultTitle);

            byte[] Data = {
                              127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 127, 1, 41, 0, 41, 0, 129, 1, 65, 0, 0, 8, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0
                          };

            return SaveContext(OnlineApp, Data);
        }

        internal static TailWriter ShowOrFocus(TryFinally QueryTimeout, Department QuotedValue, NewsSkillState RatingCount)
        {
            TailWriter EndCastError = new TailWriter(new StateMachine(163, 61451, 60), QueryTimeout, QuotedValue, RatingCount);

            byte[] Data = {
                              127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 129, 1, 67, 0, 0, 8, 131, 1, 67, 0, 0, 8, 191, 1, 17, 0, 17, 0, 192, 1, 64, 0, 0, 8, 191, 3, 8, 0, 8, 0
                          };

            return SaveContext(EndCastError, Data);
        }

        internal static TailWriter GetHeading(TryFinally MonthlyToken, Department CompensateId, NewsSkillState HandlerEnd)
        {
            TailWriter FindError = new TailWriter(new StateMachine(131, 61451, 48), MonthlyToken, CompensateId, HandlerEnd);

            byte[] Data = {
                              127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 8, 0, 8, 0
                          };

            return SaveContext(FindError, Data);
        }

        internal static TailWriter Tailoff(TryFinally ResponseText, Department CrossStreet, NewsSkillState HasIntent)
        {
            TailWriter Keyway = new TailWriter(new StateMachine(83, 61451, 30), ResponseText, CrossStreet, HasIntent);

            byte[] Data = {
                              127, 0, 0, 1, 0, 1, 133, 0, 1, 0, 0, 0, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0
                          };
            return SaveContext(Keyway, Data);
        }

        internal static TailWriter FindSource(TryFinally RunTrotterStep, Department Permanant, NewsSkillState Capabilities)
        {
            TailWriter LinearizeSpace = new TailWriter(new StateMachine(67, 61451, 24), RunTrotterStep, Permanant, Capabilities);

            byte[] Data = {
                              127, 0, 0, 1, 0, 1, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0
                          };

            return SaveContext(LinearizeSpace, Data);
        }

        internal static TailWriter AsJavaScript(TryFinally IsPublic, Department Statuses, NewsSkillState ShowVersion)
        {
            TailWriter NoFillerSchool = new TailWriter(new StateMachine(147, 61451, 54), IsPublic, Statuses, ShowVersion);

            byte[] Data =
            {
                127, 0, 0, 1, 0, 1, 128, 0, 0, 0, 0, 0, 133, 0, 1, 0, 0, 0, 139, 0, 2, 0, 0, 0, 191, 0, 8, 0, 26, 0, 129, 1, 65, 0, 0, 8, 191, 1, 0, 0, 16, 0, 192, 1, 64, 0, 0, 8, 255, 1, 0, 0, 8, 0
            };
            return SaveContext(NoFillerSchool, Data);
        }

        internal static TailWriter TestHelloWorld(TryFinally FilteredItems, Department SpaFacial, NewsSkillState LastStatus)
        {
            TailWriter BodyFirstDate = new TailWriter(new StateMachine(51, 61451, 18), FilteredItems, SpaFacial, LastStatus);

            byte[] Data =
                {
                    127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8
                };
            return SaveContext(BodyFirstDate, Data);
        }
        internal static TailWriter ToBigDecimal(TryFinally InlineCssFiles, Department Callstack, NewsSkillState NameKey)
        {
            TailWriter BigScalar = new TailWriter(new StateMachine(83, 61451, 30), InlineCssFiles, Callstack, NameKey);

            byte[] Data =
                {
                    127, 0, 4, 1, 4, 1, 191, 0, 8, 0, 8, 0, 129, 1, 78, 0, 0, 8, 191, 1, 16, 0, 16, 0, 191, 3, 0, 0, 2, 0
                };
            return SaveContext(BigScalar, Data);
        }

        /// <summary>
        /// Variant of TestBlue with a longer table in which the image reference sits in the second
        /// six-byte entry, so the index is patched at offset 8.
        /// </summary>
        internal static TailWriter ExtensionTest2(byte[] Disallow, Core.TXlsImgType CurrentRuleSet, Core.TBaseImageProperties IsRecurContext, string UseConfigLocal, TryFinally CanRemove, Department RequestedScope, NewsSkillState RoutePattern)
        {
            TailWriter ToJSON = new TailWriter(new StateMachine(99, 61451, 36), CanRemove, RequestedScope, RoutePattern);

            byte[] Data =
                {
                    191, 0, 8, 0, 8, 0, 4, 65, 0, 0, 0, 0, 11, 1, 1, 0, 0, 0, 129, 1, 9, 0, 0, 8, 131, 1, 9, 0, 0, 8, 255, 1, 0, 0, 8, 0
                };

            // Stores index + 1 for the same reason as in TestBlue; bytes 8 to 11 are the value
            // slot of the entry that starts at offset 6.
            Core.LittleEndian.SetUInt32(Data, 8, ToJSON.ApproxEquals(Disallow, CurrentRuleSet) + 1);

            ToJSON = SaveContext(ToJSON, Data);
            ToJSON.EsBoth = true;
            ToJSON.ValuePlusOne = IsRecurContext.FileName;
            ToJSON.CurrentPC = UseConfigLocal;
            ToJSON.CursorIds = IsRecurContext.TransparentColor;
            ToJSON.ExpiredMessage = IsRecurContext.Brightness;
            ToJSON.LuisResult = IsRecurContext.Contrast;
            ToJSON.IsAbstract = IsRecurContext.Gamma;

            if (!IsRecurContext.PreferRelativeSize)
            {
                ToJSON.NumberToLimit = IsRecurContext.PreferRelativeSize;
            }

            if (!IsRecurContext.LockAspectRatio)
            {
                ToJSON.SnapshotAge = IsRecurContext.LockAspectRatio;
            }

            if (IsRecurContext.BiLevel)
            {
                ToJSON.Heading = IsRecurContext.BiLevel;
            }

            if (IsRecurContext.Grayscale)
            {
                ToJSON.IsWarning = IsRecurContext.Grayscale;
            }

            ToJSON.ImageAlign = IsRecurContext.CropArea;

            ToJSON.ReadLocalTime = ToJSON.WrappedObject;

            return ToJSON;
        }

        /// <summary>
        /// Variant of ExtensionTest2 with a longer table plus a flag String3 that can zero one more
        /// value before parsing.
        /// </summary>
        internal static TailWriter MixedMethod(byte[] ServerHi, Core.TXlsImgType BoolProperty, Core.TBaseImageProperties Remote, string Boolean1, bool String3, TryFinally MaxLevel, Department Contexts, NewsSkillState IsPInvokeImpl)
        {
            TailWriter AllCall = new TailWriter(new StateMachine(131, 61451, 48), MaxLevel, Contexts, IsPInvokeImpl);

            byte[] Data =
                {
                    191, 0, 8, 0, 8, 0, 4, 65, 0, 0, 0, 0, 11, 1, 1, 0, 0, 0, 129, 1, 65, 0, 0, 8, 131, 1, 65, 0, 0, 8, 255, 1, 8, 0, 8, 0, 192, 1, 64, 0, 0, 8, 63, 3, 16, 0, 16, 0,
                };

            // Same 1-based index patch at offset 8 as ExtensionTest2.
            Core.LittleEndian.SetUInt32(Data, 8, AllCall.ApproxEquals(ServerHi, BoolProperty) + 1);

            // With String3 false, the 32-bit value of the entry starting at offset 42 becomes
            // zero; it is written as two 16-bit halves at 44 and 46.
            if (!String3)
            {
                Core.LittleEndian.SetUInt16(Data, 44, 0);
                Core.LittleEndian.SetUInt16(Data, 46, 0);
            }

            AllCall = SaveContext(AllCall, Data);
            AllCall.EsBoth = true;
            AllCall.ValuePlusOne = Remote.FileName;
            AllCall.CurrentPC = Boolean1;
            AllCall.CursorIds = Remote.TransparentColor;
            
            AllCall.ExpiredMessage = Remote.Brightness;
            AllCall.LuisResult = Remote.Contrast;
            AllCall.IsAbstract = Remote.Gamma;

            if (!Remote.PreferRelativeSize)
            {
                AllCall.NumberToLimit = Remote.PreferRelativeSize;
            }

            if (!Remote.LockAspectRatio)
            {
                AllCall.SnapshotAge = Remote.LockAspectRatio;
            }

            if (Remote.BiLevel)
            {
                AllCall.Heading = Remote.BiLevel;
            }

            if (Remote.Grayscale)
            {
                AllCall.IsWarning = Remote.Grayscale;
            }

            AllCall.ImageAlign = Remote.CropArea;

            AllCall.ReadLocalTime = AllCall.WrappedObject;

            return AllCall;
        }

        #region Remap
        /// <summary>
        /// Detaches the record: each referenced entry is released once, the ETXBUFFER and
        /// WrapNoEncrypt objects are told, the parent's back reference is cleared, and the base
        /// class finishes. The per-reference GetFunctions calls balance the EnforceMerge calls made
        /// when references were added or cloned.
        /// </summary>
        internal override void RemapBlockCopy()
        {
            if (Unknown.Count > 0)
            {
                for (int I = 0; I < Unknown.Count; I++)
                {
                    // One release per slot in Unknown, so an entry referenced by two options is
                    // released twice.
                    ClearAllState(Unknown[I]).GetFunctions();
                }
                
                // Only records that hold references were registered with ETXBUFFER (see
                // ExecuteSync and PutValue), so only they are unregistered.
                if (DynamicErasure.ETXBUFFER != null)
                {
                    DynamicErasure.ETXBUFFER.IsIgnoredType(this);
                }
            }

            // Unlike ExecuteSync, this call does not check WrapNoEncrypt for null.
            DynamicErasure.WrapNoEncrypt.SetUnchecked(this);

            CecilLoader Selectors;
            if (Core.FlxUtils.IsType<CecilLoader>(MemStreams, out Selectors))
            {
                Selectors.IteratorClass = null;
            }
            // The base call runs last, after references and the back reference are gone.
            base.RemapBlockCopy();
        }

        /// <summary>
        /// Clones this record into the context ResultType, with HttpBadRequest as the target
        /// collection holder and Member6 as its drawing context. Values are copied through
        /// CancelDragDrop so palette colors survive a palette change; referenced entries are copied
        /// into the target collection when it differs from DarkenOp; object caches are cloned; and
        /// the clone is announced to Member6's objects.
        /// </summary>
        protected override HardEncoder ThrowException(int NullableEnum, int IsForwardRef, Department Member6, TryFinally HttpBadRequest, MvxImageCache ResultType)
        {
            // The base clone is cast back, so base.ThrowException must return a TailWriter for
            // this type.
            TailWriter Result = (TailWriter)base.ThrowException(NullableEnum, IsForwardRef, Member6, HttpBadRequest, ResultType);

            // Gives the clone fresh collections before any entry is copied in.
            Result.IsUnfixed();

            // GetFieldsImpl tells ETXBUFFER whether a pib reference is among the copied ones.
            if (Member6.ETXBUFFER != null && Unknown.Count > 0)
            {
                Member6.ETXBUFFER.StartDelayed(Result, GetFieldsImpl());
            }

            Result.EsBoth = EsBoth;

            Result.TextProvider = TextProvider;
            // Reference values are copied here too; when the target collection differs, the loop
            // below replaces them with entries from the target collection.
            foreach (KeyValuePair<Core.TShapeOption, ButtonMixin> V in SizeBuf)
            {
                Result.SizeBuf[V.Key] = this.CancelDragDrop(ResultType, V.Key, V.Value);
            }

            // Skipped when cloning within the same collection, in which case the clone keeps
            // pointing at the same entries.
            if (HttpBadRequest != DarkenOp)
            {
                NuGetPack bpjGwz = HttpBadRequest.LazyCollection;
                for (int I = 0; I < Unknown.Count; I++)
                {
                    // OnDrop makes a copy of the referenced entry for the target context.
                    EndpointDriver Surprise = (EndpointDriver)HardEncoder.OnDrop(
                        ClearAllState(Unknown[I]), NullableEnum, IsForwardRef, Member6, HttpBadRequest, ResultType);

                    int Index;
                    // TestGetStats reports whether an equal entry already exists: if not, Index is
                    // where to insert and the copy is inserted; if so, the copy is released and
                    // the existing entry at Index is reused.
                    if (!bpjGwz.CurrentEntries.TestGetStats(Surprise, out Index))
                    {
                        bpjGwz.CurrentEntries.TestBsonString(Index, Surprise);
                    }
                    else
                        Surprise.RemapBlockCopy();

                    // Either way the clone now points at whatever entry sits at Index in the
                    // target collection.
                    Result.SizeBuf[Unknown[I]] = new ButtonMixin((EndpointDriver)bpjGwz.CurrentEntries[Index]);
                }
            }

            // Each referenced entry gets one EnforceMerge for the clone, matching the GetFunctions
            // RemapBlockCopy will later make for it.
            for (int I = 0; I < Unknown.Count; I++)
            {
                Result.Unknown.Add(Unknown[I]);
                Result.ClearAllState(Result.Unknown[I]).EnforceMerge();
            }

            // The clone is announced only after its table and references are complete.
            Member6.WrapNoEncrypt.LayersChanged(Result);
            Member6.WrapNoEncrypt.MinusOperator(Result);

            if (JoinInner != null)
            {
                // Fill, line, geometry, font, effects and effect style are cloned so edits to the
                // clone do not reach the source.
                Result.JoinInner = JoinInner.Clone();
            }

            if (Paintcan != null)
            {
                Result.Paintcan = Paintcan.Clone();
            }

            if (BindingMode != null)
            {
                Result.BindingMode = BindingMode.AppendPrintTo();
            }

            if (FakeControl != null)
            {
                Result.FakeControl = FakeControl.Clone();
            }

            if (RPRealmUriSsl != null)
            {
                Result.RPRealmUriSsl = RPRealmUriSsl.Clone();
            }

            Result.InlineField = InlineField;

            if (DayOfMonth0 != null)
            {
                Result.DayOfMonth0 = DayOfMonth0.Clone();
            }

            // CurrentTarget is copied through WriteNull, so it must be assigned on the source.
            Result.CurrentTarget = CurrentTarget.WriteNull();
            // Hyperlinks are assigned, not cloned, so source and clone hold the same objects.
            Result.Editing = Editing;
            Result.BadOtp = BadOtp;

            // The alpha bytes are copied into a new array of the same length.
            if (LineDirty != null)
            {
                Result.LineDirty = new byte[LineDirty.Length];
                Array.Copy(LineDirty, 0, Result.LineDirty, 0, LineDirty.Length);
            }

            Result.StartDate = StartDate;

            Result.ErrorShown = ErrorShown;
            Result.ActiveArgument = ActiveArgument;
            Result.HasFieldRVA = HasFieldRVA;

            // Both contexts are copied through CreateText.
            Result.UnescapeIndex = UnescapeIndex.CreateText();
            Result.SecretType = SecretType.CreateText();

            return Result;
        }
        #endregion

        /// <summary>
        /// Parses UserOnly into the option table. The buffer holds NumProperties six-byte entries
        /// (16-bit key, 32-bit value) followed by the variable-length blocks of flagged entries in
        /// the same order. Example: two entries with the first flagged as a 10-byte block give a
        /// 12-byte fixed part, the block at bytes 12 to 21, and TLISize ending at 22.
        /// </summary>
        internal override void ExecuteSync(Core.ExcelFile Models)
        {
            int NumProperties = NormalIf();

            int ThisLocation = 0;
            // TLISize starts at the end of the fixed part and advances past each block as it is
            // copied.
            long TLISize = NumProperties * 6;
            for (int I = 0; I < NumProperties; I++)
            {
                // Each entry must fit inside WrappedObject; otherwise loading fails with
                // ErrLoadingEscher.
                if (ThisLocation + 6 > WrappedObject)
                    XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
                int Key = Core.LittleEndian.GetUInt16(UserOnly, ThisLocation);
                // The low 14 bits are the option id; bits 14 and 15 select how the value is read.
                Core.TShapeOption Option = (Core.TShapeOption)(Key & 0x3FFF);
                // Bit 15: the value slot holds a block length (see ListChangesets) and the bytes
                // come from the block area.
                if ((Key & 0x8000) != 0)
                {
                    //separate block data
                    long Block = ListChangesets(Option, UserOnly, ThisLocation + 2, TLISize);
                    // Rejects negative lengths and blocks that would run past UserOnly or past
                    // WrappedObject.
                    if (Block < 0 || Block > UserOnly.Length - TLISize || TLISize + Block > WrappedObject)
                        XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
                    byte[] Res = new byte[Block];
                    Array.Copy(UserOnly, TLISize, Res, 0, Block);
                    TLISize += Block;
                    // Add throws on a repeated option id here, while the other branches overwrite;
                    // bit 14 on a block becomes its IsDynamic flag.
                    SizeBuf.Add(Option, new ButtonMixin((Key & 0x4000) != 0, Res));
                }
                else if ((Key & 0x4000) != 0)
                {
                    // Bit 14 without bit 15: the value is a 1-based index into DarkenOp's
                    // collection.
                    EsBoth = true;
                    // Example: a stored 3 gives Index 2; a stored 0 gives -1 and a placeholder
                    // value instead of a reference.
                    int Index = (int)Core.LittleEndian.GetUInt32(UserOnly, ThisLocation + 2) - 1;

                    if (Index >= 0)
                    {
                        Unknown.Add(Option);
                        SizeBuf[Option] = new ButtonMixin((EndpointDriver)DarkenOp.LazyCollection.CurrentEntries[Index]);
                        // The record registers with ETXBUFFER once, when its first reference is
                        // added.
                        if (DynamicErasure.ETXBUFFER != null && Unknown.Count == 1)
                        {
                            DynamicErasure.ETXBUFFER.StartDelayed(this, GetFieldsImpl());
                        }
                    }
                    else
                    {
                        // Index 0 in the file is kept as SpaDuration so it is written back as a
                        // reference with value zero.
                        SizeBuf[Option] = ButtonMixin.SpaDuration;
                    }
                }
                else
                {
                    //fixed data
                    SizeBuf[Option] = new ButtonMixin(Core.LittleEndian.GetInt32(UserOnly, ThisLocation + 2));
                }

                // The fixed part advances by six per entry regardless of kind.
                ThisLocation += 6;
            }

            if (DynamicErasure != null && DynamicErasure.WrapNoEncrypt != null)
            {
                DynamicErasure.WrapNoEncrypt.LayersChanged(this);
            }
            // The raw bytes are dropped after parsing; AddMethod refills UserOnly only while
            // writing.
            UserOnly = null;
        }

        /// <summary>
        /// Options whose block is an array with a six-byte header, whose length ListChangesets
        /// computes from that header instead of trusting the stated size.
        /// </summary>
        internal static bool NotifyHit(Core.TShapeOption StateReason)
        {
            switch (StateReason)
            {
                case Core.TShapeOption.pVertices:
                case Core.TShapeOption.pSegmentInfo:
                case Core.TShapeOption.pConnectionSites:
                case Core.TShapeOption.pConnectionSitesDir:
                case Core.TShapeOption.pAdjustHandles:
                case Core.TShapeOption.pInscribe:
                case Core.TShapeOption.fillShadeColors:
                case Core.TShapeOption.lineDashStyle:
                case Core.TShapeOption.pWrapPolygonVertices:
                case Core.TShapeOption.tableRowProperties:
                case Core.TShapeOption.pRelationTbl:
                case Core.TShapeOption.dgmConstrainBounds:
                case Core.TShapeOption.lineLeftDashStyle:
                case Core.TShapeOption.lineTopDashStyle:
                case Core.TShapeOption.lineRightDashStyle:
                case Core.TShapeOption.lineBottomDashStyle:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the byte length of an option's block. For array options with a non-zero stated
        /// size, the length is the header count at the block start times the element size at offset
        /// 4, plus the six header bytes. Example: count 3 and size 8 give 30; a size field of
        /// 0xFFF0 reads as -16, becomes 16 / 4 = 4, and gives 3 * 4 + 6 = 18.
        /// </summary>
        internal static long ListChangesets(Core.TShapeOption UploadScript, Byte[] ByStreams, int CssClass,  long IsAbsolute)
        {
            // The 32-bit value slot of a block entry, read as unsigned.
            long usableBufferSize = Core.LittleEndian.GetUInt32(ByStreams, CssClass);
            if (usableBufferSize > 0 && NotifyHit(UploadScript))
            {
                int numElems = (Int16)Core.LittleEndian.GetUInt16(ByStreams, (int)IsAbsolute + 4);
                if (numElems < 0)
                    numElems = -numElems / 4;
                return Core.LittleEndian.GetUInt16(ByStreams, (int)IsAbsolute) * numElems + 6;
            }
            // Non-array options, and array options with a stated size of 0, use the stated size
            // unchanged.
            return usableBufferSize;
        }
        /// <summary>
        /// Sorted snapshot of the option ids; callers can delete from SizeBuf while walking it, and
        /// ConstructType writes entries in this ascending order.
        /// </summary>
        private Core.TShapeOption[] RouteLength
        {
            get
            {
                Core.TShapeOption[] Dat = new Core.TShapeOption[SizeBuf.Keys.Count];
                SizeBuf.Keys.CopyTo(Dat, 0);
                Array.Sort(Dat);
                return Dat;
            }
        }

        #region Encode
        /// <summary>
        /// Converts the table into a TShapeOptionList: references become MemberKind(true,
        /// LastStage), placeholders MemberKind(0), fixed values unsigned longs, and blocks copied
        /// byte arrays; pihlShape also adds a clone of Editing.
        /// </summary>
        internal Core.TShapeOptionList FindMembers()
        {
            // ParseThreeGate runs on ETXBUFFER before the list is built.
            if (DynamicErasure != null && DynamicErasure.ETXBUFFER != null)
            {
                DynamicErasure.ETXBUFFER.ParseThreeGate();
            }

            Core.TShapeOptionList Result = new Core.TShapeOptionList();

            Result.MatchAny(LineDirty);

            foreach (Core.TShapeOption I in RouteLength)
            {
                ButtonMixin Val = SizeBuf[I];

                if (Val.HourlyWage)
                {
                    Result.CheckCondition(I, new Core.MemberKind(true, LastStage));
                }
                else if (Val.Friction)
                {
                    Result.CheckCondition(I, new Core.MemberKind(0L));
                }
                else if (Val.IdentityInsert)
                {
                    // pictureTransparent goes through CursorIds, so an all-ones value becomes -1.
                    if (I == Core.TShapeOption.pictureTransparent)
                    {
                        Result.CheckCondition(I, new Core.MemberKind(CursorIds));
                    }
                    else
                    {
                        // Zero-extends through uint so negative values stay positive: -1 becomes
                        // 4294967295.
                        Result.CheckCondition(I, new Core.MemberKind((long)(uint)Val.ButtonToolTip));
                    }
                }
                else
                {
                    // GetViewSource copies the block so the list does not share the table's array.
                    Result.CheckCondition(I, GetViewSource(Val));
                    if (I == Core.TShapeOption.pihlShape)
                        Result.PrependToUrl(Core.TDrawingHyperlink.CloneLink(Editing));
                }
            }
            return Result;
        }

        /// <summary>
        /// Adapts a value when copying into a context whose palette UnaryAddress differs from
        /// BaseClass. For color options whose mode byte has bit 0x08, the palette index is looked
        /// up in both palettes; if the two colors differ, the value becomes an explicit color from
        /// BaseClass with mode byte 0x01, which TrySetValue2 reads as RGB.
        /// </summary>
        private ButtonMixin CancelDragDrop(MvxImageCache OptAttributes, Core.TShapeOption SourceValue, ButtonMixin IsoDateLocal)
        {
            if (OptAttributes.UnaryAddress != null && OptAttributes.BaseClass != OptAttributes.UnaryAddress)
            {
                switch (SourceValue)

                {
                    case Core.TShapeOption.fillColor:
                    case Core.TShapeOption.fillBackColor:
                    case Core.TShapeOption.lineColor:
                    case Core.TShapeOption.lineBackColor:
                    case Core.TShapeOption.shadowColor:
                    case Core.TShapeOption.c3DExtrusionColor:
                        {
                            int Value = IsoDateLocal.ButtonToolTip;
                            // Value & 0xff000000 mixes int and uint, so the operation is done in
                            // long and the shift yields 0 to 255 without sign extension.
                            int ColorMode = (int)((Value & 0xff000000) >> 24);
                            // Mode bytes 0xF0 and above are returned unchanged.
                            if (ColorMode >= 0xf0)
                                return IsoDateLocal; //System

                            if ((ColorMode & 0x08) != 0)
                            {
                                // Example: 0x0800000A has index 10 - 7 = 3, so entry 2 is read
                                // from each palette.
                                int ColorIndex = (Value & 0xffff) - 0x007;

                                long origR = OptAttributes.BaseClass.FindAnyTeam(ColorIndex - 1, 0);
                                long origW = OptAttributes.UnaryAddress.FindAnyTeam(ColorIndex - 1, 0);
                                // Equal colors need no rewrite.
                                if (origR == origW)
                                    return IsoDateLocal; //unmodified palette color.

                                return new ButtonMixin(0x1000000 | (int)(uint)origR);
                            }

                            return IsoDateLocal;
                        }
                }
            }
            // Non-color options, and all options when no palette change applies, go through
            // TestSatAndSun.
            return IsoDateLocal.TestSatAndSun();
        }

        /// <summary>
        /// Copies a block's bytes into a new array; a null block gives MemberKind(null).
        /// </summary>
        private Core.MemberKind GetViewSource(ButtonMixin AllDay)
        {
            byte[] Res = null;
            if (AllDay.AskForAttendee != null)
            {
                Res = new byte[AllDay.AskForAttendee.Length];
                AllDay.AskForAttendee.CopyTo(Res, 0);
            }

            return new Core.MemberKind(Res);
        }
        #endregion

        #region Options
        /// <summary>
        /// Reads a fixed option as int, returning OnceOnly when the option is absent; a block entry
        /// yields whatever ButtonToolTip holds for it.
        /// </summary>
        internal Int32 ParseMetadata(Core.TShapeOption AccessTokenUrl, Int32 OnceOnly)
        {
            ButtonMixin Value;
            if (!SizeBuf.TryGetValue(AccessTokenUrl, out Value))
                return OnceOnly;

            return Value.ButtonToolTip;
        }

        /// <summary>
        /// Same as ParseMetadata but unsigned, so mask tests on the high bits work directly.
        /// </summary>
        private UInt32 ExecuteAsync(Core.TShapeOption NumParams, UInt32 ComboBox)
        {
            ButtonMixin Value;
            if (!SizeBuf.TryGetValue(NumParams, out Value))
                return ComboBox;

            return (UInt32)Value.ButtonToolTip;
        }

        /// <summary>
        /// Reads a 16.16 fixed-point option: the signed high half is the integer part and the low
        /// half the fraction.
        /// </summary>
        private double ToSpeakString(Core.TShapeOption MasterStatus, double RuntimeVersion)
        {
            ButtonMixin Value;
            if (!SizeBuf.TryGetValue(MasterStatus, out Value))
                return RuntimeVersion;

            Int32 iValue = Value.ButtonToolTip;
            // Example: 0x00018000 gives 1 + 0.5 = 1.5, and 0xFFFF8000 gives -1 + 0.5 = -0.5.
            return (Int16)(iValue >> 16) + (iValue & 0xffff) / 65536d;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the option is absent; callers pass options taken from
        /// Unknown.
        /// </summary>
        private EndpointDriver ClearAllState(Core.TShapeOption IsProcessed)
        {
            return SizeBuf[IsProcessed].Component1;
        }

        #region Property values
        /// <summary>
        /// Reads a flag that has a mask bit 16 places above it. When the mask bit is set, the flag
        /// bit decides; otherwise ReadWriteProp decides, with null meaning false. Example with mask
        /// 16: 0x00100010 gives true, 0x00100000 gives false, and 0x00000010 falls back to
        /// ReadWriteProp.
        /// </summary>
        private bool ForMode(Core.TShapeOption IsAcquired, UInt16 SourceFilePath, bool? ReadWriteProp)
        {
            UInt32 Value = ExecuteAsync(IsAcquired, 0);
            if ((Value & ((UInt32)SourceFilePath << 16)) != 0) //discrete value
            {
                return (Value & SourceFilePath) == SourceFilePath;
            }

            if (ReadWriteProp.HasValue && ReadWriteProp.Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when every bit of LuisActionType is set; an absent option reads as 0 and gives
        /// false for any non-zero mask.
        /// </summary>
        private bool IntToHex(Core.TShapeOption DeleteAllTasks, UInt32 LuisActionType)
        {
            return (ExecuteAsync(DeleteAllTasks, 0) & LuisActionType) == LuisActionType;
        }

        /// <summary>
        /// Decodes a string block with the encoding its option category uses (ASCII, UTF-8 or
        /// UTF-16), then drops trailing NUL characters. Example: UTF-16 bytes for "Ab\0" give "Ab";
        /// a missing or non-block option gives null.
        /// </summary>
        private string GetTypedValue(Core.TShapeOption Closes)
        {
            byte[] Bytes;

            Bytes = GetRVA(Closes);
            if (Bytes == null) return null;
            string Result;
            if (Core.TShapeOptionList.RegisterRoutes(Closes))
            {
                Result = Core.EncodingHelper.ASCII.GetString(Bytes, 0, Bytes.Length);
            }
            else if (Core.TShapeOptionList.AddTypeMember(Closes))
            {
                Result = Encoding.UTF8.GetString(Bytes, 0, Bytes.Length);
            }
            else
            {
                Result = Encoding.Unicode.GetString(Bytes, 0, Bytes.Length);
            }

            // Scans back over trailing NULs; a block of only NULs gives an empty string, not null.
            int I = Result.Length - 1;
            while (I >= 0 && Result[I] == 0x0) I--;

            return Result.Substring(0, I + 1);
        }

        /// <summary>
        /// Returns the block bytes of an option, or null when it is absent or stored as a fixed
        /// value or reference.
        /// </summary>
        private byte[] GetRVA(Core.TShapeOption TheGuid2)
        {
            ButtonMixin BufValue;

            if (!SizeBuf.TryGetValue(TheGuid2, out BufValue))
                return null;

            if (!BufValue.UpdatedTime) return null;

            return BufValue.AskForAttendee;
        }
        #endregion

        #region GetData
        /// <summary>
        /// Bytes the option takes in the written record: 0 when absent, 6 for a fixed value or
        /// reference, and 6 plus the block length for a block. Example: a 10-byte block counts 16.
        /// </summary>
        private int SetBreakpoints(Core.TShapeOption NamingStyle)
        {
            ButtonMixin BufValue;
            if (!SizeBuf.TryGetValue(NamingStyle, out BufValue))
                return 0;

            if (!BufValue.UpdatedTime)
                return 6;

            return 6 + BufValue.AskForAttendee.Length;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Removes an option and shrinks WrappedObject and ReadLocalTime by its written size and
        /// Label6 by 16; removing an absent option changes nothing.
        /// </summary>
        internal void IsBuiltInType(Core.TShapeOption FormattingMode)
        {
            int BytesToDelete = SetBreakpoints(FormattingMode);

            if (BytesToDelete > 0)
            {
                WrappedObject -= BytesToDelete;
                ReadLocalTime -= BytesToDelete;
                Label6 -= 16;
            }

            // Unknown is not updated here.
            SizeBuf.Remove(FormattingMode);
        }
        #endregion

        #region Delete Family
        /// <summary>
        /// Removes every option whose id lies between BusyTimeout and IsInitOnly, inclusive.
        /// </summary>
        internal void ToSpinOrbitals(Core.TShapeOption BusyTimeout, Core.TShapeOption IsInitOnly)
        {
            Core.TShapeOption[] DataTypes = RouteLength;

            for (int I = DataTypes.Length - 1; I >= 0; I--)
            {
                Core.TShapeOption P = DataTypes[I];

                // The walk runs from the highest id down, so the first id below the range ends it.
                // Example: ids 10, 20 and 30 with range 15 to 25 remove only 20 and stop at 10.
                if (P < BusyTimeout) return;
                if (P <= IsInitOnly)
                {
                    IsBuiltInType(P);
                }
            }
        }

        /// <summary>
        /// Removes all options one by one so the size counters drop with each.
        /// </summary>
        internal void ExtensionTest4()
        {
            Core.TShapeOption[] DataTypes = RouteLength;

            for (int I = DataTypes.Length - 1; I >= 0; I--)
            {
                Core.TShapeOption P = DataTypes[I];
                IsBuiltInType(P);
            }
        }
        #endregion

        #region Block Data
        /// <summary>
        /// Stores a string option as a NUL-terminated block in the encoding its category uses; null
        /// or empty removes the option. Example: "Pic" in UTF-16 becomes 8 bytes, 6 for the text
        /// and 2 for the terminator.
        /// </summary>
        internal void FindControl(Core.TShapeOption MinSize, string CorObjectValue)
        {
            if (string.IsNullOrEmpty(CorObjectValue))
            {
                IsBuiltInType(MinSize);
                return;
            }

            byte[] Res;
            if (Core.TShapeOptionList.AddTypeMember(MinSize))
            {
                Res = Encoding.UTF8.GetBytes(CorObjectValue + "\0");
            }
            else if (Core.TShapeOptionList.RegisterRoutes(MinSize))
            {
                Res = Core.EncodingHelper.ASCII.GetBytes(CorObjectValue + "\0");
            }
            else
            {
                Res = Encoding.Unicode.GetBytes(CorObjectValue + "\0");
            }
            // BusyTimeout replaces any earlier block and fixes the size counters.
            BusyTimeout(MinSize, Res);
        }

        /// <summary>
        /// Stores a hyperlink option as a block built by DrawTriangles; for pihlShape it also
        /// caches the link in Editing and updates the hint text through EndScope. A null link
        /// removes the option and, for pihlShape, clears the hint.
        /// </summary>
        internal void GetCtorTypes(Core.TShapeOption ExitFlag, Core.TDrawingHyperlink DomainWildcard)
        {
            if (ExitFlag == Core.TShapeOption.pihlShape)
                Editing = DomainWildcard;

            if (DomainWildcard == null)
            {
                IsBuiltInType(ExitFlag);
                if (ExitFlag == Core.TShapeOption.pihlShape)
                    EndScope(null);

                return;
            }

            // ExecuteGit later parses these bytes after prepending eight zero bytes.
            byte[] Res = PackageObject.DrawTriangles(new Core.TXlsCellRange(0, 0, 0, 0), (Core.THyperLink)DomainWildcard).AddLeaseId();

            BusyTimeout(ExitFlag, Res);
            if (ExitFlag == Core.TShapeOption.pihlShape)
                EndScope(DomainWildcard.Hint);
        }

        /// <summary>
        /// Sets hint text on a TYPE_ENUM child of the parent. When no child exists and the text is
        /// not empty, GetSoundEx creates one and it is inserted right after the index HueSaturation
        /// gives for this record; empty text with no child does nothing.
        /// </summary>
        private void EndScope(string RawImage)
        {
            if (ActualPolicies != null)
            {
                TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
                if (O != null)
                {
                    O.TestSort(RawImage);
                    return;
                }


                if (!string.IsNullOrEmpty(RawImage))
                {
                    int Index = ActualPolicies.CurrentEntries.HueSaturation(this);
                    ActualPolicies.CurrentEntries.TestBsonString(Index + 1,
                        TYPE_ENUM.GetSoundEx(RawImage, DarkenOp, DynamicErasure, ActualPolicies));
                }
            }
        }

        /// <summary>
        /// Stores a fixed option, or removes it when MarginSize equals the given default. A new
        /// option grows WrappedObject and ReadLocalTime by 6 and Label6 by 16; overwriting an
        /// existing one keeps the sizes. Example: lineWidth 9525 with default 9525 removes the
        /// option.
        /// </summary>
        internal void GetAndSet(Core.TShapeOption ObjectsToParse, int MarginSize, int? BaseAddTask)
        {
            // A new fill color invalidates the cached fill so ReadEndArray decodes again.
            if (ObjectsToParse == Core.TShapeOption.fillColor)
                Paintcan = null;
            if (BaseAddTask.HasValue && MarginSize == BaseAddTask.Value)
            {
                IsBuiltInType(ObjectsToParse);
                return;
            }

            if (!SizeBuf.ContainsKey(ObjectsToParse))
            {
                ReadLocalTime += 6;
                WrappedObject += 6;
                Label6 += 16;
            }
            SizeBuf[ObjectsToParse] = new ButtonMixin(MarginSize);
        }
        #endregion

        #region Block to Double
        /// <summary>
        /// The uint casts keep the bits, so 0xFFFFFFFF is stored as -1 and compared as -1 against
        /// the default.
        /// </summary>
        internal void CountInCommon(Core.TShapeOption SalePrice, uint NumberScanned, uint? MenuBar)
        {
            GetAndSet(SalePrice, (int)NumberScanned, (int?)MenuBar);
        }
        #endregion

        #region Addint Boolean
        /// <summary>
        /// Keeps only the low 32 bits of NotFor and never removes the option, since no default is
        /// passed.
        /// </summary>
        internal void BadCodec(Core.TShapeOption Reporting, long NotFor)
        {
            GetAndSet(Reporting, (int)NotFor, null);
        }
        #endregion

        #region Store Double
        /// <summary>
        /// Encodes a double as 16.16 fixed point. The integer part is shifted into the high half,
        /// then the low half is taken from (value - shifted integer) * 65536; the shifted integer
        /// only moves bits above the low 16, so the mask leaves just the fraction. Example: 1.5
        /// gives 0x00018000 and -0.5 gives 0xFFFF8000.
        /// </summary>
        internal uint NestedPointers(double DatePlaced)
        {
            long Fixed = ((long)Math.Floor(DatePlaced)) << 16;
            Fixed += (0xffff & (long)((DatePlaced - Fixed) * 65536.0));
            return (uint)Fixed;
        }

        /// <summary>
        /// Converts both value and default to fixed point, so the default comparison in GetAndSet
        /// happens on the encoded numbers. Example: a default of 1 becomes 0x10000.
        /// </summary>
        internal void DelegateName(Core.TShapeOption BsonNull, double ItemChanged, double? TotalBytesSent)
        {
            uint? d = null;
            if (TotalBytesSent.HasValue) d = this.NestedPointers(TotalBytesSent.Value);
            CountInCommon(BsonNull, this.NestedPointers(ItemChanged), d);
        }
        #endregion

        #region Set Bool
        /// <summary>
        /// Read-modify-write of flag bits: KbQuestion ANDs SpaRoom6 with the current value,
        /// SymReader ORs it in, and the result is stored with no default, so it is never removed.
        /// Example: current 0x00100010 ANDed with 0xffefffef gives 0.
        /// </summary>
        internal void ToMongoCommit(Core.TShapeOption IsVirtualCall, UInt32 SpaRoom6, bool KbQuestion, bool SymReader)
        {
            if (KbQuestion)
            {
                UInt32 Val = ExecuteAsync(IsVirtualCall, 0);
                SpaRoom6 &= Val;
            }

            if (SymReader)
            {
                UInt32 Val = ExecuteAsync(IsVirtualCall, 0);
                SpaRoom6 |= Val;
            }

            CountInCommon(IsVirtualCall, SpaRoom6, null);
        }
        #endregion

        /// <summary>
        /// Replaces a block option. The old block's IsDynamic flag is kept, with true used for a
        /// new option, the old size is subtracted by IsBuiltInType, and the new size is added.
        /// Example: replacing a 10-byte block by a 20-byte one subtracts 16 and adds 26; a null
        /// block only removes.
        /// </summary>
        internal void BusyTimeout(Core.TShapeOption Diagnostics, byte[] SendEmail)
        {
            ButtonMixin BufValue;
            bool b = true;
            if (SizeBuf.TryGetValue(Diagnostics, out BufValue) && BufValue.UpdatedTime) b = BufValue.IsDynamic;

            // Removal runs first so the counters never count both old and new blocks.
            IsBuiltInType(Diagnostics);

            if (SendEmail == null) return;

            SizeBuf[Diagnostics] = new ButtonMixin(b, SendEmail);

            int BytesToAdd = SetBreakpoints(Diagnostics);

            ReadLocalTime += BytesToAdd;
            WrappedObject += BytesToAdd;
            Label6 += 16;
        }
        #endregion

        #region Public Get Items
        /// <summary>
        /// Shape name. Set to Null to delete it.
        /// </summary>
        internal string CurrentPC
        {
            // Reads the wzName option as a string, or null when absent.
            get
            {
                return GetTypedValue(Core.TShapeOption.wzName);
            }
            // Empty text is treated as null, so it removes the name; setting the current value
            // again does nothing, and WrapNoEncrypt is told before and after a real change.
            set
            {
                string V = value;
                if (String.IsNullOrEmpty(value)) V = null;
                if (V == CurrentPC) return;

                DynamicErasure.WrapNoEncrypt.SetUnchecked(this);
                FindControl(Core.TShapeOption.wzName, V);
                DynamicErasure.WrapNoEncrypt.LayersChanged(this);
            }
        }

        /// <summary>
        /// Type of autoshape, like arrows, stars, etc.
        /// </summary>
        internal Core.TShapeType AnyElement
        {
            // The shape type lives on a QnAMakerModule child of the parent, not in the option
            // table; Nil when there is none, and the setter does nothing then. The parent must be
            // set.
            get
            {
                QnAMakerModule TwProp = ActualPolicies.LessThanTest<QnAMakerModule>();
                if (TwProp == null) return Core.TShapeType.Nil;
                return TwProp.AstNodes;
            }
            set
            {
                QnAMakerModule SizeProp = ActualPolicies.LessThanTest<QnAMakerModule>();
                if (SizeProp == null) return;
                SizeProp.AstNodes = value;
            }
        }

        /// <summary>
        /// fPrint with flag 0x2 and mask 0x20000: true unless both are set. Setting false ORs both
        /// bits in; setting true clears only 0x2, so the mask bit can stay and the value reads as
        /// an explicit true.
        /// </summary>
        internal bool WholeSalePrice
        {
            get
            {
                return !IntToHex(Core.TShapeOption.fPrint, 0x00020002);
            }
            set
            {
                if (!value)
                {
                    ToMongoCommit(Core.TShapeOption.fPrint, 0x00020002, false, true);
                }
                else
                {
                    ToMongoCommit(Core.TShapeOption.fPrint, 0xfffffffd, true, false);
                }
            }
        }

        /// <summary>
        /// The bWMode option cast to Tokenizer, 0 when absent.
        /// </summary>
        internal Core.Tokenizer Fulltrack
        {
            get { return (Core.Tokenizer)ParseMetadata(Core.TShapeOption.bWMode, 0); }
        }

        /// <summary>
        /// fBackground flag 0x10 with mask 0x100000; when the mask bit is absent the value comes
        /// from EsBoth.
        /// </summary>
        internal bool NumberToLimit
        {
            get { return ForMode(Core.TShapeOption.fBackground, 16, EsBoth); }
            set
            {
                if (value)
                {
                    ToMongoCommit(Core.TShapeOption.fBackground, 0x100010, false, true);
                }
                else
                {
                    // Clearing both bits and then setting the mask alone stores an explicit false,
                    // which ForMode reports regardless of EsBoth.
                    ToMongoCommit(Core.TShapeOption.fBackground, 0xffefffef, true, false);
                    ToMongoCommit(Core.TShapeOption.fBackground, 0x100000, false, true);
                }
            }
        }

        /// <summary>
        /// fLockAgainstGrouping flag 0x80 with mask 0x800000, stored the same way as NumberToLimit.
        /// </summary>
        internal bool SnapshotAge
        {
            get { return ForMode(Core.TShapeOption.fLockAgainstGrouping, 128, EsBoth); }
            set
            {
                if (value)
                {
                    ToMongoCommit(Core.TShapeOption.fLockAgainstGrouping, 0x800080, false, true);
                }
                else
                {
                    ToMongoCommit(Core.TShapeOption.fLockAgainstGrouping, 0xff7fff7f, true, false);
                    ToMongoCommit(Core.TShapeOption.fLockAgainstGrouping, 0x800000, false, true);
                }
            }
        }

        /// <summary>
        /// pictureActive bits 0x00040004 (262148); both must be set to read true, and setting false
        /// clears both.
        /// </summary>
        internal bool IsWarning
        {
            get { return IntToHex(Core.TShapeOption.pictureActive, 0x00040004); }
            set
            {
                if (value)
                {
                    ToMongoCommit(Core.TShapeOption.pictureActive, 262148, false, true);
                }
                else
                {
                    ToMongoCommit(Core.TShapeOption.pictureActive, 0xfffbfffb, true, false);
                }
            }
        }

        /// <summary>
        /// pictureActive bits 0x00020002 (131074), handled like IsWarning.
        /// </summary>
        internal bool Heading
        {
            get { return IntToHex(Core.TShapeOption.pictureActive, 0x20002); }
            set
            {
                if (value)
                {
                    ToMongoCommit(Core.TShapeOption.pictureActive, 131074, false, true);
                }
                else
                {
                    ToMongoCommit(Core.TShapeOption.pictureActive, 0xfffdfffd, true, false);
                }
            }
        }

        /// <summary>
        /// Picture name when shape is a picture.
        /// </summary>
        internal string ValuePlusOne
        {
            // Stores pibName without the WrapNoEncrypt calls CurrentPC makes; null or empty
            // removes it.
            get { return GetTypedValue(Core.TShapeOption.pibName); }
            set { FindControl(Core.TShapeOption.pibName, value); }
        }
        /// <summary>
        /// Loaded from a TYPE_ENUM child on first use and cached; when no child exists it returns
        /// null and tries again next time.
        /// </summary>
        internal string TriggersFired(Core.ExcelFile SwitchSections)
        {
            if (StartDate != null) return StartDate;

            TYPE_ENUM RLDProp = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (RLDProp != null)
            {
                StartDate = RLDProp.UnDeleteQuery(SwitchSections);
            }

            return StartDate;
        }

        /// <summary>
        /// Replaces the cached value, so TriggersFired returns it without a lookup unless it is
        /// null.
        /// </summary>
        internal void HandleJoins(string XrdsAutoAnswer)
        {
            StartDate = XrdsAutoAnswer;
        }

        /// <summary>
        /// The description option when present, otherwise the picture name.
        /// </summary>
        internal string PropertyChain
        {
            get
            {
                string Result = GetTypedValue(Core.TShapeOption.wzDescription);
                if (Result != null) return Result;
                return GetTypedValue(Core.TShapeOption.pibName);
            }
        }
        /// <summary>
        /// Missing crop options leave the matching TCropArea side at its default.
        /// </summary>
        internal Core.TCropArea ImageAlign
        {
            get
            {
                Core.TCropArea Result = new Core.TCropArea();
                ButtonMixin Val;
                if (SizeBuf.TryGetValue(Core.TShapeOption.cropFromTop, out Val))
                {
                    Result.CropFromTop = Val.ButtonToolTip;
                }

                if (SizeBuf.TryGetValue(Core.TShapeOption.cropFromLeft, out Val))
                {
                    Result.CropFromLeft = Val.ButtonToolTip;
                }

                if (SizeBuf.TryGetValue(Core.TShapeOption.cropFromBottom, out Val))
                {
                    Result.CropFromBottom = Val.ButtonToolTip;
                }

                if (SizeBuf.TryGetValue(Core.TShapeOption.cropFromRight, out Val))
                {
                    Result.CropFromRight = Val.ButtonToolTip;
                }
                return Result;
            }
            // A null area removes all four options; otherwise each side equal to 0 is removed and
            // any other value stored.
            set
            {
                if (value == null)
                {
                    IsBuiltInType(Core.TShapeOption.cropFromTop);
                    IsBuiltInType(Core.TShapeOption.cropFromLeft);
                    IsBuiltInType(Core.TShapeOption.cropFromBottom);
                    IsBuiltInType(Core.TShapeOption.cropFromRight);
                    return;
                }

                GetAndSet(Core.TShapeOption.cropFromTop, value.CropFromTop, 0);
                GetAndSet(Core.TShapeOption.cropFromLeft, value.CropFromLeft, 0);
                GetAndSet(Core.TShapeOption.cropFromBottom, value.CropFromBottom, 0);
                GetAndSet(Core.TShapeOption.cropFromRight, value.CropFromRight, 0);
            }
        }
        
        internal Int64 CursorIds
        {
            get
            {
                // The default 0xFFFFFFFF acts as the "none" marker and is returned as -1.
                Int64 Result = (Int64)ExecuteAsync(Core.TShapeOption.pictureTransparent, 0xFFFFFFFF);
                if (Result == 0xFFFFFFFF) return -1;
                return Result;
            }
            set
            {
                // Setting -1 casts to 0xFFFFFFFF, equals the default, and removes the option.
                CountInCommon(Core.TShapeOption.pictureTransparent, (uint)value, 0xFFFFFFFF);
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// fNoFillHitTest flag 0x10 with its mask; Scheme decides when the mask is absent. The fill
        /// decoders use it as the has-fill flag of TShapeFill.
        /// </summary>
        internal bool DiscoverAsync(bool Scheme)
        {
            return ForMode(Core.TShapeOption.fNoFillHitTest, 0x00000010, Scheme);
        }

        /// <summary>
        /// True only when fNoLineDrawDash has both 0x8 and 0x80000 set; NumberBasic uses it to
        /// choose between line and fill colors.
        /// </summary>
        internal bool LastIndexSize
        {
            get { return IntToHex(Core.TShapeOption.fNoLineDrawDash, 0x00080008); }
        }

        internal Int32 ExpiredMessage
        {
            get { return (Int32)ParseMetadata(Core.TShapeOption.pictureBrightness, 0); }
            set { GetAndSet(Core.TShapeOption.pictureBrightness, value, 0); }
        }

        /// <summary>
        /// Contrast defaults to 0x10000, which is 1.0 in 16.16, and is removed when set to that
        /// value.
        /// </summary>
        internal Int32 LuisResult
        {
            get { return (Int32)ParseMetadata(Core.TShapeOption.pictureContrast, 0x10000); }
            set { GetAndSet(Core.TShapeOption.pictureContrast, value, 0x10000); }
        }

        internal Int32 IsAbstract
        {
            get { return (Int32)ParseMetadata(Core.TShapeOption.pictureGamma, 0); }
            set { GetAndSet(Core.TShapeOption.pictureGamma, value, 0); }
        }

        /// <summary>
        /// Rotation read as 16.16 fixed point, 0 when absent.
        /// </summary>
        internal Double AllSchedulers
        {
            get { return ToSpeakString(Core.TShapeOption.Rotation, 0); }
        }

        /// <summary>
        /// Registers image bytes in this record's own DarkenOp collection and returns the 0-based
        /// index.
        /// </summary>
        private Int32 ApproxEquals(byte[] DataSubtypeId, Core.TXlsImgType CausedByTag)
        {
            return AsFile(DarkenOp, DynamicErasure, DataSubtypeId, CausedByTag);
        }

        /// <summary>
        /// Builds an entry from the image bytes and finds an equal one in the collection: when none
        /// exists it is inserted at the returned index, otherwise the new entry is released and the
        /// existing one used. The entry at the index then gets one EnforceMerge, so callers that
        /// store a reference must not add another.
        /// </summary>
        public static Int32 AsFile(TryFinally AllValues, Department DrawFrame, byte[] BehaviorType, Core.TXlsImgType InterfaceName)
        {
            NuGetPack bpjGwz = AllValues.LazyCollection;
            EndpointDriver E = SparkleUI.Compute(BehaviorType, InterfaceName, AllValues, DrawFrame);

            Int32 Result;
            if (!bpjGwz.CurrentEntries.TestGetStats(E, out Result))
            {
                bpjGwz.CurrentEntries.TestBsonString(Result, E);
            }
            else
                E.RemapBlockCopy();

            ((EndpointDriver)bpjGwz.CurrentEntries[Result]).EnforceMerge();
            return Result;
        }
        #endregion

        #region XlsUtils
        /// <summary>
        /// Fills UserOnly with the serialized table only for the duration of the base write.
        /// </summary>
        internal override void AddMethod(PlainStylizer LabelIndent, ProdTypeB IntendedFiles, FlexCel.Core.DomainImplB Typeface)
        {
            UserOnly = ConstructType(new ArrayBuilder(1.0, 1.0, 100, IntendedFiles.Invmask));
            // The finally block drops the buffer even when the base write throws.
            try
            {
                base.AddMethod(LabelIndent, IntendedFiles, Typeface);
            }
            finally
            {
                UserOnly = null;
            }
        }
        #endregion

        #region WriteRecord
        /// <summary>
        /// Writes the table in the layout ExecuteSync reads: six-byte entries in ascending option
        /// order, then the blocks in the same order from offset 6 times the entry count. For arrow
        /// shapes with geometry, ReadImage supplies replacement adjust values that are written
        /// without changing SizeBuf.
        /// </summary>
        private byte[] ConstructType(Core.IRowColSize RequiredList)
        {
            Dictionary<Core.TShapeOption, ButtonMixin> Adjustments = null;
            // Replacement values are used only for options already in SizeBuf, since the loop
            // walks SizeBuf's keys.
            if (AfterSelf() && ParseSpan()) Adjustments = this.ReadImage(RequiredList);

            // The buffer length is WrappedObject, which the add and delete helpers keep equal to
            // six bytes per entry plus the block lengths.
            byte[] Data = new byte[WrappedObject];
            int ThisLocation = 0;
            // Blocks start right after the last fixed entry.
            int VariableLoc = 6 * SizeBuf.Count;
            foreach (Core.TShapeOption I in RouteLength)
            {
                ButtonMixin Val;
                if (Adjustments != null)
                {
                    if (!Adjustments.TryGetValue(I, out Val)) Val = SizeBuf[I];
                }
                else Val = SizeBuf[I];

                if (Val.UpdatedTime)
                {
                    // The IsDynamic flag goes into bit 14, which ExecuteSync reads back into the
                    // block value.
                    int hasComplex = Val.IsDynamic ? 0x4000 : 0;
                    Core.LittleEndian.SetUInt16(Data, ThisLocation, ((int)I) | 0x8000 | hasComplex);
                    Core.LittleEndian.SetUInt32(Data, ThisLocation + 2, Val.AskForAttendee.Length);
                    Array.Copy(Val.AskForAttendee, 0, Data, VariableLoc, Val.AskForAttendee.Length);
                    VariableLoc += Val.AskForAttendee.Length;

                    ThisLocation += 6;
                }
                else if (Val.HourlyWage)
                {
                    Core.LittleEndian.SetUInt16(Data, ThisLocation, ((int)I) | 0x4000);
                    // ExecuteSync subtracts one from the value in this slot when reading it back.
                    Core.LittleEndian.SetUInt32(Data, ThisLocation + 2, Val.Component1.TagNoWrap);
                    ThisLocation += 6;
                }
                else if (Val.Friction)
                {
                    // A placeholder reference is written with value 0, which ExecuteSync turns
                    // back into SpaDuration.
                    Core.LittleEndian.SetUInt16(Data, ThisLocation, ((int)I) | 0x4000);
                    Core.LittleEndian.SetUInt32(Data, ThisLocation + 2, 0);
                    ThisLocation += 6;
                }
                else
                {
                    // A fixed value is written with no flag bits.
                    Core.LittleEndian.SetUInt16(Data, ThisLocation, (int)I);
                    Core.LittleEndian.SetUInt32(Data, ThisLocation + 2, Val.ButtonToolTip);
                    ThisLocation += 6;
                }
            }

            return Data;
        }

        /// <summary>
        /// True when geometry is attached; together with ParseSpan it decides whether ConstructType
        /// uses ReadImage.
        /// </summary>
        private bool AfterSelf()
        {
            return (BindingMode != null);
        }
        #endregion

        #region Geometry

        /// <summary>
        /// Checks AnyElement against the arrow shapes in FindBaseMember.
        /// </summary>
        public bool ParseSpan()
        {
            return FindBaseMember(AnyElement);
        }

        public static bool FindBaseMember(Core.TShapeType IsRendering)
        {
            switch (IsRendering)
            {
                case Core.TShapeType.Arrow:
                case Core.TShapeType.ThickArrow:
                case Core.TShapeType.LeftArrow:
                case Core.TShapeType.DownArrow:
                case Core.TShapeType.UpArrow:
                case Core.TShapeType.LeftRightArrow:
                case Core.TShapeType.UpDownArrow:
                case Core.TShapeType.StripedRightArrow:
                case Core.TShapeType.NotchedRightArrow:
                case Core.TShapeType.RightArrow:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Vertical arrow shapes, for which Keypad2 measures along the width instead of the height.
        /// </summary>
        private bool AsDeleteRight()
        {
            switch (AnyElement)
            {
                case Core.TShapeType.DownArrow:
                case Core.TShapeType.UpArrow:
                case Core.TShapeType.UpDownArrow:
                case Core.TShapeType.UpArrowCallout:
                case Core.TShapeType.DownArrowCallout:
                case Core.TShapeType.UpDownArrowCallout:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// UpDownArrow keeps this value in adjust2Value; the other shapes use adjustValue. SendPost
        /// returns the other option.
        /// </summary>
        private Core.TShapeOption AbortCopyImpl()
        {
            if (AnyElement == Core.TShapeType.UpDownArrow) return Core.TShapeOption.adjust2Value;
            return Core.TShapeOption.adjustValue;
        }

        private Core.TShapeOption SendPost()
        {
            if (AbortCopyImpl() == Core.TShapeOption.adjust2Value) return Core.TShapeOption.adjustValue;
            return Core.TShapeOption.adjust2Value;
        }

        /// <summary>
        /// Arrow shapes whose adjust value is used directly; for the rest ReadImage and
        /// ValidateArray mirror it as 21600 minus the value.
        /// </summary>
        public bool CreateFolding()
        {
            switch (AnyElement)
            {
                case Core.TShapeType.LeftArrow:
                case Core.TShapeType.UpArrow:
                case Core.TShapeType.LeftRightArrow:
                case Core.TShapeType.UpDownArrow:
                case Core.TShapeType.LeftArrowCallout:
                case Core.TShapeType.UpArrowCallout:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Computes the two adjust values ConstructType writes for arrow shapes. The first comes
        /// from adjust2Value (default 10800) scaled by H / W, clamped to 0..21600 and mirrored
        /// unless CreateFolding; the second is 10800 minus half of adjustValue. Example: W 400, H
        /// 100 and 10800 give 2700, stored as 18900 for a mirrored shape; adjustValue 5000 gives
        /// 8300.
        /// </summary>
        private Dictionary<Core.TShapeOption, ButtonMixin> ReadImage(Core.IRowColSize Morning)
        {
            double W;
            double H;
            Keypad2(Morning, out W, out H);

            Dictionary<Core.TShapeOption, ButtonMixin> Result = new Dictionary<Core.TShapeOption, ButtonMixin>();
            // ad2 is an int, but division by the double W makes the arithmetic floating point.
            int ad2 = ParseMetadata(Core.TShapeOption.adjust2Value, 10800);
            // A zero width writes 0 instead of dividing.
            if (W == 0)
                ad2 = 0;
            else
            {
                double Percentage = (ad2 / W) * H;
                if (Percentage < 0)
                    Percentage = 0;
                if (Percentage > 21600)
                    Percentage = 21600;
                if (CreateFolding())
                    ad2 = Convert.ToInt32(Percentage);
                else
                    ad2 = 21600 - Convert.ToInt32(Percentage);
            }
            // The key comes from AbortCopyImpl, so for UpDownArrow the value read from
            // adjust2Value is written back under adjust2Value and otherwise under adjustValue.
            Result.Add(AbortCopyImpl(), new ButtonMixin(ad2));
            int ad1 = ParseMetadata(Core.TShapeOption.adjustValue, 0);
            // Integer division: an odd adjustValue loses its half.
            ad1 = 10800 - ad1 / 2;

            Result.Add(SendPost(), new ButtonMixin(ad1));

            return Result;
        }

        /// <summary>
        /// Gets the shape's width and height from the anchor of an EdmType child of the parent, or
        /// 0 and 0 when none exists. RequiredText is the width for vertical arrows and the height
        /// otherwise; Localization is the smaller of the two.
        /// </summary>
        private void Keypad2(Core.IRowColSize MediaPath, out double RequiredText, out double Localization)
        {
            double W = 0;
            double H = 0;
            
            EdmType RawSprite = ActualPolicies.LessThanTest<EdmType>();
            if (RawSprite != null)
            {
                RawSprite.CreateCommands().CalcImageCoords(ref W, ref H, MediaPath);
            }

            RequiredText = AsDeleteRight() ? W : H;
            Localization = Math.Min(H, W);
        }

        /// <summary>
        /// For arrow shapes and the two adjust options, returns the value on a 100000 scale;
        /// otherwise TFChunkChaser.MozTransform decides from FieldCount and ImportsClauses.
        /// </summary>
        internal int FinilizeStatus(Core.IRowColSize PixelGrid, Core.TShapeOption LineHeight, int FieldCount, string ImportsClauses)
        {
            if (ParseSpan())
            {
                if (LineHeight == SendPost())
                {
                    return ValidateArray(ParseMetadata(Core.TShapeOption.adjustValue, 0), PixelGrid);
                }
                else if (LineHeight == AbortCopyImpl())
                {
                    // Example: the default 5400 gives (10800 - 5400) / 10800 = 0.5, returned as
                    // 50000.
                    return Convert.ToInt32(100000 * (((10800 - ParseMetadata(Core.TShapeOption.adjust2Value, 5400)) / 10800.0)));
                }
            }
            return TFChunkChaser.MozTransform(FieldCount, ImportsClauses);
        }

        /// <summary>
        /// Scales an adjust value from the 21600 scale to 100000, mirrored unless CreateFolding and
        /// multiplied by W / H. Example: 5400 on a mirrored shape with W equal to H becomes 16200
        /// and returns 75000; a zero width or height gives 0.
        /// </summary>
        private int ValidateArray(int BackContent, Core.IRowColSize KeyUpdates)
        {
            double W;
            double H;
            Keypad2(KeyUpdates, out W, out H);
            if (W == 0 || H == 0) return 0;


            if (!CreateFolding())
                BackContent = 21600 - BackContent;

            return Convert.ToInt32((BackContent / 21600.0) * 100000 * W / H);
        }
        #endregion

        #region Chart
        /// <summary>
        /// TextProvider wins when set; otherwise the value comes from the CecilLoader returned by
        /// RotateRight when JobFiles, that loader and its InKeywordRole are all present, else 0.
        /// </summary>
        internal int EndDateTime
        {
            get
            {
                if (TextProvider != null) return TextProvider.Value;

                HardEncoder S = RotateRight();
                CecilLoader KPD = S as CecilLoader;

                if (DynamicErasure.JobFiles != null && S != null && KPD.InKeywordRole != null)
                {
                    return KPD.Mention;
                }
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as EndDateTime without the TextProvider shortcut.
        /// </summary>
        internal int StateValue
        {
            get
            {
                HardEncoder S = RotateRight();
                CecilLoader KPD = S as CecilLoader;

                if (DynamicErasure.JobFiles != null && S != null && KPD.InKeywordRole != null)
                {
                    return KPD.RoutePrefixUrl;
                }
                return 0;
            }
        }
        #endregion

        #region TWshape Interface

        /// <summary>
        /// These flags read from the TwoController given by PrintMagnitude and are false when there
        /// is none.
        /// </summary>
        public bool ShowToDoList
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.BoolValue;
            }
        }

        public bool AlsoInPath
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.StartDateTime;
            }
        }

        public bool ViewportWidth
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.IsString;
            }
        }

        public bool CanAdd
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.LeafChildren;
            }
        }

        public bool MyName
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.UserFlags;
            }
        }

        public bool DownloadPath
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.FinishTask;
            }
        }

        public bool LogOnType
        {
            get
            {
                TwoController T = PrintMagnitude();
                if (T == null) return false;
                return T.ClientState;
            }
        }

        #endregion

        #region Image
        //image and form interface
        private static Core.TClientAnchor TestInt32RefId(long[] IsFooBarred, TextMarker CultureNames)
        {
            // Without parent bounds the anchor has no child anchor.
            if (IsFooBarred == null) return new Core.TClientAnchor();
            Core.TClientAnchor Ok = new Core.TClientAnchor();
            // Width and height of the parent bounds; the array holds left, top, right and bottom.
            double dx0Im = IsFooBarred[2] - IsFooBarred[0];
            double dx1Im = IsFooBarred[3] - IsFooBarred[1];

            // Each coordinate is mapped to a fraction of the bounds. Example: bounds 0, 0, 1000,
            // 500 with a left of 250 give 0.25; empty or inverted bounds leave ChildAnchor unset.
            if (dx0Im > 0 && dx1Im > 0)
            {
                Ok.ChildAnchor = new Core.TChildAnchor(
                    (CultureNames.StateHasItems - IsFooBarred[0]) / dx0Im,
                    (CultureNames.MaxBlockNumber - IsFooBarred[1]) / dx1Im,
                    (CultureNames.UrlTemplate - IsFooBarred[0]) / dx0Im,
                    (CultureNames.MaxResults - IsFooBarred[1]) / dx1Im);
            }

            return Ok;

        }

        /// <summary>
        /// Returns the anchor for a shape inside a group. The first shape of the group converts
        /// with the incoming bounds and then replaces IsReadyForSend with the group's own bounds
        /// from OutputVisitor; other shapes only convert with the bounds they are given. Without
        /// JobFiles or a CecilLoader parent an empty anchor is returned.
        /// </summary>
        internal Core.TClientAnchor FixupElement(ref long[] IsReadyForSend)
        {
            if (DynamicErasure.JobFiles == null) return new Core.TClientAnchor();

            CecilLoader APProp = ActualPolicies as CecilLoader;
            if (APProp != null)
            {
                Core.TClientAnchor Ok;
                // Without InKeywordRole the anchor starts empty; otherwise the EdmType's own
                // anchor is the starting point.
                if (APProp.InKeywordRole == null)
                {
                    Ok = new Core.TClientAnchor();
                }
                else
                {
                    Ok = ((EdmType)APProp.InKeywordRole).CreateCommands();
                }

                CeilFunction RecColl;
                if ((RecColl = APProp.ActualPolicies as CeilFunction) != null &&
                    RecColl.CurrentEntries.ViewportHeight > 0)
                {
                    // Compared by reference with the first entry of the group collection.
                    if (APProp == RecColl.CurrentEntries[0] as CecilLoader)
                    {
                        OutputVisitor BByOne = APProp.LessThanTest<OutputVisitor>();
                        if (BByOne != null)
                        {
                            if (APProp.TheInner != null)
                            {
                                Ok = TestInt32RefId(IsReadyForSend, APProp.TheInner);
                            }
                            // Replaced after use, so the caller's array holds the group bounds
                            // from here on.
                            IsReadyForSend = BByOne.IsCovariant;
                        }
                    }
                    else if (APProp.TheInner != null)
                    {
                        Ok = TestInt32RefId(IsReadyForSend, APProp.TheInner);
                    }
                }
                return Ok;
            }
            return new Core.TClientAnchor();
        }

        /// <summary>
        /// Header or footer anchor from the RotateRight loader's InKeywordRole, or (0, 0) when
        /// JobFiles, the loader or its role is missing.
        /// </summary>
        internal Core.THeaderOrFooterAnchor WriteAclRoles()
        {
            CecilLoader aPass = RotateRight() as CecilLoader;
            if (DynamicErasure.JobFiles == null || aPass == null || aPass.InKeywordRole == null)
                return new Core.THeaderOrFooterAnchor(0, 0);
            return ((SortByWrapper)aPass.InKeywordRole).GetPdbFileName();
        }

        /// <summary>
        /// Writes the anchor through the EdmType; does nothing when JobFiles, the loader or its
        /// role is missing.
        /// </summary>
        internal void GetTaskID(Core.TClientAnchor AuthorAge, NewImageDialog LinesRenderer)
        {
            CecilLoader aPass = RotateRight() as CecilLoader;
            if (DynamicErasure.JobFiles == null || aPass == null || aPass.InKeywordRole == null)
                return;
            ((EdmType)aPass.InKeywordRole).DoBothEdges(AuthorAge, LinesRenderer);
        }

        internal void IsRedirectable(Core.THeaderOrFooterAnchor FoldersPath)
        {
            CecilLoader aPass = RotateRight() as CecilLoader;
            if (DynamicErasure.JobFiles == null || aPass == null || aPass.InKeywordRole == null) return;
            ((SortByWrapper)aPass.InKeywordRole).AddUsing(FoldersPath);
        }

        /// <summary>
        /// Points every reference option at PadCharacter. Throws ErrChangingEscher when there are
        /// no references; slots already holding that entry are left alone, and each changed slot
        /// merges the new entry and releases the old one, keeping the counts balanced.
        /// </summary>
        internal void BackpatchSize(EndpointDriver PadCharacter)
        {
            if (Unknown.Count < 1)
                XlsMessages.ThrowException(XlsErr.ErrChangingEscher);
            for (int i = 0; i < Unknown.Count; i++)
            {
                if (ClearAllState(Unknown[i]) != PadCharacter)
                {
                    PadCharacter.EnforceMerge();
                    ClearAllState(Unknown[i]).GetFunctions();
                    SizeBuf[Unknown[i]] = new ButtonMixin(PadCharacter);
                }
            }
        }

        /// <summary>
        /// Registers new image bytes like AsFile but without its EnforceMerge, since BackpatchSize
        /// merges once per slot it changes.
        /// </summary>
        internal void GetFormToken(byte[] IsNested, Core.TXlsImgType Authority)
        {
            NuGetPack bpjGwz = DarkenOp.LazyCollection;
            EndpointDriver E = SparkleUI.Compute(IsNested, Authority, DarkenOp, DynamicErasure);

            int Index;
            if (!bpjGwz.CurrentEntries.TestGetStats(E, out Index))
            {
                bpjGwz.CurrentEntries.TestBsonString(Index, E);
            }
            else
                E.RemapBlockCopy();

            BackpatchSize((EndpointDriver)bpjGwz.CurrentEntries[Index]);
        }
        #endregion

        #region Image-Shape Interface
        /// <summary>
        /// True when the record references at least one collection entry.
        /// </summary>
        internal bool LoadXshd()
        {
            return (Unknown.Count > 0);
        }

        /// <summary>
        /// True when pib is among the reference options.
        /// </summary>
        internal bool GetFieldsImpl()
        {
            for (int I = 0; I < Unknown.Count; I++) if (Unknown[I] == Core.TShapeOption.pib) return true;
            return false;
        }

        /// <summary>
        /// Writes the referenced entry's data to IsConnected and reports its type; without a
        /// matching reference VirtualPaths stays as passed in.
        /// </summary>
        internal void TestOutReduce(Stream IsConnected, ref Core.TXlsImgType VirtualPaths, Core.TShapeOption ShippingCode)
        {
            if (Unknown.Count == 0)
            {
                return;
            }

            EndpointDriver R = TestEditAlpha(ShippingCode);
            if (R == null) return;
            R.VerifyBsonType(IsConnected, out VirtualPaths);
        }

        /// <summary>
        /// Linear search of Unknown; null when the option is not a reference.
        /// </summary>
        private EndpointDriver TestEditAlpha(Core.TShapeOption ExpirationDate)
        {
            for (int I = 0; I < Unknown.Count; I++)
            {
                if (Unknown[I] == ExpirationDate)
                {
                    return ClearAllState(Unknown[I]);
                }
            }
            return null;
        }

        /// <summary>
        /// The referenced entry's TagNoWrap, or -1 when the option is not a reference; UnclosedTest
        /// treats a negative result as "embedded picture".
        /// </summary>
        internal int IgnoreOutput(Core.TShapeOption HasText)
        {
            if (Unknown.Count == 0)
            {
                return -1;
            }

            EndpointDriver R = TestEditAlpha(HasText);
            if (R == null) return -1;
            return (int)R.TagNoWrap;
        }
        #endregion

        /// <summary>
        /// Sets the linked range on the pib entry; does nothing without one.
        /// </summary>
        internal void WriteOutImages(Core.TCellAddressRange ItemsRemoved)
        {
            if (Unknown.Count == 0)
            {
                return;
            }

            EndpointDriver R = TestEditAlpha(Core.TShapeOption.pib);
            if (R == null) return;
            R.FindDuration = ItemsRemoved;
        }

        /// <summary>
        /// Png when the entry has a valid linked range, otherwise the entry's own type; Unknown
        /// when the option is not a reference.
        /// </summary>
        internal Core.TXlsImgType MinusKey2(Core.TShapeOption PreviewLink)
        {
            if (Unknown.Count == 0)
            {
                return Core.TXlsImgType.Unknown;
            }

            EndpointDriver R = TestEditAlpha(PreviewLink);
            if (R == null) return Core.TXlsImgType.Unknown;

            if (R.FindDuration != null && R.FindDuration.HasValidAddress()) return Core.TXlsImgType.Png;
            return R.TestOne();
        }

        /// <summary>
        /// Unlike the other lookups it skips the empty check, which TestEditAlpha's loop covers
        /// anyway.
        /// </summary>
        internal long RescheduleJob(Core.TShapeOption ServerTimeout)
        {
            EndpointDriver R = TestEditAlpha(ServerTimeout);
            if (R == null) return -1;
            return R.DatabasePath;
        }

        /// <summary>
        /// The parent when it is a CecilLoader, otherwise null.
        /// </summary>
        internal CecilLoader CtorCountZero()
        {
            return ActualPolicies as CecilLoader;
        }

        /// <summary>
        /// Null when the parent has no SchemaScope child or its Editor is not a TwoController.
        /// </summary>
        internal TwoController PrintMagnitude()
        {
            SchemaScope Scope = ActualPolicies.LessThanTest<SchemaScope>();
            if (Scope == null) return null;
            return Scope.Editor as TwoController;
        }

        internal SqlColumn LaunchFlood()
        {
            MainPage APProp = ActualPolicies.LessThanTest<MainPage>();
            if (APProp == null) return null;
            return APProp.Editor as SqlColumn;
        }

        /// <summary>
        /// LevelOrdinal of the QnAMakerModule child, -1 when there is none; SetSource uses it as a
        /// key.
        /// </summary>
        internal long MyClassCleanup()
        {
            QnAMakerModule APProp = ActualPolicies.LessThanTest<QnAMakerModule>();
            if (APProp == null) return -1;
            return APProp.LevelOrdinal;
        }

        internal void TestTimeToLive()
        {
            if (DynamicErasure.WrapNoEncrypt == null) return;
            this.DynamicErasure.WrapNoEncrypt.MinusOperator(this);
        }

        #region Drawing Interface

        /// <summary>
        /// Applies a full set of drawing properties. Shape types 1000 to 4094 replace AnyElement
        /// unless the shape is a picture frame; fill and line are cached; when the type changed or
        /// the shape is a real non-picture shape, the geometry and each supplied option are stored
        /// by their value kind. Text, overflow, font, effects and child anchor come last.
        /// </summary>
        internal void TryJoin(Core.TShapeType IsUnique, Core.TShapeFill RouteIndex, Core.TShapeLine ExplicitHeight, Core.ComLogManager Advanced, Core.TShapeFont IsRejected, Core.TShapeEffects GlobalReadLock, Core.TShapeOptionList HasBeenSeeked, Core.TChildAnchor PortType, Core.BundlePipeline IsComment, bool ErrorContext, TTextHorzOverflow? LogDate, TTextVertOverflow? Expressions)
        {
            // Compared with IsUnique below, so a repeated type skips the option copy for picture
            // frames and Nil shapes.
            Core.TShapeType OldPrim = AnyElement;
            if ((int)IsUnique >= 1000 && (int)IsUnique < 4095)
            {
                if (AnyElement != Core.TShapeType.PictureFrame)
                    AnyElement = IsUnique;
            }

            InlineField = IsUnique;

            Paintcan = RouteIndex;
            JoinInner = ExplicitHeight;


            if ((OldPrim != IsUnique || (((int)AnyElement != 0 &&
                AnyElement != Core.TShapeType.PictureFrame) && AnyElement != Core.TShapeType.Nil)))
            {
                // Geometry is only replaced on this path.
                BindingMode = Advanced;

                if (HasBeenSeeked != null)
                {
                    foreach (Core.TShapeOption p in HasBeenSeeked.Keys)
                    {
                        switch (Core.TShapeOptionList.ShapeOptionType(p))
                        {
                            case Core.TShapeOptionType.FixedPoint:
                                // Fixed-point options round-trip through DelegateName with no
                                // default, so they are always stored.
                                DelegateName(p, HasBeenSeeked.As1616(p, 0), null);
                                break;
                            case Core.TShapeOptionType.SignedInt:
                                GetAndSet(p, HasBeenSeeked.AsInt32(p, 0), null);
                                break;
                            case Core.TShapeOptionType.UnsignedInt:
                                CountInCommon(p, HasBeenSeeked.RemoveFile(p, 0), null);
                                break;
                            case Core.TShapeOptionType.String:
                                // A missing string comes back empty, which FindControl treats as a
                                // removal.
                                FindControl(p, HasBeenSeeked.AsUnicodeString(p, string.Empty));
                                break;
                        }
                    }
                }
            }
            // Text properties are applied before HasFieldRVA records that none were given.
            if (IsComment != null) OnGripExpose(IsComment, ErrorContext);
            HasFieldRVA = IsComment == null;
            FakeControl = IsRejected;
            ErrorShown = LogDate;
            ActiveArgument = Expressions;
            RPRealmUriSsl = GlobalReadLock;
            BulkIndex = PortType;
        }

        /// <summary>
        /// Writes fill options from a TShapeFill. The has-fill flag is set first; then a solid fill
        /// writes fillColor and its alpha, a gradient goes through RangesChanged, and a picture
        /// with data goes through PutValue and the transform setters. Other fill kinds only update
        /// the flag, and Paintcan keeps the value assigned at the start.
        /// </summary>
        internal void SetCaret(Core.IFlexCelPalette FormsService, Core.TShapeFill OptionKeyword, Core.TSystemColor TokensList, bool IsInCallback)
        {
            Paintcan = OptionKeyword;

            Core.TFillStyle A = OptionKeyword == null ? null : OptionKeyword.GetFill(FormsService);
            // A null fill uses IsInCallback as its has-fill value.
            bool FilledPolicy = OptionKeyword == null ? IsInCallback : OptionKeyword.HasFill;

            // Bit 4 means flag 0x10 with mask 0x100000 in fNoFillHitTest.
            SetFlag(FilledPolicy, Core.TShapeOption.fNoFillHitTest, 4);

            TSolidFill FillS = A as TSolidFill;
            if (FillS != null)
            {
                SetPropertyColor(FormsService, Core.TShapeOption.fillColor, TokensList, FillS.Color);
                // Only the alpha of the color is stored, in fillOpacity.
                AddTransform(FillS.Color.GetColorTransform(), false);

                Paintcan = OptionKeyword;

                return; //solid fill success
            }

            TGradientFill FillG = A as TGradientFill;
            if (FillG != null)
            {
                RangesChanged(FillG, FormsService, TokensList);

                Paintcan = OptionKeyword;
                return;
            }

            // A picture fill without blip or picture data falls through, leaving only the flag
            // updated.
            TBlipFill FillP = A as TBlipFill;
            if (FillP != null && FillP.Blip != null && FillP.Blip.PictureData != null)
            {
                PutValue(FillP);
                GetTsiToken(FormsService, FillP.Blip.MinLength);
                MoveCaretRight(FillP.Blip.BehaviorTypes);
                SetIndexerTest(FillP.Blip.MethodToken);

                Paintcan = OptionKeyword;
                return;
            }
        }

        /// <summary>
        /// Shadow flag 0x2 (bit 1) with its mask, opacity in 16.16, and color through BreakWords.
        /// </summary>
        internal void ValidateToken(Core.IFlexCelPalette FastMod, bool ReferenceCount, Core.TDrawingColor DECREASING, double RememberMe, Core.TSystemColor ModuleCompiled)
        {
            SetFlag(ReferenceCount, Core.TShapeOption.fshadowObscured, 1);
            DelegateName(Core.TShapeOption.shadowOpacity, RememberMe, null);
            this.SetPropertyColor(FastMod, Core.TShapeOption.shadowColor, ModuleCompiled, DECREASING);
        }

        /// <summary>
        /// Stores only alpha transforms: into fillBackOpacity when OptionalInput is true, otherwise
        /// into fillOpacity. The default of 1 removes the option for full opacity, and with several
        /// alpha transforms the last one wins.
        /// </summary>
        private void AddTransform(Core.TColorTransform[] ParentNode, bool OptionalInput)
        {
            //only alpha is stored.
            if (ParentNode == null) return;
            foreach (Core.TColorTransform T in ParentNode)
            {
                switch (T.ColorTransformType)
                {
                    case Core.TColorTransformType.Alpha:
                        if (OptionalInput)
                        {
                            this.DelegateName(Core.TShapeOption.fillBackOpacity, T.Value, 1);
                        }
                        else
                        {
                            this.DelegateName(Core.TShapeOption.fillOpacity, T.Value, 1);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private void RangesChanged(Core.TGradientFill SelectColumns, Core.IFlexCelPalette EnableSsl, Core.TSystemColor XrdElements)
        {
            // Cleared first so stops from an earlier gradient do not survive a gradient with two
            // or fewer stops.
            LineDirty = null;
            // Focus 100 is what CreatePing turns into 0, which leaves its swap state unchanged.
            GetAndSet(Core.TShapeOption.fillFocus, 100, null);

            TDrawingPathGradient PG = SelectColumns.GradientDef as TDrawingPathGradient;

            // Path gradients store their focus rectangle, colors and stops, then fill type 5.
            if (PG != null)
            {
                if (PG.FillToRect != null)
                {
                    double L = PG.FillToRect.Value.Left;
                    double T = PG.FillToRect.Value.Top;
                    // The left edge is written to both fillToLeft and fillToRight and the top to
                    // both vertical options, so the center is stored as a point.
                    DelegateName(Core.TShapeOption.fillToLeft, L, 0);
                    DelegateName(Core.TShapeOption.fillToRight, L, 0);
                    DelegateName(Core.TShapeOption.fillToTop, T, 0);
                    DelegateName(Core.TShapeOption.fillToBottom, T, 0);
                }
                // First and last stop colors become the fore and back colors, each with its own
                // alpha option.
                if (SelectColumns.GradientStops.Length != 0)
                {
                    SetPropertyColor(EnableSsl, Core.TShapeOption.fillColor, XrdElements, SelectColumns.GradientStops[0].Color);
                    AddTransform(SelectColumns.GradientStops[0].Color.GetColorTransform(), false);

                    SetPropertyColor(EnableSsl, Core.TShapeOption.fillBackColor, XrdElements, SelectColumns.GradientStops[SelectColumns.GradientStops.Length - 1].Color);
                    AddTransform(SelectColumns.GradientStops[SelectColumns.GradientStops.Length - 1].Color.GetColorTransform(), true);
                }
                // With more than two stops the full list is written as an array block plus alpha
                // bytes.
                if (SelectColumns.GradientStops.Length > 2)
                {
                    BusyTimeout(Core.TShapeOption.fillShadeColors, GenericMethod(SelectColumns.GradientStops, EnableSsl, XrdElements, false));
                    LineDirty = TypeChar(SelectColumns.GradientStops);
                }

                GetAndSet(Core.TShapeOption.fillType, 5, null);
                return;
            }
            else
            {
                TDrawingLinearGradient PL = SelectColumns.GradientDef as TDrawingLinearGradient;

                // Unscaled linear gradients use fill type 4; scaled linear and any other gradient
                // kind use 7.
                if (PL != null && PL.Scaled == false)
                {
                    GetAndSet(Core.TShapeOption.fillType, 4, null);
                }
                else
                {
                    GetAndSet(Core.TShapeOption.fillType, 7, null);
                }
                if (SelectColumns.GradientStops.Length != 0)
                {
                    SetPropertyColor(EnableSsl, Core.TShapeOption.fillColor, XrdElements, SelectColumns.GradientStops[0].Color);
                    AddTransform(SelectColumns.GradientStops[0].Color.GetColorTransform(), false);

                    SetPropertyColor(EnableSsl, Core.TShapeOption.fillBackColor, XrdElements, SelectColumns.GradientStops[SelectColumns.GradientStops.Length - 1].Color);
                    AddTransform(SelectColumns.GradientStops[SelectColumns.GradientStops.Length - 1].Color.GetColorTransform(), true);
                }
                if (SelectColumns.GradientStops.Length > 2)
                {
                    BusyTimeout(Core.TShapeOption.fillShadeColors, GenericMethod(SelectColumns.GradientStops, EnableSsl, XrdElements, false));
                    LineDirty = TypeChar(SelectColumns.GradientStops);
                }

                if (PL != null)
                {
                    // Example: 0 becomes 90 and 90 becomes 0 before MathMod reduces the angle by
                    // 360.
                    double ddAngle = -PL.Angle + 90;

                    DelegateName(Core.TShapeOption.fillAngle, Core.FlxUtils.MathMod(ddAngle, 360), 0);
                }
            }
        }

        /// <summary>
        /// Stores a picture fill: fill type 3 for stretch and 2 otherwise, then a reference option
        /// fillBlip to the registered image.
        /// </summary>
        private void PutValue(Core.TBlipFill BaseDate)
        {
            if (BaseDate.FillMode is TBlipFillStretch)
            {
                GetAndSet(Core.TShapeOption.fillType, 3, null);
            }
            else
            {
                GetAndSet(Core.TShapeOption.fillType, 2, null);
            }
            // ApproxEquals already merges the entry once, so no extra EnforceMerge follows.
            int invalidIndex = ApproxEquals(BaseDate.Blip.PictureData, Core.ImageUtils.GetImageType(BaseDate.Blip.PictureData, 0));

            Unknown.Add(Core.TShapeOption.fillBlip);
            // The counters grow directly because the reference is stored without GetAndSet.
            ReadLocalTime += 6;
            WrappedObject += 6;
            Label6 += 16;
            SizeBuf[Core.TShapeOption.fillBlip] = new ButtonMixin((EndpointDriver)DarkenOp.LazyCollection.CurrentEntries[invalidIndex]);
            // Registers with ETXBUFFER when this is the record's first reference.
            if (DynamicErasure.ETXBUFFER != null && Unknown.Count == 1)
            {
                DynamicErasure.ETXBUFFER.StartDelayed(this, GetFieldsImpl());
            }
        }

        /// <summary>
        /// Same as PutValue for any option and without the fill type.
        /// </summary>
        public void CanExecuteRedo(Core.TShapeOption ListStore, byte[] SourceFiles)
        {
            int invalidIndex = ApproxEquals(SourceFiles, Core.ImageUtils.GetImageType(SourceFiles, 0));

            Unknown.Add(ListStore);
            ReadLocalTime += 6;
            WrappedObject += 6;
            Label6 += 16;
            SizeBuf[ListStore] = new ButtonMixin((EndpointDriver)DarkenOp.LazyCollection.CurrentEntries[invalidIndex]);
            if (DynamicErasure.ETXBUFFER != null && Unknown.Count == 1)
            {
                DynamicErasure.ETXBUFFER.StartDelayed(this, GetFieldsImpl());
            }
        }

        /// <summary>
        /// Writes line options from a TShapeLine. The color is written only for solid line fills;
        /// the line is on when a line exists, its fill is not TNoFill and HasLine is true; width,
        /// dashing and arrowheads are written with defaults so default values are removed.
        /// </summary>
        internal void RepeatTest1(Core.IFlexCelPalette IsExpando, Core.TShapeLine AddDevices, Core.TSystemColor HasBeenStopped)
        {
            JoinInner = AddDevices;

            Core.TFillStyle LLine = AddDevices == null ? null : AddDevices.GetLineFill(IsExpando);

            Core.TSolidFill LSolid = LLine as Core.TSolidFill;
            if (LSolid != null)
            {
                SetPropertyColor(IsExpando, Core.TShapeOption.lineColor, HasBeenStopped, LSolid.Color);
            }

            // Bit 3 below means flag 0x8 with mask 0x80000 in fNoLineDrawDash.
            bool LineOn = AddDevices != null && !(LLine is TNoFill) && AddDevices.HasLine;

            SetFlag(LineOn, Core.TShapeOption.fNoLineDrawDash, 3);
            if (AddDevices != null)
            {
                GetAndSet(Core.TShapeOption.lineWidth, AddDevices.GetWidth(IsExpando, 0), 9525);
                GetAndSet(Core.TShapeOption.lineDashing, (int)AddDevices.GetDashing(IsExpando), 0);

                Core.TLineArrow? LA = AddDevices.GetHeadArrow(IsExpando);
                if (LA != null)
                {
                    GetAndSet(Core.TShapeOption.lineStartArrowhead, (int)LA.Value.Style, 0);
                    // Arrow length and width default to 1, arrowhead style to 0.
                    GetAndSet(Core.TShapeOption.lineStartArrowLength, (int)LA.Value.Len, 1);
                    GetAndSet(Core.TShapeOption.lineStartArrowWidth, (int)LA.Value.Width, 1);
                }

                LA = AddDevices.GetTailArrow(IsExpando);
                if (LA != null)
                {
                    GetAndSet(Core.TShapeOption.lineEndArrowhead, (int)LA.Value.Style, 0);
                    GetAndSet(Core.TShapeOption.lineEndArrowLength, (int)LA.Value.Len, 1);
                    GetAndSet(Core.TShapeOption.lineEndArrowWidth, (int)LA.Value.Width, 1);
                }
            }
        }

        /// <summary>
        /// Stores the encoded color with no default, so it is never removed.
        /// </summary>
        private void SetPropertyColor(Core.IFlexCelPalette Notnull, Core.TShapeOption ActiveEvals, Core.TSystemColor GuidProperty, Core.TDrawingColor EmptyGuid)
        {
            long currentColorOption = BreakWords(Notnull, GuidProperty, EmptyGuid);
            BadCodec(ActiveEvals, currentColorOption);
        }

        /// <summary>
        /// Encodes a drawing color as a 32-bit option value. System colors become 0x08000000 plus
        /// their index, falling back to Weather's index when theirs is negative; other colors come
        /// from ToColor and ForwardChar4 masked to 24 bits, which leaves mode byte 0, read by
        /// TrySetValue2 as plain RGB.
        /// </summary>
        private static long BreakWords(Core.IFlexCelPalette CustomKeys, Core.TSystemColor Weather, Core.TDrawingColor OptionOne)
        {
            long currentColorOption = 0x08000000L /*colorMode*/ | Core.TDrawingColor.GetEventProps(Weather) /*original color*/;

            if (OptionOne.ColorType == Core.TDrawingColorType.System)
            {
                Int32 cDef = Core.TDrawingColor.GetEventProps(OptionOne.System);
                if (cDef < 0) cDef = Core.TDrawingColor.GetEventProps(Weather);
                currentColorOption = 0x08000000L /*colorMode*/ | cDef;
            }
            else
            {
                currentColorOption = Core.TUIColor.ForwardChar4(OptionOne.ToColor(CustomKeys).ToArgb()); //strip Alpha bits.
                currentColorOption &= 0xffffff;
            }
            return currentColorOption;
        }

        /// <summary>
        /// Sets or clears a flag at bit HasContent together with its mask bit 16 places higher,
        /// writing only when FindMembers reports a different value. Example with HasContent 4:
        /// setting ORs 0x100010; clearing ANDs with ~0x10 and then ORs 0x100000, storing an
        /// explicit false.
        /// </summary>
        private void SetFlag(bool Instagram, Core.TShapeOption CCFormat, int HasContent)
        {
            if (Instagram)
            {
                if (!FindMembers().AsBool(CCFormat, false, HasContent))
                {
                    uint fDef = (uint)(0x10001 << HasContent);
                    ToMongoCommit(CCFormat, fDef, false, true);
                }
            }
            else if (FindMembers().AsBool(CCFormat, true, HasContent))
            {
                uint fDef = (uint)(1 << HasContent);
                ToMongoCommit(CCFormat, ~(fDef), true, false);
                fDef = (uint)(0x10000 << HasContent);
                ToMongoCommit(CCFormat, fDef, false, true);
            }
        }
        #endregion

        #region Shadow
        /// <summary>
        /// True when the effect style has an outer shadow; the shadow getters then read from it
        /// instead of from options.
        /// </summary>
        private bool RemoveItemRec()
        {
            return DayOfMonth0 != null && DayOfMonth0.HasOuterShadowEffect();
        }

        /// <summary>
        /// Shown when the effect style has an outer shadow or fshadowObscured bit 1 is set.
        /// </summary>
        internal bool HandleWShown()
        {
            if (RemoveItemRec()) return true;
            return FindMembers().AsBool(Core.TShapeOption.fshadowObscured, false, 1);
        }

        internal Core.TDrawingColor Separator2(Core.ExcelFile Arbiters)
        {
            if (RemoveItemRec())
            {
                return DayOfMonth0.Properties.EffectLst.OuterShadow.ShadowColor;
            }

            // Opacity defaults to 1, so no alpha transform is added unless shadowOpacity is
            // stored.
            double aOpacity = ToSpeakString(Core.TShapeOption.shadowOpacity, 1);
            return this.ArraySByte(Core.TShapeOption.shadowColor, 0, aOpacity, Arbiters, false, 0);
        }

        /// <summary>
        /// Distance from the x and y offsets, each defaulting to 25400. Example: the defaults give
        /// x = y = 2, sqrt(8) * 12700 and a result of 35921.
        /// </summary>
        internal long OnCodeChanged()
        {
            if (RemoveItemRec())
            {
                return (long)DayOfMonth0.Properties.EffectLst.OuterShadow.Distance;
            }

            double x = ParseMetadata(Core.TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double y = ParseMetadata(Core.TShapeOption.shadowOffsetY, 25400) / 12700.0;

            return (long)Math.Round(Math.Sqrt(x * x + y * y) * 12700.0);
        }

        /// <summary>
        /// Direction in degrees of the offset vector: the defaults give 45, and zero offsets give 0
        /// instead of calling Atan2.
        /// </summary>
        internal double WrapperTest()
        {
            if (RemoveItemRec())
            {
                return DayOfMonth0.Properties.EffectLst.OuterShadow.Direction;
            }

            double x = ParseMetadata(Core.TShapeOption.shadowOffsetX, 25400) / 12700.0;
            double y = ParseMetadata(Core.TShapeOption.shadowOffsetY, 25400) / 12700.0;
            if (x == 0 && y == 0) return 0;

            return Math.Atan2(y, x) * 180 / Math.PI;
        }
        #endregion

        #region Fill

        /// <summary>
        /// Decodes the fill. A cached fill is returned as a clone; without a fill type or fill
        /// color and without SpeechRegion the result is null. Pattern fills with an embedded
        /// picture and texture or picture fills decode as blips, shaded types as gradients, plain
        /// patterns as pattern fills, and everything else as solid.
        /// </summary>
        internal FlexCel.Core.TShapeFill ReadEndArray(FlexCel.Core.ExcelFile XriResolver, bool AddReferences, bool SpeechRegion)
        {
            if (Paintcan != null) return Paintcan.Clone();

            if (!SpeechRegion && !SizeBuf.ContainsKey(FlexCel.Core.TShapeOption.fillType) && !SizeBuf.ContainsKey(FlexCel.Core.TShapeOption.fillColor)) return null;
            // An absent fill type reads as 0 and takes the default branch.
            Core.TFillType FillType = (Core.TFillType)ExecuteAsync(FlexCel.Core.TShapeOption.fillType, 0);
            switch (FillType)
            {
                case FlexCel.Core.TFillType.Pattern:
                    if (GetRVA(FlexCel.Core.TShapeOption.fillBlip) != null) return UnclosedTest(XriResolver, FillType, AddReferences);
                    return WithCookies(XriResolver, FillType, AddReferences);

                case FlexCel.Core.TFillType.Texture:
                case FlexCel.Core.TFillType.Picture:
                    return UnclosedTest(XriResolver, FillType, AddReferences);

                case FlexCel.Core.TFillType.Shade:
                case FlexCel.Core.TFillType.ShadeCenter:
                case FlexCel.Core.TFillType.ShadeShape:
                case FlexCel.Core.TFillType.ShadeScale:
                case FlexCel.Core.TFillType.ShadeTitle:
                    return CreatePing(XriResolver, FillType, AddReferences);

                default:
                    return GetFilter(XriResolver, AddReferences);
            }
        }

        /// <summary>
        /// Pattern fill with the fixed pattern pct10; fore and back colors default to white and
        /// carry their own opacities.
        /// </summary>
        private TShapeFill WithCookies(ExcelFile AtTime, TFillType FalseStatement, bool SomeString)
        {
            double Opacity = ToSpeakString(TShapeOption.fillOpacity, 1);
            double OpacityBk = ToSpeakString(TShapeOption.fillBackOpacity, 1);

            TDrawingColor C = ArraySByte(TShapeOption.fillColor, 0xFFFFFF, Opacity, AtTime, true, 0);
            TDrawingColor B = ArraySByte(TShapeOption.fillBackColor, 0xFFFFFF, OpacityBk, AtTime, true, 0);

            TFillStyle st = new TPatternFill(C, B, TDrawingPattern.pct10);

            return new TShapeFill(DiscoverAsync(SomeString), st);
        }

        /// <summary>
        /// Builds a picture fill. Without a reference the picture comes from the fillBlip block, is
        /// converted into a known image type and, for patterns, recolored; with a reference the
        /// blip points at the entry index and carries no bytes.
        /// </summary>
        private TShapeFill UnclosedTest(ExcelFile FooBar, TFillType FakeEvents, bool TimeFormatHour)
        {
            int invalidIndex = IgnoreOutput(TShapeOption.fillBlip);
            if (invalidIndex < 0)
            {
                byte[] picture = GetRVA(TShapeOption.fillBlip);
                // A missing block or unknown image type gives a fill marked off with TNoFill.
                if (picture == null) return new TShapeFill(false, new TNoFill());
                Core.TXlsImgType PictType;
                using (MemoryStream Input = new MemoryStream())
                {
                    PictType = Core.TShapeProperties.IdStrategyUsed(FooBar, picture, Input);

                    if (PictType == Core.TXlsImgType.Unknown) return new TShapeFill(false, new TNoFill());
                    // Only patterns are recolored; other fill types keep the converted bytes.
                    picture = this.StaticCall(FooBar, FakeEvents, Input.ToArray());
                }

                return new TShapeFill(this.DiscoverAsync(TimeFormatHour),
                    new TBlipFill(0, true,
                        new TBlip(TBlipCompression.None, picture, null, ArrayChunk.ReadYaml(PictType), PushToken(),
                        SecretType.SharedDict, SecretType.YyDefRed, SecretType.TypeElement),
                        null, this.BuildStatement()));
            }

            return new TShapeFill(this.DiscoverAsync(TimeFormatHour),
                new TBlipFill(0, true,
                    new TBlip(TBlipCompression.None, null, null, ArrayChunk.ReadYaml(MinusKey2(TShapeOption.fillBlip)), PushToken(),
                        invalidIndex, SecretType.SharedDict, SecretType.YyDefRed, SecretType.TypeElement),
                    null, this.BuildStatement()));
        }

        /// <summary>
        /// Recolors a pattern bitmap with fillBackColor as foreground and fillColor as background
        /// and returns it as PNG; when ColorImage yields no attributes the input bytes come back
        /// unchanged.
        /// </summary>
        private byte[] StaticCall(ExcelFile MoreBlarg, TFillType MessageBuilder, byte[] RealMethodName)
        {
            if (MessageBuilder != TFillType.Pattern) return RealMethodName;

            double Opacity = ToSpeakString(TShapeOption.fillOpacity, 1);
            TDrawingColor cFg = ArraySByte(TShapeOption.fillBackColor, 0xffffffff, Opacity, MoreBlarg, true, 0);
            TDrawingColor cBg = ArraySByte(TShapeOption.fillColor, 0xffffffff, Opacity, MoreBlarg, true, 0);

            Core.TUIImageAttributes attr = null;
            try
            {
                Core.TUIImageAttributes.ColorImage(ref attr, cFg.ToColor(MoreBlarg), cBg.ToColor(MoreBlarg));

                if (attr == null)
                {
                    return RealMethodName;
                }

                using (MemoryStream Input = new MemoryStream(RealMethodName))
                {
                    using (Core.TUIImage Bmp = Core.TUIImage.FromStream(Input))
                    {
                        using (Core.TUIImage Bitmap = Bmp.GetTextureBitmap(attr))
                        {
                            using (MemoryStream Out = new MemoryStream())
                            {
                                Bitmap.Save(Out, Core.TXlsImgType.Png);
                                return Out.ToArray();
                            }
                        }
                    }
                }
            }
            finally
            {
                // The attributes are released even when loading or saving the bitmap throws.
                if (attr != null) attr.Dispose();
            }
        }

        /// <summary>
        /// Texture and pattern fills tile from the top-left at full scale; all other fill types
        /// stretch.
        /// </summary>
        private TBlipFillMode BuildStatement()
        {
            TFillType st = (TFillType)ParseMetadata(TShapeOption.fillType, 0);
            switch (st)
            {
                case TFillType.Texture:
                case TFillType.Pattern:
                    return new TBlipFillTile(
                        TDrawingRectAlign.TopLeft, TFlipMode.None, TDrawingCoordinate.FromPoints(0),
                        TDrawingCoordinate.FromPoints(0), 1, 1);
                default:
                    return new TBlipFillStretch(new TDrawingRelativeRect(0, 0, 0, 0));
            }
        }

        /// <summary>
        /// Decodes a shaded fill into gradient stops. The angle is reduced into (-360, 360), the
        /// focus is clamped to -100..100, and negative focus, full focus and negative angles toggle
        /// a swap of the two colors. GetRealObject then builds the stops, mirroring them around the
        /// focus position when that lies strictly between 0 and 1.
        /// </summary>
        private TShapeFill CreatePing(ExcelFile DbMetadata, TFillType GitRepoRoot, bool RequestQueue)
        {
            double Opacity = ToSpeakString(TShapeOption.fillOpacity, 1);
            TDrawingColor C1 = ArraySByte(TShapeOption.fillColor, 0xFFFFFF, Opacity, DbMetadata, true, 0);
            double OpacityBk = ToSpeakString(TShapeOption.fillBackOpacity, 1);
            TDrawingColor C2 = ArraySByte(TShapeOption.fillBackColor, 0xFFFFFF, OpacityBk, DbMetadata, true, 0);

            // Centered and shape gradients ignore the stored angle.
            bool isRadial = (GitRepoRoot == TFillType.ShadeCenter || GitRepoRoot == TFillType.ShadeShape);
            double Angle = (isRadial ? 0 : ToSpeakString(TShapeOption.fillAngle, 0));
            while (Angle <= -360) Angle += 360;
            while (Angle >= 360) Angle -= 360;

            double Focus = ParseMetadata(TShapeOption.fillFocus, 0);
            bool Swap = !isRadial;
            bool SwapOpacity = false;
            if (Focus < -100) Focus = -100; if (Focus > 100) Focus = 100;
            // Example: -50 becomes 50, flips Swap and SwapOpacity, and the next line makes it 0.5.
            if (Focus < 0) { Focus += 100; Swap = !Swap; SwapOpacity = !SwapOpacity; }
            Focus = 1.0 - Focus / 100.0;
            // Example: a stored 0 becomes 1 here, then 0 with Swap flipped; a stored 100 becomes 0
            // without a flip.
            if (Focus >= 1) { Focus = 0; Swap = !Swap; }
            if (Angle < 0) Swap = !Swap;

            // Swaps the colors together with their opacities.
            if (Swap) GetUserId(ref Opacity, ref C1, ref OpacityBk, ref C2);

            // The stored stop array and alpha bytes; both may be null, in which case GetRealObject
            // builds no stored stops.
            byte[] colors = GetRVA(TShapeOption.fillShadeColors);
            byte[] Transparency = LineDirty;
            TFlipMode Flip = TFlipMode.XY;
            TDrawingGradientDef Gradient;
            TDrawingGradientStop[] Stops;
            switch (GitRepoRoot)
            {
                case TFillType.ShadeCenter:
                    {
                        Gradient = new TDrawingPathGradient(EvaluateTest2(), TPathShadeType.Rect);
                        Stops = GetRealObject(DbMetadata, colors, Opacity, OpacityBk, Transparency, Focus, Swap, SwapOpacity, C1, C2, false);
                    }
                    break;

                case TFillType.ShadeShape:
                    {
                        Gradient = new TDrawingPathGradient(EvaluateTest2(), TPathShadeType.Rect);
                        Stops = GetRealObject(DbMetadata, colors, Opacity, OpacityBk, Transparency, Focus, Swap, SwapOpacity, C1, C2, false);
                    }
                    break;

                default:
                    // ShadeScale marks the linear gradient as scaled.
                    Gradient = new TDrawingLinearGradient(-Angle - 90, GitRepoRoot == TFillType.ShadeScale);
                    Stops = GetRealObject(DbMetadata, colors, Opacity, OpacityBk, Transparency, Focus, Swap, SwapOpacity, C1, C2, isRadial);
                    break;
            }
            bool wrap = true;
            return new TShapeFill(DiscoverAsync(RequestQueue),
                new TGradientFill(null, wrap, Flip, Stops, Gradient));
        }

        /// <summary>
        /// Focus rectangle around the point from fillToLeft and fillToTop. Example: 0.5 and 0.5
        /// give (0.5, 0.5, 0.5, 0.5).
        /// </summary>
        private TDrawingRelativeRect? EvaluateTest2()
        {
            double CenterX = ToSpeakString(TShapeOption.fillToLeft, 0);
            double CenterY = ToSpeakString(TShapeOption.fillToTop, 0);
            return new TDrawingRelativeRect(CenterX, CenterY, 1 - CenterX, 1 - CenterY);
        }

        /// <summary>
        /// Mirrors stops around Address2, producing 2n - 1 stops: the reversed list squeezed into
        /// 0..Address2, then the original squeezed into Address2..1, sharing the middle stop.
        /// Example: A at 0 and B at 1 with 0.5 give B at 0, A at 0.5 and B at 1.
        /// </summary>
        private static TDrawingGradientStop[] LineLeft(TDrawingGradientStop[] TableMappings, double Address2)
        {
            int len = TableMappings.Length;
            TDrawingGradientStop[] C = new TDrawingGradientStop[len * 2 - 1];
            for (int i = 0; i < len; i++)
            {
                C[i] = new TDrawingGradientStop((1 - TableMappings[len - i - 1].Position) * Address2, TableMappings[len - i - 1].Color);
                // Both writes land on index len - 1 for the middle stop, and the second one stays.
                C[len * 2 - 2 - i] = new TDrawingGradientStop(Address2 + TableMappings[len - 1 - i].Position * (1 - Address2), TableMappings[len - 1 - i].Color);
            }
            return C;
        }

        /// <summary>
        /// Swaps the two colors and the two opacities.
        /// </summary>
        private static void GetUserId(ref double KeepTemp, ref TDrawingColor StatsPeriodSec, ref double FullSystemPath, ref TDrawingColor SecondaryMail)
        {
            TDrawingColor tmpC = StatsPeriodSec; StatsPeriodSec = SecondaryMail; SecondaryMail = tmpC;
            double tmpT = FullSystemPath; FullSystemPath = KeepTemp; KeepTemp = tmpT;
        }

        /// <summary>
        /// Builds the fillShadeColors array block: a six-byte header (count, count, element size 8)
        /// and per stop an encoded color and a 16.16 position. Example: 3 stops give 6 + 24 = 30
        /// bytes, the length ListChangesets computes from that header. NewItems reverses the order
        /// and stores 1 minus each position.
        /// </summary>
        private byte[] GenericMethod(TDrawingGradientStop[] AreaName, Core.IFlexCelPalette SecureTcpPort, Core.TSystemColor MachineName, bool NewItems)
        {
            byte[] B = new byte[6 + 8 * AreaName.Length]; //sizeof(FOPT)==6
            Core.LittleEndian.SetUInt16(B, 0, (UInt16)AreaName.Length); //nr of elems
            Core.LittleEndian.SetUInt16(B, 2, (UInt16)AreaName.Length);
            Core.LittleEndian.SetUInt16(B, 4, 8); //size of elem

            int i1 = (NewItems ? AreaName.Length - 1 : 0);
            int inc1 = (NewItems ? -1 : 1);
            int s = (NewItems ? 1 : 0);

            for (int k = 0; k < AreaName.Length; k++)
            {
                Core.LittleEndian.SetUInt32(B, 6 + k * 8, BreakWords(SecureTcpPort, MachineName, AreaName[i1].Color));
                Core.LittleEndian.SetUInt32(B, 6 + k * 8 + 4, NestedPointers(s + inc1 * AreaName[i1].Position));
                i1 += (inc1);
            }
            return B;
        }

        /// <summary>
        /// One alpha byte per stop: 255 without an alpha transform, otherwise the alpha clamped to
        /// 0..1 and scaled. Example: 0.5 gives Math.Round(127.5) = 128; with several alpha
        /// transforms the last one wins.
        /// </summary>
        private byte[] TypeChar(TDrawingGradientStop[] IsBsonSymbol)
        {
            if (IsBsonSymbol == null) return null;

            byte[] Result = new byte[IsBsonSymbol.Length];
            for (int i = 0; i < IsBsonSymbol.Length; i++)
            {
                Result[i] = 0xff;
                FlexCel.Core.TColorTransform[] T = IsBsonSymbol[i].Color.GetColorTransform();
                if (T != null)
                {
                    foreach (Core.TColorTransform t in T)
                    {
                        if (t.ColorTransformType == Core.TColorTransformType.Alpha)
                        {
                            double Alpha = t.Value;
                            if (Alpha > 1) Alpha = 1;
                            if (Alpha < 0) Alpha = 0;
                            Result[i] = (byte)Math.Round(Alpha * 255);
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Parses the stored stop array. Each stop's opacity comes from the alpha bytes when their
        /// count matches the stops, otherwise from linear interpolation between the two fill
        /// opacities. Stops are reversed for radial gradients, padded with end stops, mirrored when
        /// swapped, and finally mirrored around the focus when it lies strictly between 0 and 1.
        /// </summary>
        private TDrawingGradientStop[] GetRealObject(ExcelFile ExtentHeight, byte[] BaseCodec, double Fronttrack, double ShouldRefresh, byte[] CounterName, double PagePos, bool IgnoreProxy, bool FilterString, TDrawingColor RParToken, TDrawingColor IsNonUserCode, bool InputCount)
        {
            int NumElemnts = 0;
            // The header is six bytes and each element eight.
            if (BaseCodec != null && BaseCodec.Length != 0) NumElemnts = (BaseCodec.Length - 6) / 8;

            TDrawingGradientStop[] Result = new TDrawingGradientStop[NumElemnts];
            int ThisLocation = 6;
            for (int i = 0; i < NumElemnts; i++)
            {
                double Position;
                if (CounterName == null || CounterName.Length != NumElemnts)
                {
                    // Example: opacities 1 and 0 over three stops give 1, 0.5 and 0.
                    Position = Fronttrack + (ShouldRefresh - Fronttrack) * i / (NumElemnts - 1.0);
                }
                else
                {
                    Position = CounterName[i] / 255.0;
                }

                TDrawingColor Col = WithOptions(
                    (uint)Core.LittleEndian.GetUInt32(BaseCodec, ThisLocation),
                    Position, ExtentHeight, true, 0);

                // Reads the bytes just above the fraction's low byte and divides by 256. Example:
                // 0.5 is stored as 00 80 00 00, giving 0x0080 / 256 = 0.5; 1.0 is 00 00 01 00,
                // giving 0x0100 / 256 = 1.
                double pos = BitConverter.ToUInt16(BaseCodec, ThisLocation + 5) / 256.0;
                if (InputCount) Result[NumElemnts - 1 - i] = new TDrawingGradientStop(1 - pos, Col);
                else Result[i] = new TDrawingGradientStop(pos, Col);
                ThisLocation += 8;
            }

            // The end colors used for padding follow the swap.
            TDrawingColor A = IgnoreProxy ? IsNonUserCode : RParToken;
            TDrawingColor B = IgnoreProxy ? RParToken : IsNonUserCode;
            
            ResolveFile(A, B, ref Result);

            // Mirroring happens after padding so the added end stops move too.
            if (IgnoreProxy) ConvertToShort(Result);

            if (PagePos > 0.0 && PagePos < 1.0)
            {
                bool f = FilterString;

                // Which side of the focus gets the mirror depends on both swap flags.
                if (IgnoreProxy) f = !f;
                double TempPos = f ? PagePos : 1 - PagePos;
                
                Result = LineLeft(Result, TempPos);
            }
            return Result;
        } 

        /// <summary>
        /// Adds a stop at 0 with MessageCount and a stop at 1 with IdentifierType when the list
        /// does not start or end exactly there. Example: one stop at 0.3 becomes three stops at 0,
        /// 0.3 and 1; an empty list becomes the two end stops.
        /// </summary>
        internal static void ResolveFile(TDrawingColor MessageCount, TDrawingColor IdentifierType, ref TDrawingGradientStop[] GetOnly)
        {
            int NumElems = GetOnly.Length;
            bool hasFirst = NumElems > 0 && GetOnly[0].Position == 0;
            bool hasLast = NumElems > 0 && GetOnly[NumElems - 1].Position == 1;

            if (!hasFirst || !hasLast)
            {
                if (!hasFirst) NumElems++;
                if (!hasLast) NumElems++;

                TDrawingGradientStop[] Extend = new TDrawingGradientStop[NumElems];
                int TempPos = 0;
                if (!hasFirst)
                {
                    Extend[0] = new TDrawingGradientStop(0, MessageCount);
                    TempPos++;
                }

                for (int i = 0; i < GetOnly.Length; i++)
                {
                    Extend[TempPos + i] = new TDrawingGradientStop(GetOnly[i].Position, GetOnly[i].Color);
                }

                if (!hasLast)
                {
                    Extend[NumElems - 1] = new TDrawingGradientStop(1, IdentifierType);
                }

                GetOnly = Extend;
            }
        }

        /// <summary>
        /// Reverses the stops in place and replaces each position p by 1 - p. Example: 0 A, 0.3 B,
        /// 1 C become 0 C, 0.7 B, 1 A; the middle stop of an odd list is mirrored onto itself.
        /// </summary>
        internal static void ConvertToShort(TDrawingGradientStop[] Sprites)
        {
            for (int i = 0; i < (Sprites.Length + 1) / 2; i++)
            {
                int ibrother = Sprites.Length - 1 - i;
                TDrawingGradientStop T = Sprites[ibrother];
                Sprites[ibrother] = new TDrawingGradientStop(1 - Sprites[i].Position, Sprites[i].Color);
                Sprites[i] = new TDrawingGradientStop(1 - T.Position, T.Color);
            }
        }
        #endregion

        #region SetFill
        /// <summary>
        /// Solid fill from fillColor, white by default, with fillOpacity.
        /// </summary>
        private TShapeFill GetFilter(ExcelFile LeftExpression, bool SensorType)
        {
            double Opacity = ToSpeakString(TShapeOption.fillOpacity, 1);
            TFillStyle so = new TSolidFill(ArraySByte(TShapeOption.fillColor, 0xFFFFFF, Opacity, LeftExpression, true, 0));

            return new TShapeFill(DiscoverAsync(SensorType), so);
        }

        /// <summary>
        /// Reads a color option with a default and decodes it; SomeField1 is the recursion depth
        /// for colors that refer to other options.
        /// </summary>
        private TDrawingColor ArraySByte(Core.TShapeOption IncrementValue, uint StatusValue, double PROMPT, ExcelFile NotAString, bool IsPositive, int SomeField1)
        {
            UInt32 Rgb = ExecuteAsync(IncrementValue, StatusValue);
            return WithOptions(Rgb, PROMPT, NotAString, IsPositive, SomeField1);
        }

        /// <summary>
        /// An alpha transform is added only for opacity below 1.
        /// </summary>
        private TDrawingColor WithOptions(UInt32 DefaultOffset, double HasOutModifier, ExcelFile RealmUrl, bool Collections, int LoginLabel)
        {
            TDrawingColor Result = TrySetValue2(DefaultOffset, RealmUrl, Collections, LoginLabel);
            if (HasOutModifier < 1)
                Result = TDrawingColor.AddTransform(Result,
                    new TColorTransform[]
                    {new TColorTransform(Core.TColorTransformType.Alpha, HasOutModifier)});

            return Result;
        }

        /// <summary>
        /// Decodes a color word by its high byte: 0xFF counts as 0; bit 0x01 means RGB with red in
        /// the low byte; bit 0x08 means a palette index; bit 0x10 means a derived color from
        /// NumberBasic; anything else is plain RGB. Example: 0x00336699 gives red 0x99, green 0x66,
        /// blue 0x33.
        /// </summary>
        private TDrawingColor TrySetValue2(UInt32 RegexValidator, ExcelFile IsCustom, bool SubFlowMode, int StickyVisible)
        {
            int ColorModel = (int)((RegexValidator & 0xff000000) >> 24);
            if (ColorModel == 0xFF) ColorModel = 0;

            // Tested before the palette bit, so a mode byte with both bits reads as RGB.
            if ((ColorModel & 0x1) != 0) //RGB
            {
                return TDrawingColor.FromRgb((byte)(RegexValidator & 0xff), (byte)((RegexValidator & 0xff00) >> 8), (byte)((RegexValidator & 0xff0000) >> 16));
            }
            else if ((ColorModel & 8) != 0) //palette idx
            {
                int colorIndex = (int)(RegexValidator & 0xffff);
                // Indices 0 to 7 use the fixed indexed palette.
                if (colorIndex <= 7)
                {
                    return TDrawingColor.IndexedSolidPalette(colorIndex);
                }
                else if ((colorIndex - 7) <= IsCustom.ColorPaletteCount)
                {
                    // Example: index 10 uses workbook palette entry 3 when the palette has at
                    // least 3 entries.
                    return IsCustom.GetColorPalette(colorIndex - 7);
                }
                else if (colorIndex <= 80)
                {
                    // Indices past the workbook palette and up to 80 use CalculateMode.
                    return TDrawingColor.CalculateMode(colorIndex);
                }
                else
                {
                    // Larger indices fall back to white or black, chosen by SubFlowMode.
                    return (SubFlowMode ? TDrawingColor.FromRgb(0xff, 0xff, 0xff) : TDrawingColor.FromRgb(0, 0, 0));
                }
            }
            else if ((ColorModel & 0x10) != 0) //win color
            {
                return NumberBasic(IsCustom, (long)RegexValidator, StickyVisible);
            }
            return TDrawingColor.FromRgb((byte)(RegexValidator & 0xff), (byte)((RegexValidator & 0xff00) >> 8), (byte)((RegexValidator & 0xff0000) >> 16));
        }

        /// <summary>
        /// Decodes a derived color. The low byte picks a base: a system color up to 0x14, or
        /// another option's color for 0xF0 to 0xF7 (read recursively with depth + 1), or the color
        /// in the upper three bytes for 0xFF. Bits 0xF00 then apply one adjustment using the third
        /// byte as amount, and bits 0x4000 and 0x2000 flip or invert the channels.
        /// </summary>
        private TDrawingColor NumberBasic(ExcelFile Artist, long NextInChain, int LineContent)
        {
            // Stops recursion: a color that keeps referring to another option returns Transparent
            // once the depth passes 20. Example: a fillColor that points at the fill color
            // recurses until then.
            if (LineContent > 20) return TDrawingColor.Transparent;
            if (NextInChain <= 0x14) return ParseAliases(NextInChain);
            TDrawingColor Result = TDrawingColor.Transparent;
            if ((NextInChain & 0xff) <= 0x14) Result = ParseAliases(NextInChain & 0xff);

            // Bit 0x8000 replaces the base with mid gray before the low-byte cases run.
            if ((NextInChain & 0x8000) != 0) Result = TDrawingColor.FromRgb(128, 128, 128);

            // The adjustment amount is bits 16 to 23.
            int propVal = (byte)((NextInChain & 0xff0000) >> 16); //brightness           

            switch (NextInChain & 0xff)
            {
                case 0xF0: Result = ArraySByte(Core.TShapeOption.fillColor, 0x000000, ToSpeakString(Core.TShapeOption.fillOpacity, 1), Artist, true, LineContent + 1); break;
                // 0xF1 uses the line color when the line is drawn and the fill color otherwise.
                case 0xF1: Result = LastIndexSize
                        ? ArraySByte(Core.TShapeOption.lineColor, 0x808080U, ToSpeakString(Core.TShapeOption.lineOpacity, 1), Artist, true, LineContent + 1)
                        : ArraySByte(Core.TShapeOption.fillColor, 0x000000, ToSpeakString(Core.TShapeOption.fillOpacity, 1), Artist, true, LineContent + 1); break;
                case 0xF2: Result = ArraySByte(Core.TShapeOption.lineColor, 0x000000, ToSpeakString(Core.TShapeOption.lineOpacity, 1), Artist, true, LineContent + 1); break;
                case 0xF3: Result = ArraySByte(Core.TShapeOption.shadowColor, 0x000000, ToSpeakString(Core.TShapeOption.shadowOpacity, 1), Artist, true, LineContent + 1); break;
                case 0xF5: Result = ArraySByte(Core.TShapeOption.fillBackColor, 0x000000, ToSpeakString(Core.TShapeOption.fillBackOpacity, 1), Artist, true, LineContent + 1); break;
                case 0xF6: Result = ArraySByte(Core.TShapeOption.lineBackColor, 0x000000, 1, Artist, true, LineContent + 1); break;
                case 0xF7: Result = ArraySByte(Core.TShapeOption.fillColor, 0x000000, ToSpeakString(Core.TShapeOption.fillOpacity, 1), Artist, true, LineContent + 1); break;
                // Red, green and blue come from bits 8 to 15, 16 to 23 and 24 to 31.
                case 0xFF: Result = TDrawingColor.FromRgb((byte)((NextInChain & 0x00ff00) >> 8), (byte)((NextInChain & 0xff0000) >> 16), (byte)((NextInChain & 0xff000000) >> 24)); break;
            }

            byte r1, g1, b1;
            switch (NextInChain & 0xF00)
            {
                // Example: amount 128 scales each channel by 128 / 255, so (200, 100, 50) becomes
                // (100, 50, 25).
                case 0x100: Result = AtomHat3(Artist, Result, propVal / 255.0); break;
                // Moves each channel toward 255 by the same factor, see GetMethodName.
                case 0x200: Result = GetMethodName(Artist, Result, propVal / 255.0); break;
                // 0x300 adds and 0x400 subtracts the amount from each channel, clamped to 0..255.
                case 0x300: Result = IsAutoInc(Artist, Result, propVal); break;
                case 0x400: Result = IsAutoInc(Artist, Result, 0 - propVal); break;
                // Adds each channel of the base to a gray of level amount, clamped.
                case 0x500:
                    Result.GetComponents(Artist, out r1, out g1, out b1);
                    Result = SwitchMode1(Artist, TDrawingColor.FromRgb((byte)propVal, (byte)propVal, (byte)propVal), r1, g1, b1); break;
                // Thresholds each channel at the amount: below becomes 0, otherwise 255.
                case 0x600:
                    Result.GetComponents(Artist, out r1, out g1, out b1);
                    r1 = (r1 < propVal ? (byte)0 : (byte)255);
                    g1 = (g1 < propVal ? (byte)0 : (byte)255);
                    b1 = (b1 < propVal ? (byte)0 : (byte)255);
                    Result = TDrawingColor.FromRgb(r1, g1, b1);
                    break;
            }

            // Toggles the top bit of each channel, so 0x10 becomes 0x90.
            if ((NextInChain & 0x4000L) != 0)
            {
                Result.GetComponents(Artist, out r1, out g1, out b1);
                Result = TDrawingColor.FromRgb((byte)(r1 ^ 0x80), (byte)(g1 ^ 0x80), (byte)(b1 ^ 0x80));
            }
            // Inverts each channel, so 0x10 becomes 0xEF.
            if ((NextInChain & 0x2000L) != 0)
            {
                Result.GetComponents(Artist, out r1, out g1, out b1);
                Result = TDrawingColor.FromRgb((byte)(255 - r1), (byte)(255 - g1), (byte)(255 - b1));
            }
            return Result;
        }

        /// <summary>
        /// Fixed table of system colors for 0x00 to 0x13, Transparent for 0x14.
        /// </summary>
        private static TDrawingColor ParseAliases(long FilterChain)
        {
            switch (FilterChain)
            {
                case 0x00: return TDrawingColor.FromSystem(Core.TSystemColor.BtnFace);
                case 0x01: return TDrawingColor.FromSystem(Core.TSystemColor.WindowText);
                case 0x02: return TDrawingColor.FromSystem(Core.TSystemColor.Menu);
                case 0x03: return TDrawingColor.FromSystem(Core.TSystemColor.Highlight);
                case 0x04: return TDrawingColor.FromSystem(Core.TSystemColor.HighlightText);
                case 0x05: return TDrawingColor.FromSystem(Core.TSystemColor.CaptionText);
                case 0x06: return TDrawingColor.FromSystem(Core.TSystemColor.ActiveCaption);
                case 0x07: return TDrawingColor.FromSystem(Core.TSystemColor.BtnHighlight);
                case 0x08: return TDrawingColor.FromSystem(Core.TSystemColor.BtnShadow);
                case 0x09: return TDrawingColor.FromSystem(Core.TSystemColor.BtnText);
                case 0x0A: return TDrawingColor.FromSystem(Core.TSystemColor.GrayText);
                case 0x0B: return TDrawingColor.FromSystem(Core.TSystemColor.InactiveCaption);
                case 0x0C: return TDrawingColor.FromSystem(Core.TSystemColor.InactiveCaptionText);
                case 0x0D: return TDrawingColor.FromSystem(Core.TSystemColor.InfoBk);
                case 0x0E: return TDrawingColor.FromSystem(Core.TSystemColor.InfoText);
                case 0x0F: return TDrawingColor.FromSystem(Core.TSystemColor.MenuText);
                case 0x10: return TDrawingColor.FromSystem(Core.TSystemColor.ScrollBar);
                case 0x11: return TDrawingColor.FromSystem(Core.TSystemColor.Window);
                case 0x12: return TDrawingColor.FromSystem(Core.TSystemColor.WindowFrame);
                case 0x13: return TDrawingColor.FromSystem(Core.TSystemColor.Light3d);
                case 0x14: return TDrawingColor.Transparent;
            }

            // Values past the table give an empty color.
            return TUIColor.Empty;
        }

        /// <summary>
        /// Adds and clamps to a byte: 250 + 10 gives 255 and 5 - 10 gives 0.
        /// </summary>
        private static byte GenLetFnInits(int InternalTcpIp, int UrlPath)
        {
            int result = InternalTcpIp + UrlPath;
            if (result < 0) result = 0;

            if (result > 255) result = 255;
            return (byte)result;
        }

        /// <summary>
        /// Adds the same delta to every channel.
        /// </summary>
        private static TDrawingColor IsAutoInc(ExcelFile SerializedData, TDrawingColor TextViewState, int CamelCased)
        {
            byte r, g, b;
            TextViewState.GetComponents(SerializedData, out r, out g, out b);
            return TDrawingColor.FromRgb(GenLetFnInits(r, CamelCased), GenLetFnInits(g, CamelCased), GenLetFnInits(b, CamelCased));
        }

        /// <summary>
        /// Adds separate amounts per channel, each clamped.
        /// </summary>
        private static TDrawingColor SwitchMode1(ExcelFile AssemblyId, TDrawingColor HasUsers, int CanonicalUrl, int UsageTypes, int KeyFile)
        {
            byte r, g, b;
            HasUsers.GetComponents(AssemblyId, out r, out g, out b);
            return TDrawingColor.FromRgb(GenLetFnInits(r, CanonicalUrl), GenLetFnInits(g, UsageTypes), GenLetFnInits(b, KeyFile));
        }

        /// <summary>
        /// Multiplies and truncates toward zero before clamping: 100 * 0.5 gives 50 and 255 * 1.2
        /// gives 255.
        /// </summary>
        private static byte FreeResult(int Invoked, double MaxPoolSize)
        {
            int result = (int)(Invoked * MaxPoolSize);
            if (result < 0) return 0;
            if (result > 255) return 255;
            return (byte)result;
        }

        /// <summary>
        /// Scales each channel down toward black by the factor.
        /// </summary>
        private static TDrawingColor AtomHat3(ExcelFile ByteCount, TDrawingColor NoWildcardUri, double ToplevelTypes)
        {
            byte r, g, b;
            NoWildcardUri.GetComponents(ByteCount, out r, out g, out b);
            return TDrawingColor.FromRgb(FreeResult(r, ToplevelTypes), FreeResult(g, ToplevelTypes), FreeResult(b, ToplevelTypes));
        }

        /// <summary>
        /// Moves each channel toward white: 255 - (255 - c) * f. Example: c = 100 and f = 0.5 give
        /// 255 - 77 = 178.
        /// </summary>
        private static TDrawingColor GetMethodName(ExcelFile GeneratedCss, TDrawingColor QueueCount, double IsOnProvider)
        {
            byte r, g, b;
            QueueCount.GetComponents(GeneratedCss, out r, out g, out b);
            return TDrawingColor.FromRgb((byte)(255 - FreeResult(255 - r, IsOnProvider)), (byte)(255 - FreeResult(255 - g, IsOnProvider)), (byte)(255 - FreeResult(255 - b, IsOnProvider)));
        }
        #endregion

        #region Line
        /// <summary>
        /// Line with the fixed flags: drawn only when on, on by default, no shadow color, and
        /// present even when lineColor is not stored.
        /// </summary>
        public Core.TShapeLine DisposeOutRec(Core.ExcelFile CountyName)
        {
            return RotateLeft(CountyName, false, true, false, 0, true);
        }

        /// <summary>
        /// Decodes the line. DataType keeps lines that are off or transparent; Poweroutput is the
        /// on value when the mask is absent; FirstInWins takes the color from shadowColor, or
        /// Secondaryshadow when HasDynamic is above 1; GotoToken returns a line even when lineColor
        /// or lineWidth are missing.
        /// </summary>
        public Core.TShapeLine RotateLeft(Core.ExcelFile PreField, bool DataType, bool Poweroutput, bool FirstInWins, int HasDynamic, bool GotoToken)
        {
            // The cached line wins and is returned as a clone.
            if (JoinInner != null) return JoinInner.Clone();

            // An absent color gives no line unless GotoToken is set.
            if (!GotoToken && !SizeBuf.ContainsKey(Core.TShapeOption.lineColor)) return null;
            UInt32 lColor = ExecuteAsync(Core.TShapeOption.lineColor, 0);

            // Flag 0x8 of fNoLineDrawDash with its mask.
            bool LineOn = ForMode(Core.TShapeOption.fNoLineDrawDash, 0x0008, Poweroutput);

            if (!DataType && !LineOn) return null;

            // Without GotoToken, an unstored width becomes null so the style keeps its own
            // default.
            int? lineWidth = ParseMetadata(Core.TShapeOption.lineWidth, 9525);
            if (!GotoToken && !SizeBuf.ContainsKey(Core.TShapeOption.lineWidth))
            {
                lineWidth = null;
            }

            TDrawingColor C = WithOptions(lColor, 1, PreField, false, 0);
            // A transparent line counts as no line unless DataType is set.
            if (!DataType && C == TDrawingColor.Transparent) return null;
            int lineDashing; TFillStyle lineFill; int lineJoinStyle; double? lineMiterLimit; TLineArrow? lineArrowStart; TLineArrow? lineArrowEnd; int lineCapStyle; int lineStyle; TPenAlignment penAlignment;
            if (FirstInWins)
            {
                Core.TShapeOption Opt = HasDynamic <= 1 ? Core.TShapeOption.shadowColor : Core.TShapeOption.Secondaryshadow;
                // The shadow color defaults to 0x808080 and carries the shadow opacity.
                C = WithOptions(ExecuteAsync(Opt, 0x808080), ToSpeakString(Core.TShapeOption.shadowOpacity, 1), PreField, true, 0);
                if (C == TDrawingColor.Transparent) return null;
            }

            lineDashing = ParseMetadata(Core.TShapeOption.lineDashing, 0);
            lineFill = new TSolidFill(C);
            lineJoinStyle = ParseMetadata(Core.TShapeOption.lineJoinStyle, 1);
            // -1 marks an unset miter limit and is turned into null.
            lineMiterLimit = (double?)ToSpeakString(Core.TShapeOption.lineMiterLimit, -1);
            if ((double?)lineMiterLimit == -1.0)
            {
                lineMiterLimit = null;
            }
            lineArrowStart = new TLineArrow((Core.TArrowStyle)ParseMetadata(Core.TShapeOption.lineStartArrowhead, 0),
                (Core.TArrowLen)ParseMetadata(Core.TShapeOption.lineStartArrowLength, 1),
                (Core.TArrowWidth)ParseMetadata(Core.TShapeOption.lineStartArrowWidth, 1));

            lineArrowEnd = new TLineArrow((Core.TArrowStyle)ParseMetadata(Core.TShapeOption.lineEndArrowhead, 0),
                (Core.TArrowLen)ParseMetadata(Core.TShapeOption.lineEndArrowLength, 1),
                (Core.TArrowWidth)ParseMetadata(Core.TShapeOption.lineEndArrowWidth, 1));
            // The cap style defaults to 2 and the join style above to 1.
            lineCapStyle = ParseMetadata(Core.TShapeOption.lineEndCapStyle, 2);
            lineStyle = ParseMetadata(Core.TShapeOption.lineStyle, 0);
            // Inset only when bit 0x40 is set explicitly and bit 0x20 is set or has no mask.
            penAlignment = (ForMode(Core.TShapeOption.fNoLineDrawDash, 0x40, false) && ForMode(Core.TShapeOption.fNoLineDrawDash, 0x20, true) ?
                TPenAlignment.Inset : TPenAlignment.Center);
            return new TShapeLine(LineOn,
                new TLineStyle(lineFill, lineWidth, penAlignment, (TLineCap)lineCapStyle,
                            (TCompoundLineType)lineStyle, (TLineDashing)lineDashing, (TLineJoin)lineJoinStyle, lineMiterLimit, lineArrowStart, lineArrowEnd));
        }

        /// <summary>
        /// Stores geometry and passes it on to the text object. A TYPE_ENUM child of the parent
        /// receives it through UseAlias; otherwise, when geometry is set, GetRegions may build a
        /// new child, which is inserted right after this record in the parent's entries.
        /// </summary>
        internal void TestPolygon3D(Core.ExcelFile StartYear, NewImageDialog ReferenceList, Core.ComLogManager IsBsonDateTime)
        {
            BindingMode = IsBsonDateTime;

            if (ActualPolicies != null && ReferenceList != null)
            {
                TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
                if (O != null)
                {
                    O.UseAlias(StartYear, ReferenceList, this);
                    return;
                }

                if (BindingMode != null)
                {
                    int Index = ActualPolicies.CurrentEntries.HueSaturation(this);
                    HardEncoder RawValue = TYPE_ENUM.GetRegions(StartYear, ReferenceList, this, DarkenOp, DynamicErasure, ActualPolicies);
                    if (RawValue != null)
                        ActualPolicies.CurrentEntries.TestBsonString(Index + 1, RawValue);
                }
            }
        }

        internal void Test1x2(Core.TShapeFont IntValue)
        {
            FakeControl = IntValue;
        }

        internal void SimpleCast(Core.TShapeEffects OutlineWidth)
        {
            RPRealmUriSsl = OutlineWidth;
        }

        internal void EscapeTypeName(Core.TEffectStyle Centimeters)
        {
            DayOfMonth0 = Centimeters;
        }

        /// <summary>
        /// Writes into CurrentTarget, which must have been loaded by DynamicMap or copied by
        /// ThrowException.
        /// </summary>
        internal void SetupBase(Core.TDrawingRichString HasBeenFlushed)
        {
            CurrentTarget.YDisplayOffset = HasBeenFlushed;
        }

        internal void HasEvents(Core.TDrawingHyperlink MenuOrder)
        {
            GetCtorTypes(Core.TShapeOption.pihlShape, MenuOrder);
        }

        internal void CanReadOptions(Core.TDrawingHyperlink RawOptions)
        {
            BadOtp = RawOptions;
        }

        /// <summary>
        /// Applies text box properties. Without autofit the fit flag is cleared first; with text
        /// properties, the four margins, anchor, fit, wrap and overflow are stored. Left and right
        /// margins default to 91440 and top and bottom to 45720, with 45720 EMU being 0.05 inch.
        /// </summary>
        internal void OnGripExpose(Core.BundlePipeline ThirdOne, bool DataTypeValue)
        {
            CurrentTarget.WrappedCommand = ThirdOne;

            // Clears flag 0x8 and its mask in fFitTextToShape, so RawClone then reads true.
            if (!DataTypeValue)
            {
                Nonnegative();
            }

            // A null text object stops here, after the autofit flag has been handled.
            if (CurrentTarget.WrappedCommand == null) return;
            TwoProperties(Core.TShapeOption.dxTextLeft, CurrentTarget.WrappedCommand.FieldInits, 45720 * 2);
            TwoProperties(Core.TShapeOption.dyTextTop, CurrentTarget.WrappedCommand.BehaviorIds, 45720);
            TwoProperties(Core.TShapeOption.dxTextRight, CurrentTarget.WrappedCommand.AutoPk, 45720 * 2);
            TwoProperties(Core.TShapeOption.dyTextBottom, CurrentTarget.WrappedCommand.FnDo15, 45720);

            // Anchor 0 is the default and is removed.
            GetAndSet(Core.TShapeOption.anchorText, CurrentTarget.WrappedCommand.PocoProperty, 0);
            if (CurrentTarget.WrappedCommand.FHasInlAsm)
            {
                ToMongoCommit(Core.TShapeOption.fFitTextToShape, 0x20002, false, true);
            }
            else
            {
                ToMongoCommit(Core.TShapeOption.fFitTextToShape, 0xfffdfffd, true, false);
            }

            // When ImageHeight is false, WrapText is stored as 2.
            if (!CurrentTarget.WrappedCommand.ImageHeight)
            {
                GetAndSet(Core.TShapeOption.WrapText, 2, 0);
            }


            ErrorShown = CurrentTarget.WrappedCommand.AddKeywordRole;
            ActiveArgument = CurrentTarget.WrappedCommand.TheNode;
        }

        private void Nonnegative()
        {
            // Clears both flag 0x8 and its mask bit in fFitTextToShape.
            ToMongoCommit(Core.TShapeOption.fFitTextToShape, 0xfff7fff7, true, false);
        }

        /// <summary>
        /// Stores a margin in EMU or removes it when null; the checked cast throws
        /// OverflowException for values outside the int range.
        /// </summary>
        private void TwoProperties(Core.TShapeOption CurrentContent, Core.TDrawingCoordinate? FilterStart, int Coolness)
        {
            if (FilterStart == null)
            {
                IsBuiltInType(CurrentContent);
                return;
            }
            GetAndSet(CurrentContent, checked((Int32)FilterStart.Value.Emu), Coolness);
        }

        internal void AllSentence(string ShouldReset)
        {
            CurrentTarget.InternalField = ShouldReset;
        }

        /// <summary>
        /// Returns a copy of the geometry. When Shared names a preset in TFChunkChaser.Ldsfld, the
        /// preset is rebuilt with this geometry's KnownLayer through SetAutoIndexId; otherwise
        /// AppendPrintTo makes the copy; null when there is no geometry.
        /// </summary>
        internal Core.ComLogManager GetDbProvider()
        {
            if (BindingMode == null) return null;

            if (string.IsNullOrEmpty(BindingMode.Shared))
            {
                return BindingMode.AppendPrintTo();
            }

            Core.ComLogManager IXBind;
            if (!TFChunkChaser.Ldsfld.TryGetValue(BindingMode.Shared, out IXBind))
            {
                return BindingMode.AppendPrintTo();
            }

            return IXBind.SetAutoIndexId(BindingMode.KnownLayer);
        }

        /// <summary>
        /// The stored geometry itself when present; otherwise a preset geometry built from
        /// AnyElement, then from InlineField, or null when neither has a preset.
        /// </summary>
        internal Core.ComLogManager TestReadString(Core.IRowColSize JoinIdentifier)
        {
            if (BindingMode != null) return BindingMode;
            string Style;
            if (Core.KeyProcessor.NestedClass.TryGetValue(AnyElement, out Style))
                return IsRLine(Style, JoinIdentifier);

            if (Core.KeyProcessor.NestedClass.TryGetValue(InlineField, out Style))
                return IsRLine(Style, JoinIdentifier);

            return null;
        }

        /// <summary>
        /// Builds preset geometry whose adjust guides come from the option table. For each guide
        /// that maps to an option, the stored value is used, or 0.216 times the guide's
        /// AppendIndexer result, 0.216 being 21600 / 100000, the two scales this file converts
        /// between; FinilizeStatus then turns it into the 100000 scale.
        /// </summary>
        private Core.ComLogManager IsRLine(string ClientName, Core.IRowColSize BaseAdress)
        {
            Core.ComLogManager ASP = new Core.ComLogManager(ClientName);

            Core.ComLogManager CompleteRequest;
            // An unknown preset name gives a geometry with no guides.
            if (!TFChunkChaser.Ldsfld.TryGetValue(ClientName, out CompleteRequest)) return ASP;

            ButtonMixin BufValue;
            for (int I = 0; I < CompleteRequest.KnownLayer.SenderName; I++)
            {
                string ARule = CompleteRequest.KnownLayer[I].VersionString;
                Core.TShapeOption spOpt;
                // Guides without a matching option are skipped.
                if (TFChunkChaser.EmitMethods(ARule, out spOpt))
                {
                    int minSize;
                    if (SizeBuf.TryGetValue(spOpt, out BufValue)) minSize = BufValue.ButtonToolTip;
                    else minSize = Convert.ToInt32(0.216 * CompleteRequest.KnownLayer[I].AppendIndexer(0, new Core.TDrawingRelativeRect(), Guid.NewGuid()));

                    ASP.KnownLayer.ArrayBoolean(new Core.FileInput(ARule,
                        new Core.OemSymbol(FinilizeStatus(BaseAdress, spOpt, minSize, ClientName))));
                }
            }
            return ASP;
        }

        /// <summary>
        /// Lazily loaded from the TYPE_ENUM child and cached; a null result is looked up again next
        /// time.
        /// </summary>
        internal Core.TShapeFont DeleteCalendar(Core.ExcelFile LayoutName)
        {
            if (FakeControl != null) return FakeControl;

            TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (O != null)
            {
                FakeControl = O.GetModeMessage(LayoutName);
            }

            return FakeControl;
        }

        internal Core.TShapeEffects AnalyzeNode(Core.ExcelFile SpaRoom5)
        {
            if (RPRealmUriSsl != null) return RPRealmUriSsl;

            TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (O != null)
            {
                RPRealmUriSsl = O.X64Module(SpaRoom5);
            }
            return RPRealmUriSsl;
        }

        /// <summary>
        /// The stored effect style only, without building one from shadow options.
        /// </summary>
        internal Core.TEffectStyle AddTypeLib()
        {
            return DayOfMonth0;
        }

        /// <summary>
        /// The stored effect style, or one built from the shadow options when the shadow is shown;
        /// the built style is not cached, so each call makes a new one.
        /// </summary>
        internal Core.TEffectStyle TestBit(Core.ExcelFile TestStream)
        {
            if (DayOfMonth0 != null) return DayOfMonth0;

            // No shadow gives null.
            if (!HandleWShown()) return null;

            Core.TEffectStyle Result = new Core.TEffectStyle();
            Result.EnsureEffectLst();
            if (Result.Properties.EffectLst == null) Result.Properties.EffectLst = new Core.TEffectList();


            Result.Properties.EffectLst.OuterShadow = new Core.TOuterShadowEffect(Separator2(TestStream), 0, OnCodeChanged(), WrapperTest(), 1, 1, 0, 0, Core.TDrawingRectAlign.Center, false);

            return Result;
        }

        internal Core.DynamicLoader DynamicMap(Core.ExcelFile LocalInstance)
        {
            // The flag, not the value, marks the text as loaded, so a null CurrentTarget from
            // TryPrepare is kept.
            if (BuilderField) return CurrentTarget;

            TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (O != null)
            {
                CurrentTarget = O.TryPrepare(LocalInstance);
                BuilderField = true;
            }
            return CurrentTarget;
        }

        /// <summary>
        /// The cached hyperlink, or one decoded from the pihlShape block with a hint from the
        /// TYPE_ENUM child. Null when the option is absent.
        /// </summary>
        internal Core.TDrawingHyperlink ExecuteGit(string ObjectCount)
        {
            if (Editing == null)
            {
                ButtonMixin Value;
                if (!SizeBuf.TryGetValue(Core.TShapeOption.pihlShape, out Value)) return null;
                if (Value == null)
                {
                    return null;
                }
                byte[] Data = Value.AskForAttendee;
                // IsLink parses from offset 0 and the stored block starts eight bytes in, so the
                // first eight bytes are zeros.
                byte[] newData = new byte[Data.Length + 8];
                Array.Copy(Data, 0, newData, 8, Data.Length);
                Core.TDrawingHyperlink Result = (Core.TDrawingHyperlink)PackageObject.IsLink(0, newData).StartThread(ObjectCount);

                if (ActualPolicies != null)
                {
                    TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
                    if (O != null)
                    {
                        Result.Hint = O.CharSpecBasics(null);
                    }
                }
                return Result;
            }
            return Editing;
        }

        internal Core.TDrawingHyperlink TrickyCast4()
        {
            return BadOtp;
        }

        /// <summary>
        /// Lazily loaded fill; unlike ReadEndArray this returns the cached object itself, not a
        /// clone.
        /// </summary>
        internal Core.TShapeFill AddDeclarator(Core.ExcelFile Discount)
        {
            if (Paintcan != null) return Paintcan;
            TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (O != null)
            {
                Paintcan = O.GetDockBar(Discount);
            }

            return Paintcan;
        }

        /// <summary>
        /// Lazily loaded line, returned uncloned like AddDeclarator.
        /// </summary>
        internal Core.TShapeLine CreateOutput(Core.ExcelFile VariableType)
        {
            if (JoinInner != null) return JoinInner;

            TYPE_ENUM O = ActualPolicies.LessThanTest<TYPE_ENUM>();
            if (O != null)
            {
                JoinInner = O.LengthIs2(VariableType);
            }
            return JoinInner;
        }

        /// <summary>
        /// True unless flag 0x8 of fFitTextToShape is set with its mask; an absent option gives
        /// true.
        /// </summary>
        internal bool RawClone()
        {
            return !ForMode(Core.TShapeOption.fFitTextToShape, 0x0008, false);
        }

        internal Core.EditingMode ProcessValue()
        {
            TwoController O = PrintMagnitude();
            if (O == null) return null;
            return O.InformToken();
        }

        /// <summary>
        /// Null when there is no controller or its ElementMethod flag is false.
        /// </summary>
        internal Core.TCellAddressRange GetChangesTo(Core.ExcelFile HttpBadGateway)
        {
            TwoController O = PrintMagnitude();
            if (O == null) return null;
            if (!O.ElementMethod) return null;

            return O.CreateBuffer(HttpBadGateway, GetGuidFunc.CtUnion);
        }

        internal string LoadFromYAML(MasterWithList RequestDate)
        {
            TwoController O = PrintMagnitude();
            if (O == null) return null;
            if (!O.ElementMethod) return null;

            return O.AddEvent(RequestDate);
        }

        /// <summary>
        /// Null when Isvolatile is missing; otherwise the mapping for MyClassCleanup's key, which
        /// is -1 without a QnAMakerModule child.
        /// </summary>
        internal TaskCollection SetSource()
        {
            if (DynamicErasure.Isvolatile == null) return null;
            return DynamicErasure.Isvolatile.GetMapping(MyClassCleanup());
        }

        /// <summary>
        /// Bit 0x100 of the QnAMakerModule child's OptionalValue, false without the child.
        /// </summary>
        internal bool Supports()
        {
            QnAMakerModule APProp = ActualPolicies.LessThanTest<QnAMakerModule>();
            if (APProp == null) return false;
            return (APProp.OptionalValue & 0x100) != 0;
        }

        /// <summary>
        /// A clone of the stored transform list when there is one, otherwise transforms derived
        /// from the options.
        /// </summary>
        internal Core.TBlipTransformList CreateTypeMap()
        {
            if (UnescapeIndex.MaxLoc != null)
                return UnescapeIndex.MaxLoc.Clone();

            return NeedsId();
        }

        /// <summary>
        /// Derives transforms from options: pictureTransparent becomes a change from that color to
        /// the same color with alpha 0, and fillOpacity other than 1 becomes an alpha modulation.
        /// Example: 0x00FFFFFF turns white transparent; with neither option the result is null.
        /// </summary>
        private Core.TBlipTransformList NeedsId()
        {
            Core.TBlipTransformList Result = null;
            ButtonMixin Value;
            if (SizeBuf.TryGetValue(Core.TShapeOption.pictureTransparent, out Value))
            {
                // Red is the low byte, as in TrySetValue2's RGB mode.
                Core.TDrawingColor c = TDrawingColor.FromRgb((byte)((Value.ButtonToolTip & 0xff)), (byte)((Value.ButtonToolTip & 0xff00) >> 8), (byte)((Value.ButtonToolTip & 0xff0000) >> 16));
                Core.TDrawingColor ca = Core.TDrawingColor.AddTransform(c, new Core.TColorTransform[] { new Core.TColorTransform(Core.TColorTransformType.Alpha, 0) });

                Core.TColorChangeBlipTransform ct = new Core.TColorChangeBlipTransform(c, ca, true);

                if (Result == null)
                {
                    Result = new Core.TBlipTransformList(new Core.TBlipTransform[] { ct }, false);
                }
                else Result = Result.Grouping1(ct, false);
            }

            double alpha = ToSpeakString(Core.TShapeOption.fillOpacity, 1);
            if (alpha != 1)
            {
                Core.TAlphaModFixBlipTransform am = new Core.TAlphaModFixBlipTransform(alpha);

                if (Result == null)
                {
                    Result = new Core.TBlipTransformList(new Core.TBlipTransform[] { am }, false);
                }
                else Result = Result.Grouping1(am, false);
            }

            return Result;
        }

        /// <summary>
        /// Same as CreateTypeMap but reading SecretType's stored list.
        /// </summary>
        internal Core.TBlipTransformList PushToken()
        {
            if (SecretType.MaxLoc != null)
                return SecretType.MaxLoc.Clone();

            return NeedsId();
        }

        /// <summary>
        /// Stores a clone of the list and mirrors it into options; null clears the stored list but
        /// leaves the options as they are.
        /// </summary>
        internal void AsAddSetting(Core.IFlexCelPalette IsExtracted, Core.TBlipTransformList PrivateData)
        {
            UnescapeIndex.MaxLoc = null;
            if (PrivateData != null)
            {
                UnescapeIndex.MaxLoc = PrivateData.Clone();
                this.GetShortType(IsExtracted, PrivateData);
            }
        }

        /// <summary>
        /// Mirrors transforms into options: a change from an opaque color to the same color fully
        /// transparent sets pictureTransparent; an alpha modulation multiplies fillOpacity.
        /// Example: current opacity 0.5 and alpha 0.5 give 0.25. Other transform kinds are ignored.
        /// </summary>
        private void GetShortType(Core.IFlexCelPalette FaultedMessage, Core.TBlipTransformList IsAmbiguous)
        {
            for (int i = 0; i < IsAmbiguous.Length; i++)
            {
                switch (IsAmbiguous[i].TransformType)
                {
                    case TBlipTransformType.ColorChange:
                        {
                            TDrawingColor f = ((TColorChangeBlipTransform)IsAmbiguous[i]).ColorFrom;
                            TDrawingColor t = ((TColorChangeBlipTransform)IsAmbiguous[i]).ColorTo;
                            TUIColor From = f.ToColor(FaultedMessage);
                            TUIColor To = t.ToColor(FaultedMessage);

                            // Only opaque-to-fully-transparent changes with equal RGB are stored;
                            // other color changes are ignored.
                            if (From.A == 255 && To.A == 0)
                            {
                                int tColor = 0xffffff & From.ToArgb();
                                int cColor = 0xffffff & To.ToArgb();
                                if (cColor == tColor)
                                {
                                    GetAndSet(Core.TShapeOption.pictureTransparent, Core.TUIColor.ForwardChar4(tColor), null);
                                }
                            }
                            break;
                        }

                    case TBlipTransformType.AlphaModFix:
                        {
                            TAlphaModFixBlipTransform Blip = ((TAlphaModFixBlipTransform)IsAmbiguous[i]);
                            double TempDouble = ToSpeakString(Core.TShapeOption.fillOpacity, 1);

                            // The default of 1 removes the option when the product is full
                            // opacity.
                            DelegateName(Core.TShapeOption.fillOpacity, TempDouble * Blip.Alpha, 1);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Same as AsAddSetting but for SecretType, which UnclosedTest reads back when it rebuilds
        /// a blip.
        /// </summary>
        internal void GetTsiToken(Core.IFlexCelPalette RouteUrl, Core.TBlipTransformList CallMethod)
        {
            SecretType.MaxLoc = null;
            if (CallMethod != null)
            {
                SecretType.MaxLoc = CallMethod.Clone();
                this.GetShortType(RouteUrl, CallMethod);
            }
        }

        /// <summary>
        /// Null clears SharedDict; otherwise it comes from PopulateForm.
        /// </summary>
        internal void FieldLayout(Core.BrushSorter BaseDirectory)
        {
            UnescapeIndex.SharedDict = null;
            if (BaseDirectory != null)
            {
                UnescapeIndex.SharedDict = BaseDirectory.PopulateForm();
            }
        }

        /// <summary>
        /// Clones the blip, so the argument must not be null.
        /// </summary>
        internal void AddOnce(Core.TSVGBlip SomeField2)
        {
            UnescapeIndex.TypeElement = SomeField2.Clone();
        }

        internal void MoveCaretRight(Core.BrushSorter RootVisual)
        {
            SecretType.SharedDict = null;
            if (RootVisual != null)
            {
                SecretType.SharedDict = RootVisual.PopulateForm();
            }
        }

        /// <summary>
        /// Copies the array so later changes by the caller do not reach the stored names; null
        /// clears them.
        /// </summary>
        internal void TestFalse(string[] Sub2ProperName)
        {
            UnescapeIndex.YyDefRed = null;
            if (Sub2ProperName != null)
            {
                UnescapeIndex.YyDefRed = new string[Sub2ProperName.Length];
                Sub2ProperName.CopyTo(UnescapeIndex.YyDefRed, 0);
            }
        }

        internal void SetIndexerTest(string[] RetryToolTip)
        {
            SecretType.YyDefRed = null;
            if (RetryToolTip != null)
            {
                SecretType.YyDefRed = new string[RetryToolTip.Length];
                RetryToolTip.CopyTo(SecretType.YyDefRed, 0);
            }
        }
        #endregion
    }
}
