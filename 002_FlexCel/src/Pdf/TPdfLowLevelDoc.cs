using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf.Transparency;
using System.IO;
using FlexCel.Pdf.Annotations;
#if (MONOANDROID)  
using Android.Graphics;
using NETRectangleF = System.Drawing.RectangleF;
#elif (MONOTOUCH)
using UIKit;
using CoreGraphics;
using NETRectangleF = CoreGraphics.CGRect;
#else
using NETRectangleF = System.Drawing.RectangleF;
#endif


namespace FlexCel.Pdf
{
    internal static class RoundingMode
    {
        internal static void ArrayOfString(
            LazyInit encoder,
            int body,
            ConfigLog locals,
            OwinRequest full,
            CustomProfile1 centroid,
            int inHeight,
            int algorithm,
            ref int iSlot)
        {
            SymWriter.ExpectedLength(centroid, encoder, locals.ArgumentCount);
            DelayedOption.VisitChildren(encoder); //Page

            DelayedOption.YahooFinance(encoder, TPdfToken.TypeName, TPdfToken.PageName);
            DelayedOption.Within(encoder, TPdfToken.ParentName, SymWriter.ScheduleJobs(body));
            DelayedOption.Within(encoder, TPdfToken.ContentsName, SymWriter.ScheduleJobs(locals.BuffPosition.RootFrame));
            DelayedOption.Within(encoder, TPdfToken.MediaBoxName, ConfirmOrder.GetResolver(TPdfToken.OpenArray) + "0 0 " + SimpleAnchor.ProcessSend(locals.BuffPosition.TokenProvider.Width * 72.0 / 100.0) + " " + SimpleAnchor.ProcessSend(locals.BuffPosition.TokenProvider.Height * 72.0 / 100.0) + ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            if (locals.LocalMarkD.ClearTypeMap(full, inHeight, algorithm))
                DelayedOption.Within(encoder, TPdfToken.AnnotsName, locals.LocalMarkD.ConvertToChar(encoder, centroid, full, inHeight, algorithm));
            locals.TypeVisibility.TestIntCtor(encoder, centroid, ref iSlot);
            if (locals.Soap12 >= 0)
                DelayedOption.FindTool(encoder, TPdfToken.StructParentsName, locals.Soap12);

            DelayedOption.CloneContext(encoder); //end of object
            SymWriter.CreateTagSpans(encoder); //end of indirect object
        }
    }

    internal class MoneyFormatter : DelayedOption
    {
        internal int PausedReason;
        internal void ParsePaths(LazyInit chars, CustomProfile1 aTypLimit, TPdfProperties pdfProperties, System.DateTime currentTime)
        {
            PausedReason = aTypLimit.RouteResolver();
            SymWriter.ExpectedLength(aTypLimit, chars, PausedReason);
            VisitChildren(chars); //\info\

            if (pdfProperties.Title != null && pdfProperties.Title.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.TitleName, pdfProperties.Title);
                VBLexer.OnErrorMethod(chars, "");
            }

            if (pdfProperties.Author != null && pdfProperties.Author.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.AuthorName, pdfProperties.Author);
                VBLexer.OnErrorMethod(chars, "");
            }

            if (pdfProperties.Subject != null && pdfProperties.Subject.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.SubjectName, pdfProperties.Subject);
                VBLexer.OnErrorMethod(chars, "");
            }

