/*
 * Wraps the PDF output stream, through a signing RouteAttribute when a signature is given, and
 * sends each write to one of three places: an open BitAccess buffer, CheckVarName while Editing is
 * on, or the stream itself. Positive opens a buffer, Ignored counts entries into it and restarts
 * it when it grows, and FindUsesLimit hands it to BitAccess.HomeIs, which writes back through this
 * object. The version given at construction decides whether buffering can happen, and the type
 * decides KeepRule.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class LazyInit: IDisposable
    {
        private Stream IsStatic;
        /// <summary>
        /// Same object as IsStatic when signing, otherwise null, so RetrieveRowKey, PopColor and
        /// TestMethodName only work with a signature.
        /// </summary>
        private RouteAttribute WriterSource;

        private bool InjectedEdge = false;

        private EnumValue CheckVarName;
        /// <summary>
        /// True while AfterEnd is still owed; the next direct or CheckVarName write, CompileScript
        /// or ReadMethodBody emits it first and clears the flag.
        /// </summary>
        internal bool AppVirtualPath;
        private byte[] AfterEnd;
        private TPdfSignature HandleProject;
        private TPdfSigner YOffsetBasis;
        private TPdfType TimeDateStamp;

        private BitAccess SpriteList = null;
        /// <summary>
        /// True while the buffer is being emitted, which turns Summary off.
        /// </summary>
        private bool AtLineStart;

        private bool RaiseException;
        private TPdfVersion InstanceSeed;

        internal LazyInit(Stream ForToken, TPdfSignature UnexpectedType, TPdfType TypeInstance, bool ShowRoot, TPdfVersion AppliesTo)
        {
            this.TimeDateStamp = TypeInstance;
            this.InstanceSeed = AppliesTo;

            AfterEnd = VBLexer.Field3.GetBytes(ConfirmOrder.GetResolver(TPdfToken.CommandEndText) + ConfirmOrder.BuildInfo);

            HandleProject = UnexpectedType;

            if (HandleProject != null)
            {
                // A signature needs a SignerFactory; without one construction throws.
                if (HandleProject.SignerFactory != null)
                    YOffsetBasis = HandleProject.SignerFactory.CreateSigner();
                else
                {
                    PdfMessages.ThrowException(PdfErr.ErrUnassingedSignerFactory);
                }
            }

            if (YOffsetBasis == null)
                IsStatic = ForToken;
            else
            {
                IsStatic = new RouteAttribute(ForToken, YOffsetBasis);
            }

            WriterSource = IsStatic as RouteAttribute;
            RaiseException = ShowRoot;
        }

        public bool DefaultLabel
        {
            get
            {
                return HandleProject != null;
            }
        }

        public bool Editing
        {
            get
            {
                return InjectedEdge;
            }
            set
            {
                // Only changes act: switching on creates CheckVarName once and calls
                // CustomMarshal2, switching off passes IsStatic to DeleteById; setting the current
                // value again does nothing.
                if (value && !InjectedEdge)
                {
                    if (CheckVarName == null) CheckVarName = new EnumValue();
                    CheckVarName.CustomMarshal2();
                }
                else if (!value && InjectedEdge)
                {
                    if (CheckVarName != null) CheckVarName.DeleteById(IsStatic);
                }
                InjectedEdge = value;
            }
        }

        /// <summary>
        /// Runs the bytes through a fresh EnumValue into memory and returns the result, touching no
        /// instance state.
        /// </summary>
        public static byte[] LowerCaseTest(byte[] IfToken)
        {
            using (EnumValue d = new EnumValue())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    d.MakeUsingScope(IfToken, 0, ms);
                    return ms.ToArray();
                }
            }
        }

        public void CompileScript()
        {
            if (InjectedEdge)
            {
                if (AppVirtualPath)
                {
                    CheckVarName.DoOneTimeSetUp(AfterEnd, 0, IsStatic);

                    AppVirtualPath = false;
                }
            }
            else if (AppVirtualPath)
            {
                IsStatic.Write(AfterEnd, 0, AfterEnd.Length);
                AppVirtualPath = false;
            }
        }

        public void RemoveFolding(byte[] Targets)
        {
            UpsertMany(Targets, 0, Targets.Length);
        }

        public void UpsertMany(byte[] EscapeChar, int ViewType, int DarkColor)
        {
            // While a buffer is open, bytes go only to SpriteList and an owed AfterEnd stays owed.
            if (Summary)
            {
                SpriteList.DwordMod(EscapeChar, ViewType, DarkColor);
                return;
            }

            if (InjectedEdge)
            {
                if (AppVirtualPath)
                {
                    CheckVarName.DoOneTimeSetUp(AfterEnd, 0, IsStatic);

                    AppVirtualPath = false;
                }

                CheckVarName.GetSession(EscapeChar, ViewType, DarkColor, IsStatic);
            }
            else
            {
                if (AppVirtualPath)
                {
                    IsStatic.Write(AfterEnd, 0, AfterEnd.Length);
                    AppVirtualPath = false;
                }

                IsStatic.Write(EscapeChar, ViewType, DarkColor);
            }
        }

        /// <summary>
        /// Emits any owed AfterEnd so the returned stream holds everything written so far.
        /// </summary>
        public Stream ReadMethodBody()
        {
            CompileScript();
            return IsStatic;
        }

        public long WriterType
        {
            get
            {
                return IsStatic.Length;
            }
        }

        public long FileFound
        {
            get
            {
                return IsStatic.Position;
            }
        }

        public long RetrieveRowKey
        {
            get
            {
                return WriterSource.RecentData;
            }
        }

        public void PopColor(int Latitude)
        {
            WriterSource.DetectFileType(Latitude);
        }

        public void TestMethodName(byte[] Sub2ProperName, int SourceCodeLine)
        {
            WriterSource.TestAll(Sub2ProperName, SourceCodeLine);
        }

        internal int LoadSession()
        {
            // Needs a signer; YOffsetBasis is null without a signature.
            return YOffsetBasis.EstimateLength();
        }

        internal bool Summary
        {
            get
            {
                return SpriteList != null && !AtLineStart;
            }
        }


        internal void Positive(CustomProfile1 StepExpression)
        {
            // Version 1.3 output never opens a buffer, so Summary stays false and writes go
            // straight out.
            if (InstanceSeed == TPdfVersion.Ver1Point3) return;
            FindUsesLimit(StepExpression);
            SpriteList = new BitAccess(RaiseException);
        }

        internal void FindUsesLimit(CustomProfile1 SomeField1)
        {
            if (SpriteList != null)
            {
                // Set so writes that HomeIs makes back through this object reach the output
                // instead of re-entering the buffer; the finally block clears it even if HomeIs
                // throws.
                AtLineStart = true; 
                try
                {
                    SpriteList.HomeIs(this, SomeField1);
                }
                finally
                {
                        AtLineStart = false;
                }

                SpriteList.Dispose();
                SpriteList = null;
            }
        }

        internal void Ignored(CustomProfile1 ScheduledItems, int CommandNames)
        {
            if (!Summary) return;
            // After more than 90 counted entries the buffer is emitted and a fresh one opened
            // before counting this one.
            if (SpriteList.CreatedAt > 90)
            {
                FindUsesLimit(ScheduledItems);
                Positive(ScheduledItems);
            }

            SpriteList.TestDecimal(CommandNames);
        }

        internal int ListViews(CustomProfile1 Resident)
        {
            if (!Summary) return -1;
            // A negative GroupDecrease means no id yet; one is taken from Resident.RouteResolver
            // on first call and reused.
            if (SpriteList.GroupDecrease < 0) SpriteList.GroupDecrease = Resident.RouteResolver();
            return SpriteList.GroupDecrease;
        }

        internal int IsFatalEnabled
        {
            get
            {
                if (!Summary) return -1;
                return SpriteList.CreatedAt - 1;
            }
        }


        /// <summary>
        /// An open buffer is disposed without being emitted; the caller's stream is closed only
        /// through WriterSource, which exists only when signing.
        /// </summary>
        public void Dispose()
        {
            if (YOffsetBasis != null) YOffsetBasis.Dispose();
            if (CheckVarName != null) CheckVarName.Dispose();
            if (WriterSource != null) WriterSource.Close();
            if (SpriteList != null) SpriteList.Dispose();
            
            GC.SuppressFinalize(this);
        }

        public bool KeepRule
        {
            // False only for PDF/A-1 output.
            get { return TimeDateStamp != TPdfType.PDFA1; }
        }
    }
}
