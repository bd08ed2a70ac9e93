/*
 * Caches font objects and builds TrueType font dictionaries for PDF output.
 * NullableValues.TransStart loads the raw font data through IdForCall, which tries several sources
 * in turn and throws if all of them fail. It then works out which bold or italic styling must be
 * simulated, and returns a QValueList that is cached under a key that also records RotationX.
 * AttributeValue collects the character codes a text run uses: their range, and a bitmap of them
 * when both of its flags are set. It then writes the font dictionary, the Widths array and the
 * embedded data. LessCompiler forwards font lookups to event handlers, trying the per-instance
 * GameObject first and the shared static Profile second.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;
using System.IO;
using FlexCel.Pdf;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    internal sealed class NullableValues : Dictionary<string, QValueList>
	{
        #region Private Members

        /// <summary>
        /// Once a SecurityException has been caught while reading the system folder, this stays
        /// true for the whole process, and every later call skips that lookup.
        /// </summary>
        static bool ExcludeRules;

        
        public QValueList TransStart(TUIFont ReturnType, LessCompiler MessageCounter, bool RotationX, bool IsModifiable, TPdfType NetworkWrites, out TUIFontStyle TreeView)
        {
            QValueList result;
            
            // Font bytes are resolved before the cache lookup, so a cache hit still pays the cost
            // of loading the font data.
            byte[] id = IdForCall(ReturnType, MessageCounter);


            HashSet f = new HashSet(id, ReturnType.Name, IsModifiable, NetworkWrites);

            TreeView = TUIFontStyle.Regular;

            // Styles the font data already provides are read from here, so only the missing ones
            // are simulated. For example, a Bold+Italic request on a face that is already bold
            // yields TreeView == Italic.
            TUIFontStyle corIL = CV_ptrtype.GetCorlib(f.MyAddress);

            if (ReturnType.Italic && (corIL & TUIFontStyle.Italic) == 0)
            {
                TreeView |= TUIFontStyle.Italic;
            }

            if (ReturnType.Bold && (corIL & TUIFontStyle.Bold) == 0)
            {
                TreeView |= TUIFontStyle.Bold;
            }

            string key = f.HasBeenStopped;
            // The "1" or "0" prefix keeps entries for the two RotationX values apart even when
            // they share the same font key.
            if (RotationX)
                key = "1" + key;
            else
                key = "0" + key;

            if (TryGetValue(key, out result)) 
                return result;

            result = new QValueList(RotationX, f);
            this[key] = result;
            
            return result;
        }


	    
        // Everything is needed, so tries to embed the font, and if it's not found
        // uses the system folder.
        private static byte[] IdForCall(TUIFont FieldProps, LessCompiler ReqStream)
        {
            byte[] result = FieldProps.GetBytes();
            if (result != null) return result;

            if (FieldProps.SupportsTTFTables())
                return HashSet.VisitNewLine(delegate(uint CorILFrame) { return FieldProps.GetTTFTable(CorILFrame); }, FieldProps.Name);

            if (ReqStream.OnAttached())
            {
                GetFontDataEventArgs e = new GetFontDataEventArgs(FieldProps);
                ReqStream.LoadFromString(e);
                // Data from the handler is used only when the handler marks the event as applied;
                // otherwise result stays null and the folder search runs.
                if (e.Applied) result = e.FontData;
            }

            if (result == null)
            {
                string path = null;
                try
                {
                    if (!ExcludeRules)
                    {
                        // Only read while ExcludeRules is false; otherwise path stays null.
                        path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        path = Path.Combine(Path.Combine(path, SepCodSym.AssignSetting(TPdfToken.UpDir)), SepCodSym.AssignSetting(TPdfToken.FontFolder));
                    }
                }
                catch (System.Security.SecurityException)
                {
                    ExcludeRules = true;
                    path = null;
                }
                
                // The folder event sees the computed path, which may be null, so a handler can
                // replace it.
                if (ReqStream.GetScans())
                {
                    GetFontFolderEventArgs e = new GetFontFolderEventArgs(FieldProps, path);
                    ReqStream.GetVirtualPath(e);
                    if (e.Applied) path = e.FontPath;
                }

                // An empty path from a handler is treated the same as a missing one and gets the
                // fallback folder.
                if (path == null || path.Length == 0)
                {
                    if (Directory.Exists(SepCodSym.AssignSetting(TPdfToken.LinuxFontFolder)))
                        path = SepCodSym.AssignSetting(TPdfToken.LinuxFontFolder);
                    else
                        path = Path.Combine(Path.GetDirectoryName(Location.SetContext().Location), SepCodSym.AssignSetting(TPdfToken.FontFolder));
                }
                // A trailing separator is appended so the loader can append file names directly.
                // Paths starting with the AssetId token are left as they are.
                if (path != null && path.Length > 0 && !path.StartsWith(SepCodSym.AssignSetting(TPdfToken.AssetId), StringComparison.Ordinal) && path[path.Length - 1] != Path.DirectorySeparatorChar) path += Path.DirectorySeparatorChar;
                result = ModuleReader.LoadPackages(FieldProps, path);
            }

            if (result == null)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, FieldProps.Name);
            }
            return result;
        }
        #endregion
    }


	#region TrueTypeFontSubset
    /// <summary>
    /// Tracks the lowest used code (SomeValue, -1 until the first code) and the highest
    /// (PrimaryContext, starting at 0). These become FirstChar, LastChar and the span of the Widths
    /// array.
    /// </summary>
    internal class AttributeValue : MINMAXINFO
    {
        #region Private Members
		
	    private bool ContextName;
	    private bool ApiLogger;

        protected int SomeValue;
        protected int PrimaryContext;
        private int Runnable;
        private int EventsXml;
        private int LastPayload;
	    private List<byte> LocalVariables = new List<byte>();


        public AttributeValue(TUIFont LastTag, int Diagnostics, bool MoveLayerDown, TFontSubset Attendance, 
            bool ArrowVisible, bool PublishedDate, QValueList Durable, TUIFontStyle Matching, Global IsIdentity):
			base (LastTag, Diagnostics, ArrowVisible, PublishedDate, Durable, Matching, IsIdentity)
        {
            ContextName = MoveLayerDown;
            ApiLogger = (Attendance == TFontSubset.Subset);
            SomeValue = -1;
            PrimaryContext = 0;

            // The first bitmap byte starts as 128, which sets bit index 0 under the
            // most-significant-bit-first layout used by TryReadBoolean.
            LocalVariables.Add(128);
        }
        #endregion

        #region Static "Constants"

        private static string AddEvent()
	    {
	        return SepCodSym.AssignSetting(TPdfToken.WinAnsiEncodingName);
	    }

	    private static string ReduceBigInt()
	    {
	        return SepCodSym.AssignSetting(TPdfToken.TrueTypeName);
	    }

	    #endregion
	    /// <summary>
	    /// Writes one rounded width for every code from FirstChar through LastChar inclusive. When
	    /// no code has been recorded, SomeValue is -1 and PrimaryContext is 0, so only code 0 is
	    /// written.
	    /// </summary>
	    private void GetTypeId(Scanline VersionMajor)
        {
            GuidList.RShiftSByte(VersionMajor, SepCodSym.AssignSetting(TPdfToken.WidthsName) + " " + SepCodSym.AssignSetting(TPdfToken.OpenArray));

            int firstCode = SomeValue;
            if (firstCode < 0) firstCode = 0;
            for (int i = firstCode; i <= PrimaryContext; i++)
            {
                int key = ObjectCreator.SwitchChunk((byte)i);
                GuidList.RShiftSByte(VersionMajor, SparkleDelay.GenerateValue(Math.Round(GitBranchName.GetArgNames(GitBranchName.UsingNamespace(key, false)))));
            }

            GuidList.RShiftSByte(VersionMajor, SepCodSym.AssignSetting(TPdfToken.CloseArray));
        }

	    internal override byte[] AddUndefine(string Compilation)
	    {
	        return ObjectCreator.ArrayBoolean(Compilation);
	    }

        /// <summary>
        /// Characters that another font resolves (TryMoveNext returns neither this nor null) are
        /// measured by that font and flagged in widthRetrieved. The remaining characters are passed
        /// to IsNumeric with their keys, and the two totals are added.
        /// </summary>
        public override double SameMag(string Renderer)
        {
            double result = 0;
            int[] keys = new int[Renderer.Length];
            bool[] widthRetrieved = new bool[Renderer.Length];
            for (int i = 0; i < Renderer.Length; i++)
            {
                WhereChildC font = TryMoveNext(Renderer[i], 0);
                if (font != this && font != null)
                {
                    result += font.SameMag(new string(Renderer[i], 1));
                    widthRetrieved[i] = true;
                    keys[i] = 0;
                }
                else
                {
                    keys[i] = GitBranchName.UsingNamespace(Renderer[i], true);
                }
            }

            return result + GitBranchName.IsNumeric(keys, widthRetrieved);
        }



        public override Collection[] BindSingle(string DateTimeValue)
        {
            int[] keys = new int[DateTimeValue.Length];
            for (int i = 0; i < DateTimeValue.Length; i++)
            {
                keys[i] = GitBranchName.UsingNamespace(DateTimeValue[i], false);
            }

            return GitBranchName.GenArgArray(DateTimeValue, keys);
        }

        public override void EditableRoot(Scanline Employees, InputKind FontHeight)
        {
            base.EditableRoot(Employees, FontHeight);

            // Runnable is assigned only on the first call, while it is still zero or negative.
            // EventsXml and LastPayload are assigned only when both flags are set. TestFindType
            // writes Runnable as the FontDescriptor reference.
            if (Runnable <= 0)
            {
                Runnable = FontHeight.GetAdapter();
                if (ApiLogger && ContextName)
                {
                    EventsXml = FontHeight.GetAdapter() + 0;
                    LastPayload = FontHeight.GetAdapter() + 0;
                }
            }
        }

        public override void TestFindType(Scanline Confidence, InputKind RequestResults)
        {
            DeniedToHandle.OnConnected(RequestResults, Confidence, Unreachable502);
            
            LeafEndPreComp.DoDeactivated(Confidence);
            LeafEndPreComp.GetSpan(Confidence, TPdfToken.TypeName, TPdfToken.FontName);
            LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.SubtypeName, ReduceBigInt());
            LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.BaseFontName, AppendTypeName(ContextName, ApiLogger));
            // The Encoding entry is written only when EmptyIndexer returns false.
            if (!GitBranchName.EmptyIndexer()) LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.EncodingName, AddEvent());

            // A SomeValue of -1 means no code was recorded, so FirstChar is clamped to 0 to match
            // the Widths array that GetTypeId writes.
            long firstChar = SomeValue;
            if (firstChar < 0) firstChar = 0;
            LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.FirstCharName, SparkleDelay.Test2x2(firstChar));
            LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.LastCharName, SparkleDelay.Test2x2(PrimaryContext));

            LeafEndPreComp.RemoveAllLinks(Confidence, TPdfToken.FontDescriptorName, DeniedToHandle.AsyncNewObject(Runnable));
            GetTypeId(Confidence);

            LeafEndPreComp.DoResolveName(Confidence);
            DeniedToHandle.ResetColor(Confidence);
            Confidence.StopWatching(RequestResults);

            // The descriptor and the embedded data are written after this dictionary has been
            // closed, using the ids reserved in EditableRoot.
            SaveFileAs(Confidence, Runnable, EventsXml, LastPayload, RequestResults, ContextName, ApiLogger);
        }

        public override byte[] IsDone()
        {
            // Pads the bitmap with zero bytes so it covers every bit up to CheckCache(); for
            // example, 20 needs bytes 0 through 2.
            int lastByte = FloatRE.CheckCache() / 8;
            for(int i = LocalVariables.Count;i <= lastByte;i++)
                LocalVariables.Add(0);

            return LocalVariables.ToArray();
        }


        /// <summary>
        /// When this font cannot handle the code, the fallback at level Enabled is asked, and that
        /// call recurses with Enabled + 1. A fallback that succeeds returns true at once. The range
        /// and bitmap are updated only if this font handles the code or this is the top-level call
        /// (Enabled == 0).
        /// </summary>
        public override bool GetKeyNames(int Logging, int Enabled)
		{
            bool result = GitBranchName.GetPEKind(Logging);
			if (!result)
			{
                WhereChildC f = SetDisabled(Enabled);
				if (f != null)
				{
					if (f.GetKeyNames(Logging, Enabled + 1)) return true;
				}
			}

            if (result || Enabled == 0)
            {
                byte realChar = ObjectCreator.GetTest(Logging);
                if (SomeValue < 0 || realChar < SomeValue) 
                    SomeValue = realChar;
                if (realChar > PrimaryContext) 
                    PrimaryContext = realChar;

                if (ContextName && ApiLogger)
                {
                    int bitIndex = FloatRE.TestQueryAll(Logging);
                    TryReadBoolean(bitIndex);
                }
            }
            return result;
        }

		/// <summary>
		/// Sets a bit with the most significant bit first; for example, Description 10 gives byte 1
		/// and j 2, so mask 0x20 is ORed in. The list grows with zero bytes as needed.
		/// </summary>
		private void TryReadBoolean(int Description)
		{
			int b = Description / 8;
			for (int i = LocalVariables.Count; i <= b; i++)
                LocalVariables.Add(0);
			int j = Description % 8;
			LocalVariables[b] |= (byte)(1 << (7 - j));
		}

        /// <summary>
        /// Records every character of the string through GetKeyNames at level 0, so the range is
        /// updated even for characters that no font handles.
        /// </summary>
        public override void ProblemsFor(string WriteCount2)
		{
			for (int i = 0; i < WriteCount2.Length; i++)
			{
				int key = WriteCount2[i];
				GetKeyNames(key, 0);
			}
		}
    }
    #endregion

    internal class LessCompiler
    {
        internal object InvoicePayment;
        internal GameObject LastPoint;

        public LessCompiler(object TheInt1)
        {
            InvoicePayment = TheInt1;
            LastPoint = new GameObject();
        }

        internal bool OnAttached()
        {
            return Profile.GroupExpansion != null || LastPoint.GroupExpansion != null;
        }

        /// <summary>
        /// The instance handler runs first; the static Profile handler runs only if the instance
        /// handler is missing or leaves Applied false.
        /// </summary>
        internal void LoadFromString(GetFontDataEventArgs Verify)
        {
            if (LastPoint.GroupExpansion != null)
            {
                LastPoint.GroupExpansion(InvoicePayment, Verify);
                if (Verify.Applied) return;
            }

            if (Profile.GroupExpansion != null)
            {
                Profile.GroupExpansion(InvoicePayment, Verify);
            }
        }

        internal bool GetScans()
        {
            return Profile.Weight != null || LastPoint.Weight != null;
        }

        internal void GetVirtualPath(GetFontFolderEventArgs Dbtype)
        {
            if (LastPoint.Weight != null)
            {
                LastPoint.Weight(InvoicePayment, Dbtype);
                if (Dbtype.Applied) return;
            }

            if (Profile.Weight != null)
            {
                Profile.Weight(InvoicePayment, Dbtype);
            }
        }

        internal bool SetSerializer()
        {
            return Profile.Dimensions != null || LastPoint.Dimensions != null;
        }

        /// <summary>
        /// Unlike the other two dispatchers, this one never calls the static handler when an
        /// instance handler exists, whatever that handler does with the event.
        /// </summary>
        internal void EndOfWord8(FontEmbedEventArgs EventStreamId)
        {
            if (LastPoint.Dimensions != null)
            {
                LastPoint.Dimensions(InvoicePayment, EventStreamId);
                return;
            }

            if (Profile.Dimensions != null)
            {
                Profile.Dimensions(InvoicePayment, EventStreamId);
            }
        }

        internal static GameObject Profile = new GameObject();
    }

}