            if (pdfProperties.Keywords != null && pdfProperties.Keywords.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.KeywordsName, pdfProperties.Keywords);
                VBLexer.OnErrorMethod(chars, "");
            }

            if (pdfProperties.Creator != null && pdfProperties.Creator.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.CreatorName, pdfProperties.Creator);
                VBLexer.OnErrorMethod(chars, "");
            }

            string prod = ReadFooter();
            if (prod != null && prod.Length > 0)
            {
                ReplaceChar2(chars, TPdfToken.ProducerName, prod);
                VBLexer.OnErrorMethod(chars, "");
            }

            Within(chars, TPdfToken.CreationDateName, QueryCommand.MergeApiFile(currentTime));
            CloneContext(chars); //end of object
            SymWriter.CreateTagSpans(chars); //end of indirect object
        }

        ///<summary>
        ///Returns the Producer metadata property used by all documents created in FlexCel files.
        ///It can be used to find documents created using FlexCel in huge databases.
        ///</summary>
        public static string ReadFooter()
        {
            string p = ConfirmOrder.GetResolver(TPdfToken.Producer);
            p += MsgMessage.GetNewOffset().GetName().Version.ToString();
            return p;
        }
    }
    internal class ChainUrlParams : SkipClause
    {
        private int GreaterEqual;
        private double IsUsed;
        private double BlobClient;

        internal ChainUrlParams(double x1, double y1, double x2, double y2, int page, double left, double top)
            :base(x1, y1, x2, y2)
        {
            GreaterEqual = page;
            IsUsed = left;
            BlobClient = top;
        }

        internal override void CreateCommand(LazyInit encoder, CustomProfile1 centroid, Source2 pageCache)
        {
            ReadOpCode(encoder, centroid);
            if (pageCache.Process32Next(GreaterEqual))
            {
                DispatchCommit(encoder, centroid);
                return;
            }

            YahooFinance(encoder, TPdfToken.SubtypeName, TPdfToken.LinkName);
            Within(encoder, TPdfToken.DestName, PerformCut(pageCache));
            ReplaceChar2(encoder, TPdfToken.ContentsName, "Page " + GreaterEqual.ToString(CultureInfo.InvariantCulture)); //just for accesibility. Acrobat ignores this.
            DispatchCommit(encoder, centroid);
        }

        private string PerformCut(Source2 OptionSet)
        {
            string p = SymWriter.ScheduleJobs(OptionSet.TestFindType(GreaterEqual));
            
            return ConfirmOrder.GetResolver(TPdfToken.OpenArray) + p + ConfirmOrder.GetResolver(TPdfToken.XYZName) + " " +
                SimpleAnchor.ProcessSend(IsUsed) + " " +
                SimpleAnchor.ProcessSend(BlobClient) + " null" +
                ConfirmOrder.GetResolver(TPdfToken.CloseArray);
        }
    }

    internal class AllEventsSlice : SkipClause
    {
        private string Editor;
        private TPdfCommentProperties CallCancelled;

        internal AllEventsSlice(double x1, double y1, double x2, double y2, string comment, TPdfCommentProperties properties)
            : base(x1, y1, x2, y2)
        {
            Editor = comment;
            CallCancelled = properties;
        }

        internal override int GetTfPos(CustomProfile1 aTypLimit)
        {
            base.GetTfPos(aTypLimit);
            return InternalField;
        }

        internal override void CreateCommand(LazyInit encoder, CustomProfile1 centroid, Source2 pageCache)
        {
            ReadOpCode(encoder, centroid);
            Within(encoder, TPdfToken.SubtypeName, "/" + FlexCel.Core.ArgumentHelper.TryPutRecord(typeof(TPdfCommentType), CallCancelled.CommentType));
            ReplaceChar2(encoder, TPdfToken.ContentsName, Editor);
            Within(encoder, TPdfToken.NameName, "/" + FlexCel.Core.ArgumentHelper.TryPutRecord(typeof(TPdfCommentIcon), CallCancelled.Icon));
            if (encoder.KeepRule)
                Within(encoder, TPdfToken.CAName, SimpleAnchor.TryReadAnyOf(CallCancelled.Opacity));
            DispatchCommit(encoder, centroid);
        }

    }

    internal class SomeResult
    {
        private List<SkipClause> TypeDefOrRef;

        internal SomeResult()
        {
            TypeDefOrRef = new List<SkipClause>();
        }

        private int OAuthConsumers
        {
            get
            {
                return TypeDefOrRef.Count;
            }
        }
      
        internal bool ClearTypeMap(OwinRequest NumParams, int PropertyChain, int TypeRequested)
        {
            if (OAuthConsumers > 0) return true;
            return NumParams.TestId(PropertyChain, TypeRequested);
        }

        internal string ConvertToChar(LazyInit ActiveArgument, CustomProfile1 CallLocation, OwinRequest HasGet, int ConstructorMap, int LocalFileName)
        {
            StringBuilder sb = new StringBuilder();

            int count = OAuthConsumers;
            for (int j = 0; j < count; j++)
            {
                int objNumber = TypeDefOrRef[j].GetTfPos(CallLocation);
                if (j > 0) sb.Append(" ");
                sb.Append(SymWriter.ScheduleJobs(objNumber));
            }

            string ret = HasGet.ReadBinary(ActiveArgument, CallLocation, ConstructorMap, LocalFileName);

            if (ret.Length > 0)
            {
                sb.Append(" ");
                sb.Append(ret);
            }
            if (sb.Length == 0) return string.Empty;
            return ConfirmOrder.GetResolver(TPdfToken.OpenArray) + sb.ToString() + ConfirmOrder.GetResolver(TPdfToken.CloseArray);
        }

        internal void GetTwoArgs(
            LazyInit ShowModuleName, 
            CustomProfile1 IsEverAssigned, 
            Source2 Successors)
        {
            int linkCount = OAuthConsumers;
            for (int j = 0; j < linkCount; j++)
            {
                TypeDefOrRef[j].CreateCommand(ShowModuleName, IsEverAssigned, Successors);
            }
        }

        internal void BuildRoute(SkipClause FallbackValue)
        {
            TypeDefOrRef.Add(FallbackValue);
        }
    }

    internal struct RequestBase
    {
        public TUnlicensedFontAction NavPage2;
        public string Secondary;

        internal string ToCommit()
        {
            if (!String.IsNullOrEmpty(Secondary))
                return Secondary;
            return "Arial";
        }

        internal static RequestBase TransEnd()
        {
            return new RequestBase()
            {
                NavPage2 = TUnlicensedFontAction.Error,
                Secondary = null
            };
        }
    }

    internal static class SimpleAnchor
    {
        ///<summary>
        ///Formats a value to pdf format.
        ///</summary>
        public static string ProcessSend(double val)
        {
            const double limit = 4000000; //the maximum number supported by PDF and Acrobat that is not 64bit.
            const double mlimit = -4000000;
            if (val > limit) val = limit;
            if (val < mlimit) val = mlimit;

            return val.ToString("0.####", CultureInfo.InvariantCulture);
        }

        ///<summary>
        ///Formats a transparency or opacity value to pdf format.
        ///</summary>
        public static string TryReadAnyOf(double Opacity)
        {
            return Opacity.ToString("0.####", CultureInfo.InvariantCulture);
        }
        ///<summary>
        ///Formats an integer value to pdf format.
        ///</summary>
        public static string AppendCookies(long val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        public static string MyMethod(TUIColor color)
        {
            return ProcessSend(color.R / 255.0) + " " + ProcessSend(color.G / 255.0) + " " + ProcessSend(color.B / 255.0);
        }
        ///<summary>
        ///Writes a TUIRectangle to a PDF coordinate.
        ///</summary>
        ///<param name="MapPathsToWeb">Rectangle to write.</param>
        ///<param name="IsFire">If Brackets should be written int the output.</param>
        public static string ServicesFor(TUIRectangle MapPathsToWeb, bool IsFire)
        {
            StringBuilder ret = new StringBuilder();
            
            if (IsFire) ret.Append(ConfirmOrder.GetResolver(TPdfToken.OpenArray));
            ret.Append(ProcessSend(MapPathsToWeb.Left)); ret.Append(" ");
            ret.Append(ProcessSend(MapPathsToWeb.Top)); ret.Append(" ");
            ret.Append(ProcessSend(MapPathsToWeb.Right)); ret.Append(" ");
            ret.Append(ProcessSend(MapPathsToWeb.Bottom));
            if (IsFire) ret.Append(ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            return ret.ToString();
        }

        ///<summary>
        ///Writes a TUIRectangle to a PDF width,height format.
        ///</summary>
        ///<param name="ArrayItemCount">Rectangle to write.</param>
        ///<param name="UsingScopes">If brackets should be written in the output.</param>
        public static string AddResource(TUIRectangle ArrayItemCount, bool UsingScopes)
        {
            StringBuilder ret = new StringBuilder();
            
            if (UsingScopes) ret.Append(ConfirmOrder.GetResolver(TPdfToken.OpenArray));
            ret.Append(ProcessSend(ArrayItemCount.Left)); ret.Append(" ");
            ret.Append(ProcessSend(ArrayItemCount.Top)); ret.Append(" ");
            ret.Append(ProcessSend(ArrayItemCount.Width)); ret.Append(" ");
            ret.Append(ProcessSend(ArrayItemCount.Height));
            if (UsingScopes) ret.Append(ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            return ret.ToString();
        }

        ///<summary>
        ///Writes an array of doubles.
        ///</summary>
        ///<param name="Friction">Values to write.</param>
        ///<param name="ModifierTokens">If brackets should be written.</param>
        public static string ReadX64Image(double[] Friction, bool ModifierTokens)
        {
            StringBuilder ret = new StringBuilder();
            
            if (ModifierTokens) ret.Append(ConfirmOrder.GetResolver(TPdfToken.OpenArray));
            for (int i = 0; i < Friction.Length; i++)
            {
                ret.Append(ProcessSend(Friction[i]));
                if (i < Friction.Length - 1) ret.Append(" ");
            }
            
            if (ModifierTokens) ret.Append(ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            return ret.ToString();
        }

        ///<summary>
        ///Writes an array of integers.
        ///</summary>
        ///<param name="PendingRequest">Values to write.</param>
        ///<param name="PrimitiveValue">If brackets should be written.</param>
        public static string TestBsonSymbol(int[] PendingRequest, bool PrimitiveValue)
        {
            StringBuilder ret = new StringBuilder();
            if (PrimitiveValue) ret.Append(ConfirmOrder.GetResolver(TPdfToken.OpenArray));
            for (int i = 0; i < PendingRequest.Length; i++)
            {
                ret.Append(AppendCookies(PendingRequest[i]));
                if (i < PendingRequest.Length - 1) ret.Append(" ");
            }

            if (PrimitiveValue) ret.Append(ConfirmOrder.GetResolver(TPdfToken.CloseArray));
            return ret.ToString();
        }

        ///<summary>
        ///Writes a byte array as a PDF hex string.
        ///</summary>
        ///<param name="Values4">The bytes to write.</param>
        ///<param name="ViewportHeight">If brackets should be written in the output.</param>
        public static string WriteToTargets(byte[] Values4, bool ViewportHeight)
        {
            StringBuilder sb = new StringBuilder(Values4.Length * 2 + 4);
            if (ViewportHeight) sb.Append("<");
            for (int i = 0; i < Values4.Length; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", Values4[i]);
            }
            if (ViewportHeight) sb.Append(">");
            return sb.ToString();
        }
    }

    internal static class PintaCore
    {
        static DotChildC Awaiter = new DotChildC();
        static object AssemblyScope = new object();

        static public FragmentEffect AnimateHide(TUIFont RawDocument, string LastStatus)
        {
            string fontName = null;
            lock (AssemblyScope)
            {
                fontName = Awaiter.LoadXshd(LastStatus, RawDocument.Name, RawDocument.Style);
            }

            if (fontName == null) PdfMessages.ThrowException(PdfErr.ErrFontNotFound, RawDocument.Name);
            return ShortenName(fontName);
        }


        static public FragmentEffect ShortenName(string Combinator)
        {
            if (Combinator.StartsWith(ConfirmOrder.GetResolver(TPdfToken.AssetId), StringComparison.Ordinal))
            {
                return ValidateLogOn(Combinator.Substring(ConfirmOrder.GetResolver(TPdfToken.AssetId).Length));
            }
            else
                using (FileStream Local_fs = new FileStream(Combinator, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    FragmentEffect ret = new FragmentEffect((int)Local_fs.Length);
                    ret.AsString(delegate(byte[] b)
                {
                    ASomethingDoer.BuildCookie(Local_fs, b, 0, b.Length);
                });
                    return ret;
                }

        }

        static private FragmentEffect ValidateLogOn(string AstNodes)
        {
            using (Stream resourceStream = Android.App.Application.Context.Assets.Open(AstNodes))
            using (MemoryStream Local_ms = new MemoryStream())
            {
                resourceStream.CopyTo(Local_ms);
                FragmentEffect ret = new FragmentEffect((int)Local_ms.Length);
                Local_ms.Position = 0;
                ret.AsString(delegate(byte[] b)
                {
                    ASomethingDoer.BuildCookie(Local_ms, b, 0, b.Length);                    
                });
                return ret;
            }        
        }
    }

    internal class DotChildC
    {
        private static string CtorNullStore(string Descriptor, TUIFontStyle StateValue)
        {
            string Ret = Descriptor;
            if ((StateValue & TUIFontStyle.Bold) != 0) Ret += "\x1"; else Ret += "\0";
            if ((StateValue & TUIFontStyle.Italic) != 0) Ret += "\x1"; else Ret += "\0";
            return Ret;
        }
        
        private BecomeUnknown LogLevels;
        BecomeUnknown Priority;

        internal DotChildC()
        {
            this.LogLevels = new BecomeUnknown(true);
            this.Priority = new BecomeUnknown(false);
        }

        DateTime ReadBufferSize = DateTime.MinValue;
        string Delete3 = null;
        static readonly TUIFontStyle[] Nominator = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic };
        static readonly TUIFontStyle[] MinRevision = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic };
        static readonly TUIFontStyle[] StopTime = new TUIFontStyle[] { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold };
        static readonly TUIFontStyle[] Deserialize = new TUIFontStyle[] { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular };

        internal string LoadXshd(string HasInterfaces, string LabelIndent, TUIFontStyle FoldersPath)
        {
            string Ret = this.LogLevels[CtorNullStore(LabelIndent, FoldersPath)];
            
            //If the font path starts with the asset prefix, the fonts are read from the application assets.
            if (Ret == null)
            {
                if (HasInterfaces.StartsWith(ConfirmOrder.GetResolver(TPdfToken.AssetId), StringComparison.Ordinal))
                    UnmapMember(HasInterfaces, LabelIndent);
                else
                    WithHeaders(HasInterfaces, LabelIndent);

                Ret = this.LogLevels[CtorNullStore(LabelIndent, FoldersPath)];
            }
          

            if (Ret == null)
            {
                TUIFontStyle[] possibleStyles;
                if ((FoldersPath & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic)) possibleStyles = Deserialize;
                else if ((FoldersPath & TUIFontStyle.Italic) != 0) possibleStyles = StopTime;
                else if ((FoldersPath & TUIFontStyle.Bold) != 0) possibleStyles = MinRevision;
                else possibleStyles = Nominator;

                foreach (TUIFontStyle style in possibleStyles)
                {
                    Ret = this.LogLevels[CtorNullStore(LabelIndent, style)];
                    if (Ret != null) return Ret;
                }
            }

            return Ret;
        }

        private void WithHeaders(string BehaviorType, string LivePreview)
        {
            if (DateTime.Now - ReadBufferSize < TimeSpan.FromSeconds(1500) && String.Equals(BehaviorType, Delete3, StringComparison.OrdinalIgnoreCase)) return;
            CreateDB(BehaviorType, "*.?t?");
            ReadBufferSize = DateTime.Now;
            Delete3 = BehaviorType;
        }
        
        private void CreateDB(string InitLocals, string LabelToken)
		{
			foreach (string path in InitLocals.Split(';'))
			{
				if (!String.IsNullOrEmpty(path))
				{
					if (!Directory.Exists(path)) FlxMessages.ThrowException(FlxErr.ErrPDFFontFolderDoesntExist, path);
					FileInfo[] files = new DirectoryInfo(path).GetFiles(LabelToken, SearchOption.AllDirectories);
					if (files.Length == 0) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, path, LabelToken);

					CInt32Id cInt32 = new CInt32Id();

					foreach (FileInfo df in files)
					{
						string ext = df.Extension.ToLowerInvariant();
						if (ext == ".ttc" || ext == ".otf" || ext == ".ttf")
						{
							//add to list if not already in list.
							if (Priority.ContainsKey(df.Name)) continue;
							Priority.Add(df.Name, null);
							try
							{
								RegisterArray(df.FullName, cInt32);
							}
							catch (Exception e)
							{
								if (FlexCelTrace.ChunksCount) 
                                    FlexCelTrace.NewLines2(new TPdfCorruptFontInFontFolderError(e.Message, df.FullName));
							}
						}
					}
				}
			}
		}

        private void RegisterArray(string MarkerType, CInt32Id ExpirationTime)
        {
            using (FileStream fs = new FileStream(MarkerType, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                ExpirationTime.OnDragEnter(fs);
                PatchRawCode(MarkerType, ExpirationTime);
            }
        }

        /// <summary>
        /// To read fonts from the assets. The asset path must match exactly the folder added in CustomFontFolders.Add.
        /// </summary>
        private void UnmapMember(string HasFixedSize, string ExcludePaths)
        {
            if (String.Equals(HasFixedSize, Delete3, StringComparison.OrdinalIgnoreCase)) return;

            GetFilenames(HasFixedSize, Android.App.Application.Context.Assets, ConfirmOrder.GetResolver(TPdfToken.TTFExtension), true);
            GetFilenames(HasFixedSize, Android.App.Application.Context.Assets, ConfirmOrder.GetResolver(TPdfToken.TTCExtension), false);
            GetFilenames(HasFixedSize, Android.App.Application.Context.Assets, ConfirmOrder.GetResolver(TPdfToken.OTFExtension), false);

            Delete3 = HasFixedSize;
        }

        /// <summary>
        /// To read fonts from the assets. The asset path must match exactly the folder added in CustomFontFolders.Add.
        /// </summary>
        private void GetFilenames(string HoistedThis, Android.Content.Res.AssetManager ShowVersion, string MD5Checksum, bool JoinIdentifier)
        {
            string Local_FontExt = MD5Checksum;
            if (Local_FontExt.IndexOf("*.", StringComparison.InvariantCulture) >= 0)
                Local_FontExt = Local_FontExt.Substring(Local_FontExt.IndexOf("*.", StringComparison.InvariantCulture) + 1);

            IEnumerable<string> fList = ShowVersion.List(HoistedThis.Substring(ConfirmOrder.GetResolver(TPdfToken.AssetId).Length)).Where(fnt => String.Equals(Path.GetExtension(fnt), Local_FontExt, StringComparison.OrdinalIgnoreCase));

            if (JoinIdentifier && !fList.Any()) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, HoistedThis, MD5Checksum);

            foreach (string f in fList)
            {
                if (Priority.ContainsKey(f)) continue;
                Priority.Add(f, null);
                try
                {
                    OnResponse(ShowVersion, Path.Combine(HoistedThis, f));
                }
                catch (Exception e)
                {
                    if (FlexCelTrace.ChunksCount) 
                    FlexCelTrace.NewLines2(new TPdfCorruptFontInFontFolderError(e.Message, Path.Combine(HoistedThis, f)));
                }
            }	
        }

        /// <summary>
        /// To read fonts from assets. The assetPath must match exactly the folderAdded in CustomFontFolders.Add.
        /// </summary>
        /// <param name="DependencyType"></param>
        /// <param name="IsCaptured"></param>
        private void OnResponse(Android.Content.Res.AssetManager DependencyType, string IsCaptured)
        {
            //We are using theAssets.Open(fileFullName) with the name relative to the assetsFolder. We could also use theAssets.OpenFd(fileFullName), but we would need to pass the full path relative to the assets folder with fileFullName. AssetFileDescriptor does not allow us to have a stream longer than 64k, and it is not 
            //recomended its use in this special cases.
            Stream resourceStream = DependencyType.Open(IsCaptured.Substring(ConfirmOrder.GetResolver(TPdfToken.AssetId).Length));
            
            FragmentEffect rawDocument;
            using (resourceStream)
            {
                using (MemoryStream Local_ms = new MemoryStream())
                {
                    resourceStream.CopyTo(Local_ms);
                    rawDocument = new FragmentEffect((int)Local_ms.Length);
                    Local_ms.Position = 0;
                    rawDocument.AsString(delegate(byte[] b)
                    {
                        ASomethingDoer.BuildCookie(Local_ms, b, 0, b.Length);
                    });
                }
            }
            PatchRawCode(IsCaptured, new CInt32Id(rawDocument));
        }


        private void PatchRawCode(string CursorPosition, CInt32Id IsWin32)
        {
            foreach (SpriteImages fcct in ManualMapper.ForProperty(IsWin32))
            {
                foreach (string s in fcct.Precision)
                {
                    this.LogLevels[CtorNullStore(s, SpriteImages.GetFirst(fcct.SCHEME))] = CursorPosition;
                }
            }
        }
    }
}
