using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using FlexCel.Core;
using TTypeface = System.Drawing.FontFamily;
using TImage = System.Drawing.Image;
using TBitmap = System.Drawing.Bitmap;
#if (WPF)
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using Path = System.Windows.Shapes.Path;
#else
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
#endif

#if (WPF)
namespace FlexCel.Pdf
#else
namespace FlexCel.Render
#endif

{

	internal class SeqEnumerator
	{
		public string Numeric;
		public TextWriter NonceElement;

		public SeqEnumerator()
		{
		}

		public SeqEnumerator(TextWriter LongCaption, string AppVirtualPath)
		{
			this.Numeric = AppVirtualPath;
			this.NonceElement = LongCaption;
		}


		public Encoding NoWildcardUri
		{
			get
			{
				return NonceElement.Encoding;
			}
		}

        internal void Disassemble()
		{
			if (NonceElement != null) NonceElement.Dispose();
			NonceElement = null;
		}
	}

    internal class DistinctClause
	{
		internal Int32 LoadedState;
		internal Int32 IsIncrement;
		internal Int32 GcRequested;
		internal Int32 Weight;
		internal string GetDirectory;
		internal Boolean SystemFilename;
		internal Boolean LpRebootMsg;
		internal Int32 NeedsIndent;
		internal TUISize InString;
		internal TUIRectangle Determiner;
		internal TPointF IsClosed;
		internal string Labels;
		internal string MethodMapKey;
		internal Int32 PreActions;
		internal THtmlImageFormat ProcessId;
		internal string QueueMonitor;

        internal DistinctClause(int FeatureArgs, int ForeignKeysSql, int FromAssetPath, int ImplAttributes, string FoundAsset, bool BadExtension, bool Secure, int IsEndTag, TUISize CompensateId, TPointF Guilty, TUIRectangle Producers, string EventParsing, string TypExpression, int Int64Value, THtmlImageFormat LastWriteTime, string StringProperty)
		{
			this.LoadedState = FeatureArgs;
			this.IsIncrement = ForeignKeysSql;
			this.GcRequested = FromAssetPath;
			this.Weight = ImplAttributes;
			this.GetDirectory = FoundAsset;
			this.SystemFilename = BadExtension;
			this.LpRebootMsg = Secure;
			this.NeedsIndent = IsEndTag;
			this.InString = CompensateId;
			this.Determiner = Producers;
			this.IsClosed = Guilty;
			this.Labels = EventParsing;
			this.MethodMapKey = TypExpression;
			this.PreActions = Int64Value;
			this.ProcessId = LastWriteTime;
			this.QueueMonitor = StringProperty;
		}
	}

    internal class QueryLetClause : List<CookieState>
	{
	}

    internal class AccessDialect : Dictionary<RefreshToken, TXlsNamedRange>
	{
        internal void TestTwoClauses(ExcelFile IssueDate, TXlsCellRange LogOnMode)
		{
			for (Int32 I = IssueDate.NamedRangeCount; I > 0; I--)
			{
				TXlsNamedRange RightHand = IssueDate.GetNamedRange(I);
				if (RightHand.SheetIndex == IssueDate.ActiveSheet && !RightHand.BuiltIn && RightHand.Top >= LogOnMode.Top && RightHand.Top <= LogOnMode.Bottom &&
					RightHand.Left >= LogOnMode.Left && RightHand.Left <= LogOnMode.Right)
				{
					this[new RefreshToken(RightHand.Top, RightHand.Left)] = RightHand;
				}
			}
		}
	}

    internal struct TimerScheduler : IComparable
	{
        internal int EmailRow;
        internal string TheRoute;

        public TimerScheduler(FlexCel.Core.ExcelFile NumberMoved, TFlxFormat MessageCounter, int ScriptPack, string Author, TUIColor IsPassive)
		{
            EmailRow = ScriptPack;
			TheRoute = ParseStub(NumberMoved, MessageCounter, Author, IsPassive);
		}

		internal static string ParseStub(ExcelFile BearerToken, TFlxFormat MapValue, string CancelDelegate, TUIColor Identifiers)
		{
			StringBuilder RequestFriendlyUrl = new StringBuilder();

			if (MapValue.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				WriteRVA(BearerToken, MapValue.FillPattern.FgColor, RequestFriendlyUrl, Identifiers);
			}
			else if (MapValue.FillPattern.Pattern == TFlxPatternStyle.None)
			{
				if (!Identifiers.IsEmpty)
				{
					WriteRVA(BearerToken, TExcelColor.Automatic, RequestFriendlyUrl, Identifiers);
				}
			}
			else
			{
				WriteRVA(BearerToken, MapValue.FillPattern.BgColor, RequestFriendlyUrl, Identifiers);
			}

			ByName(RequestFriendlyUrl, "  color:" + GenClass.GetPrefix(BearerToken, MapValue.Font.Color, FlexCel.Core.Colors.Black) + ";");
			RequestFriendlyUrl.Append("  font-size:");
			RequestFriendlyUrl.Append((MapValue.Font.Size20 / 20.0).ToString("0.#", CultureInfo.InvariantCulture));
			ByName(RequestFriendlyUrl, "pt;");
			String FontW = (MapValue.Font.Style & TFlxFontStyles.Bold) != 0 ? "bold" : "normal";
			ByName(RequestFriendlyUrl, "  font-weight:" + FontW + ";");
			String FontS = (MapValue.Font.Style & TFlxFontStyles.Italic) != 0 ? "italic" : "normal";
			ByName(RequestFriendlyUrl, "  font-style:" + FontS + ";");
			ByName(RequestFriendlyUrl, "  font-family:" + CancelDelegate + ";");
			String Al = "left";
			
            switch (MapValue.HAlignment)
			{
                case THFlxAlignment.left:
					Al = "left";
					break;

                case THFlxAlignment.center:
					Al = "center";
					break;

                case THFlxAlignment.right:
					Al = "right";
					break;

                case THFlxAlignment.fill:
                case THFlxAlignment.justify:
                case THFlxAlignment.center_across_selection:
                case THFlxAlignment.distributed:
					Al = "justify";
					break;

			}
			ByName(RequestFriendlyUrl, "  text-align:" + Al + ";");
			String Va = "top";
			switch (MapValue.VAlignment)
			{
				case TVFlxAlignment.top:
					Va = "top";
					break;

				case TVFlxAlignment.center:
					Va = "middle";
					break;

				case TVFlxAlignment.bottom:
					Va = "bottom";
					break;

			}
			ByName(RequestFriendlyUrl, "  vertical-align:" + Va + ";");
			string WrT = MapValue.WillWrap ? "normal" : "nowrap";
			ByName(RequestFriendlyUrl, "  white-space:" + WrT + ";");

			ByName(RequestFriendlyUrl, " }");


			return RequestFriendlyUrl.ToString();
		}

		private static void WriteRVA(FlexCel.Core.ExcelFile IsMultiline, TExcelColor StartsWithAny, StringBuilder PreviousUrl, TUIColor IsDoubleColon)
		{
            TUIColor TheColor = StartsWithAny.ToColor(IsMultiline, IsDoubleColon);
			if (TheColor.IsEmpty) return;
			ByName(PreviousUrl, "  background-color:" + THtmlColors.GetColor(TheColor) + ";");
		}


        private static void ByName(StringBuilder IgnoreProxy, string Minimum)
		{
			IgnoreProxy.Append(Minimum);
			IgnoreProxy.Append("\r\n");
		}

        public int CompareTo(object UniqueId)
		{
			if (!(UniqueId is TimerScheduler)) return -1;
			TimerScheduler Other = (TimerScheduler)UniqueId;
			return String.Compare(this.TheRoute, Other.TheRoute, StringComparison.Ordinal);
		}
	}

    internal struct HostBuilder : IComparable
	{
        internal int OuterIndent;
        internal int INTERR;
        internal int Completion;
        internal int EndOfArray;

        public HostBuilder(int IsDebuggable, int MockDatabase, int IsRootClass, int Invoked)
		{
            OuterIndent = IsDebuggable;
            Completion = MockDatabase;
            INTERR = IsRootClass;
            EndOfArray = Invoked;
		}

        public int CompareTo(object CheckpointData)
		{
            if (!(CheckpointData is HostBuilder)) return -1;
            HostBuilder TheBar = (HostBuilder)CheckpointData;
            return this.OuterIndent.CompareTo(TheBar.OuterIndent);
		}

        public override bool Equals(object ActualSize)
		{
            if (!(ActualSize is HostBuilder)) return false;
            HostBuilder Another = (HostBuilder)ActualSize;
            return this.OuterIndent.Equals(Another.OuterIndent) && this.INTERR.Equals(Another.INTERR) && this.Completion.Equals(Another.Completion) && this.EndOfArray.Equals(Another.EndOfArray);
		}

        public override int GetHashCode()
		{
            return MyRequestModel.Relocate( new int[] {OuterIndent, Completion, INTERR, EndOfArray} );
		}

        public static bool operator ==(HostBuilder SpecialVersion, HostBuilder EnableRunAs)
		{
            return SpecialVersion.Equals(EnableRunAs);
		}

        public static bool operator !=(HostBuilder SpecialVersion, HostBuilder EnableRunAs)
		{
            return !SpecialVersion.Equals(EnableRunAs);
		}
	}

    internal class SpritedImage : IDisposable
	{
        private bool Writing;
        internal TUIImage IsDynamic;

        internal SpritedImage(TUIImage ReflectionName, bool BoolPrimitiveN)
		{
            IsDynamic = ReflectionName;
            Writing = BoolPrimitiveN;
		}

		#region IDisposable members
        public void Dispose()
		{
            if (Writing && IsDynamic != null) IsDynamic.Dispose();
            IsDynamic = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}

    internal class DynamicDrop : NulloBehavior
	{
		Action<Stream> TheBehavior;

		internal DynamicDrop(Action<Stream> SeatTypeId)
		{
			this.TheBehavior = SeatTypeId;
		}

		protected override void EventsOfType(Stream ContextType)
		{
			TheBehavior(ContextType);
		}
	}
}
