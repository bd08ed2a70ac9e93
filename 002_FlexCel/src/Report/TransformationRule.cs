/*
 * Defines the evaluation state passed through report values and the base node types that write
 * into it. IndexedNode carries the result, its value type, position data and references it does
 * not own, and AddBaseType resets the per-evaluation fields. NodeList fills that state through
 * overridable hooks: AssertCorrect calls MarkAsChanged, and NullNotInEnum calls GetImagePath,
 * which yields #N/A. When the state has a context, the node asks it for an entry under its name
 * before the hook runs and stores the computed result in that entry afterwards. InputNode returns
 * a fixed value, and DatePrompt also records a clone of its item in the state's collector when one
 * is set.
 */
using System;
using FlexCel.Core;
using System.Xml;
using System.Text;

namespace FlexCel.Report
{
	#region ParserInterval
	[Alias("Object", "TReportValue")]
	internal class IndexedNode
	{
        #region Variables
		internal int TheLogs;
		internal HostLogger IsAspxSource;
		internal HostLogger BusyWatch;
		internal object HTTOPRIGHT;
		internal TValueType FindDuration;
		internal int GreenLevels;
		internal int PopReceipt;
		[Borrower]
		internal TAutofitInfo TCount;
		[Borrower]
		internal TryCatch EmailLabel;
		[Borrower]
		internal SparkleUser IsArgb;

		internal bool IsInChar;
		internal bool UniqueColors;
		internal bool OnSuccess;

		internal HostBuilder CommandAction;

		[Borrower]
		internal BSONTypes LastWriteDate;

		[Borrower]
		internal NewTypeContext SchemeField;
		internal int TableTriggers;
		internal int IpLeft;

		[Borrower]
		internal ExcelFile AllUpper;
        [Borrower]
		internal SourceFoo FirstLeft;
		[Borrower]
		internal MixinCall Signaler;
		[Borrower]
		internal MixinCall ThePolicy;
        #endregion

        #region Constructors
        /// <summary>
        /// Resets the per-evaluation fields and clears the workbook and both collectors. Other
        /// references and the flags other than OnSuccess keep their defaults.
        /// </summary>
        internal IndexedNode()
		{
			AddBaseType();
			FirstLeft = null;
			Signaler = null;
			ThePolicy = null;
			AllUpper = null;
		}

		internal IndexedNode(NewTypeContext MachineName): this()
		{
			SchemeField = MachineName;
		}
        #endregion

        #region Methods
		/// <summary>
		/// Clears the result, formats and indexes to null or -1 so the same state can serve another
		/// evaluation. Context, workbook and collectors are left as they are.
		/// </summary>
		internal void AddBaseType()
		{
            TableTriggers = -1;
            IpLeft = -1;
            TheLogs = -1;
            IsAspxSource = null;
            BusyWatch = null;
            HTTOPRIGHT = null;
            FindDuration = TValueType.Comment;
            GreenLevels = 0;
            PopReceipt = 0;
            TCount = null;
            OnSuccess = false;
            CommandAction = HostBuilder.PtMaxPosition;
        }
        #endregion
    }
	#endregion

	#region AssignmentHandling
	[Alias("Object", "TReportValue")]
	internal class NodeList : IDisposable
	{
		#region Variables

		internal TValueType MultiPolygon;
		internal int YyVals;
		internal string SystemLogger;
		#endregion

