#if COMPACTFRAMEWORK
#else
#endif


namespace FlexCel.Core
{
	#region HttpMangler
	internal abstract class HttpMangler: SessionState
	{
		internal abstract object MapAliases(string TopExpression, int OperationId);
	
		protected HttpMangler(int VisibleObjects, OpType IsLocked, ToolBarLabel TotalBytes): base(VisibleObjects, IsLocked, TotalBytes)
		{
		}

		internal override object GetLineSpan(Configurations IsSentinel, DifferentItem AddressExample, Forwarder AllSchedulers, DotChildC CreatedAt, WriteHtml WhiteSpaceText)
		{
			object[] Iteration = new object[2] {string.Empty, 1};
			return SetLoadedEvent(IsSentinel, AddressExample, CreatedAt, WhiteSpaceText, NameConfigName, ref Iteration, new PatternHelper[]{PatternHelper.ParentFactory, PatternHelper.EventKind}, false);
		}
		
		protected override object TestPush(DifferentItem OrderOfLoading, object[] Iteration)
		{
			return MapAliases((string)Iteration[0], (int)Iteration[1]);
		}
	}
	#endregion
	
	#region DocumentScript
	internal sealed class DocumentScript: FindByTask
	{
		internal DocumentScript(OpType ExampleText, ToolBarLabel IntValues): base(2, ExampleText, IntValues, true)
		{
		}

		protected override double M1Async(double DocumentHeight)
		{
			return DocumentHeight;
		}
		
		protected override double GetWorkItem(double CompiledType, double ContainerName)
		{
			return (ContainerName - CompiledType) * (ContainerName - CompiledType) / CompiledType;
		}

		internal override object GetLineSpan(Configurations DefaultPoint, DifferentItem ConnectionId, Forwarder CaseSensitive, DotChildC PrivateWrite, WriteHtml AddressFamily)
		{
			double[,] XValues = null;
			bool[,] Populations = null;
            object Result = GetBlendOps(DefaultPoint, ConnectionId, PrivateWrite, AddressFamily, ref Populations, ref XValues);
			if (Result != null) return Result;

			double ss = 0;
			int r = XValues.GetLength(0); int c = XValues.GetLength(1);
			for (int i = 0; i < r; i++) 
				for (int j = 0; j < c; j++) 
					if (!Populations[i,j]) ss += XValues[i, j];
        
			if (double.IsInfinity(ss)) return TFlxFormulaErrorValue.ErrDiv0;
			if (ss == 0) return TFlxFormulaErrorValue.ErrDiv0;
        
			double v = (r-1) * (c-1);
			if (r <= 1) 
			{
				if (c > 1) v = c - 1;
				else return TFlxFormulaErrorValue.ErrNA;
			}
			else if (c <= 1) v = r - 1;
        
			double inv = MvxMessage.AjaxRequest(v / 2, ss / 2);
			if (double.IsInfinity(inv) || double.IsNaN(inv)) return TFlxFormulaErrorValue.ErrNum;
			return inv;
		}
	}
	#endregion
	
	#region Cookie
	internal class Cookie
	{
		private int BuilderCache = 8;
		private string SetOnly;
		private int PendingSend;
		private TListBoxSelectionType InlineType;

		public Cookie()
		{
		}

		public Cookie(int NIndexesWas, string IsBsonMaxKey, int RecursionLimit, TListBoxSelectionType OriginalName)
		{
			BuilderCache = NIndexesWas;
			SetOnly = IsBsonMaxKey;
			PendingSend = RecursionLimit;
			InlineType = OriginalName;
		}
		
		public int AllowEmpty
		{
			get {return BuilderCache;}
			set {BuilderCache = value;}
		}

		internal string RemovedText
		{
			get {return SetOnly;}
			set {SetOnly = value;}
		}
		
		internal int MinSize
		{
			get {return PendingSend;}
			set {PendingSend = value;}
		}

		internal TListBoxSelectionType InMemorySize
		{
			get {return InlineType;}
			set {InlineType = value;}
		}
		
		internal Cookie WriteFlyweight()
		{
			return new Cookie(BuilderCache, SetOnly, PendingSend, InlineType);
		}
	}
	
	#endregion
}