		#region Constructors
		internal NodeList(string NodeData, TValueType ReadWriteProp, int Employees)
		{
			SystemLogger = NodeData;
			MultiPolygon = ReadWriteProp;
			YyVals = Employees;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Only acts when a context is present: it gets the entry for this node's name, passing the
		/// current result, and then calls ReadFieldType. Otherwise it returns null.
		/// </summary>
		private TextAnchor VisitRule(IndexedNode Conversation)
		{
			TextAnchor NewRef = null;
			if (Conversation.SchemeField != null)
			{
				NewRef = Conversation.SchemeField.GetChars(SystemLogger, Conversation.HTTOPRIGHT);
				Conversation.SchemeField.ReadFieldType();
			}
			return NewRef;
		}
		#endregion

		internal void EnumDiffNumber(IndexedNode Confidence)
		{
			Confidence.HTTOPRIGHT = null;
			Confidence.FindDuration = MultiPolygon;
		}

		protected virtual void MarkAsChanged(int ReadState, int SpaRoom4, int DoubleN, int Languages, IndexedNode WriteSymbols)
		{
			EnumDiffNumber(WriteSymbols);
		}

        /// <summary>
        /// Fallback hook: the result is #N/A unless a subclass overrides it.
        /// </summary>
        protected virtual void GetImagePath(int StrokeShape, int LoadedTriggers, int AstNodes, int BsonType, IndexedNode NestedSource)
		{
			EnumDiffNumber(NestedSource);
			NestedSource.HTTOPRIGHT = TFlxFormulaErrorValue.ErrNA;
		}

		/// <summary>
		/// Order matters here. The context entry is fetched before MarkAsChanged overwrites
		/// HTTOPRIGHT, and the new result is copied into that entry afterwards, followed by
		/// SetRangeIL.
		/// </summary>
		internal void AssertCorrect(int ScriptPack, int CanShutdown, int PreviousLine, int ForwardMessage, IndexedNode BaseIdentifier)
		{
			TextAnchor NewRef = VisitRule(BaseIdentifier);
			MarkAsChanged(ScriptPack, CanShutdown, PreviousLine, ForwardMessage, BaseIdentifier);

			if (NewRef != null)
			{
				NewRef.ServerName = BaseIdentifier.HTTOPRIGHT;
				BaseIdentifier.SchemeField.SetRangeIL();
			}
		}

        internal void NullNotInEnum(int InDocument, int LineEnding, int InReceive, int IsComment, IndexedNode ExtraData)
		{
			TextAnchor NewRef = VisitRule(ExtraData);
			GetImagePath(InDocument, LineEnding, InReceive, IsComment, ExtraData);

			if (NewRef != null)
			{
				NewRef.ServerName = ExtraData.HTTOPRIGHT;
				ExtraData.SchemeField.SetRangeIL();
			}
		}

        internal virtual TOneCellValue AddFolder(int UserQuestion, int SpaRoom15, int UnsavedValue, int UseCheckpoints, NewTypeContext RandomGuid, int CancelCommand)
		{
			return null;
		}

		/// <summary>
		/// Calls AddFolder with zero positions and no context; the result is null unless a subclass
		/// overrides AddFolder.
		/// </summary>
		internal virtual TOneCellValue JValueAddition()
		{
			return AddFolder(0, 0, 0, 0, null, 0);
		}

		internal virtual CorpubPublish GetExtensions()
		{
			return null;
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool SpaRoom12)
		{

		}
		#endregion
    }
	#endregion

	#region ConstantHandling
	internal class InputNode: NodeList
	{
		#region Variables
		[Alias("TCellValue")]
		internal object Intrinsic;
		#endregion

		#region Constructors
		/// <summary>
		/// The first argument is not used. The node is named Constant, has type Const and its
		/// number is -1.
		/// </summary>
		internal InputNode(TOneCellValue MisfireTime, object RouteType) : base("Constant", TValueType.Const, -1)
		{
			Intrinsic = RouteType;
		}
		#endregion

		/// <summary>
		/// Writes the stored constant directly, without clearing the result first.
		/// </summary>
		protected override void MarkAsChanged(int TestProperty1, int WriterList, int SubProperty2, int IndentChars, IndexedNode ReadingMode)
		{
			ReadingMode.HTTOPRIGHT = Intrinsic;
			ReadingMode.FindDuration = MultiPolygon;
		}
	}
	#endregion

	#region HelperMethods
	internal class DatePrompt : NodeList
	{
		#region Variables
		internal TypeArguments SourceVar;
		#endregion

		#region Constructors
		internal DatePrompt(string DateTimeN, TOneCellValue MainBus, TypeArguments PInvokeInfo): base(DateTimeN, TValueType.FormatRange, -1)
		{
			SourceVar = PInvokeInfo;
		}
		#endregion

		/// <summary>
		/// When the state has a collector, a clone of the item is added to it before the base hook
		/// clears the result.
		/// </summary>
		protected override void MarkAsChanged(int HasOutput, int OnKeyword, int EnumValue, int EndpointFilter, IndexedNode IfToken)
		{
            if (IfToken.Signaler != null)
            {
                IfToken.Signaler.HandleKeyPress(SourceVar);
            }
            base.MarkAsChanged(HasOutput, OnKeyword, EnumValue, EndpointFilter, IfToken);
        }
	}
	#endregion
}
