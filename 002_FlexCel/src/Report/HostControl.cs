using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
    /// <summary>
    /// Represents one section in the report tree.
    /// </summary>
    internal class HostControl: IComparable, Int32ToEnum
    {
		private SparkleFolder fieldTable;

		/// <summary>
		/// While greater than zero, a request to dispose this node only decrements it.
		/// </summary>
		internal int PartitionKey;

		[DataStream]
		private HostControl fieldParent;
		[DataStream]
		private HostControl fieldRealParent;
		private ExecutionState fieldChildren;

		private TXlsCellRange fieldRange;
		private TXlsCellRange fieldOriginalRange;
		private JsonCodec fieldCommandType;
		private string fieldCommand;
		private string fieldTag;
		private bool fieldUsePreLoaded;

		internal SudoOption[] RowSize;

		internal PinnedType Refanyval;

		internal SepiaEffect TrsutedAuth;

		internal bool JsonData;

		internal int SaveFinished;

		internal int NancyAssembly;

		internal int TaskGeneric;

		internal int GetConnection;

		internal int EncMap;

		internal MotionBlurData Colorizer;
		internal MotionBlurData LineString;

		internal bool ExpandPos;

		internal int ClassMeta;

		/// <summary>
		/// Allows to ignore levels when running the report.
		/// </summary>
		internal bool IGNORE;

		[DataStream]
		internal HostControl InvalidAclType;

		internal bool IpNone;

		internal int Ptrmode;

		/// <summary>
		/// Constructs a new node.
		/// </summary>
		internal HostControl(TableOperation treeEnum, SparkleFolder fromTable, HostControl parentNode,
			HostControl root, TXlsCellRange originalRange, string commandText, JsonCodec commandType, bool usePreLoaded,
			string tag, bool expandRange)
		{

			// The node registers itself in the tree list before any field is set, so the list
			// holds it even if later steps throw.
			if (treeEnum != null) treeEnum.Add(this);

			this.fieldTable = fromTable;
			fieldParent = parentNode;
			fieldRealParent = root;

			fieldChildren = new ExecutionState();

			fieldCommand = commandText;
			fieldCommandType = commandType;
			fieldTag = tag;
			fieldUsePreLoaded = usePreLoaded;

			if (originalRange != null)
			{
				// Both ranges are cloned so later changes to the current range leave the caller's
				// range and the original range untouched.
				fieldRange = (TXlsCellRange)originalRange.Clone();
				fieldOriginalRange = (TXlsCellRange)originalRange.Clone();

				if (expandRange)
				{
					// With expandRange, these command types stretch the range over every row, from
					// row 1 to one past the last row.
					if (PresetValues == JsonCodec.DetailColumn || PresetValues == JsonCodec.Mscorlib)
					{
						fieldRange.Top = 1;
						fieldRange.Bottom = FlxConsts.Max_Rows + 1;
					}
					// These command types, or a command type of 0, stretch the range over every
					// column.
					if (PresetValues == JsonCodec.Stats || PresetValues == 0)
					{
						fieldRange.Left = 1;
						fieldRange.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				fieldOriginalRange = null;
				fieldRange = null;
			}
		}
		internal HostControl(TableOperation treeEnum, SparkleFolder fromTable, HostControl parentNode,
			TXlsCellRange commandRange, string command, JsonCodec commandType, bool usePreLoaded,
			string tag, bool expandRange)

            :this (treeEnum, fromTable, parentNode, parentNode, commandRange, command, commandType, usePreLoaded, tag, expandRange)
		{
		}

		internal SparkleFolder HandlerFactory
		{
			get {return fieldTable;}
			set 
            {
                fieldTable = value;            
            }
		}
		internal int FirstName
        {
			get
            {
				if (HandlerFactory == null) return 1;
				return HandlerFactory.CanTransform;
			}
		}
		internal int IsWarning
		{
			get
			{
				// Never below 1; for example FirstName 3 with ClassMeta 5 gives 1, not -2.
				var ret = FirstName - ClassMeta;
				if (ret < 1) ret = 1;
				return ret;
			}
		}
		internal void ToByte(HostControl[] replacedNodes)
        {
			if (HandlerFactory != null && HandlerFactory.ByteCount != null)
			{
				var link = HandlerFactory.ByteCount;
				for (var i = 0; i < replacedNodes.Length; i++)
                {
					// Only a replaced node whose tag matches the link's NullHandle rebinds the
					// link's FloatingWindow to that node's table.
					if (replacedNodes[i] != null && link.NullHandle == replacedNodes[i].IsExecuting)
                    {
						link.FloatingWindow = MONITORINFO.ToArray(replacedNodes[i].HandlerFactory.InsertItemsAt(), link.PostLiteral);
					}
				}
			}
		}

		internal void ValidateLogOn(int count, int position, int index, int offset)
        {
			// Created on first use, anchored at the left column of this node's range plus the
			// offset.
			if (Colorizer == null) Colorizer = new MotionBlurData(TheTextBox.Left + offset);
			Colorizer.Logout(position, index, count);
		}
		
		internal void WriteModifiers(int count, int position, int index, int offset)
        {
			SaveFinished += count;
			// The count is kept on this node, while the position is recorded on the parent, one
			// level up only.
			if (ResizePalette != null) ResizePalette.ValidateLogOn(count, position, index, offset);
		}

		internal void OnRealized(int count, int position, int index, int offset)
        {
			// Created on first use, anchored at the top row of this node's range plus the offset.
			if (LineString == null) LineString = new MotionBlurData(TheTextBox.Top + offset);
			LineString.Logout(position, index, count);
		}

		internal void CreateBlob(int count, int position, int index, int offset)
        {
			NancyAssembly += count;
			if (ResizePalette != null) ResizePalette.OnRealized(count, position, index, offset);
		}

		/// <summary>
		/// Compiles the property maps on this node and its childs.
		/// </summary>
		internal void CompileBlock(MvxApplicable propmap)
        {
			if (HandlerFactory != null) HandlerFactory.ReadDocument();
			if (propmap == MvxApplicable.Default) return;
			var recmap = propmap;
			// Alignment1 applies only at this level; the children receive MemberMaps instead.
			if (propmap == MvxApplicable.Alignment1) recmap = MvxApplicable.MemberMaps;

			for (int i = 0; i< IsInvalid.TextSnapshot; i++)
			{
				var table = IsInvalid[i].HandlerFactory;
				if (table != null) table.JoinStrings();
				IsInvalid[i].CompileBlock(recmap);
			}
		}

		/// <summary>
		/// Initializes maps on this node and compiles them on childs.
		/// </summary>
		internal void InitObj3(MvxApplicable propmap)
        {
			// Without a table there is nothing to initialize here, but the children are still
			// visited.
			if (HandlerFactory != null) HandlerFactory.AddAutoMapper();

			if (propmap == MvxApplicable.Default) return;
			var recmap = propmap;
			if (propmap == MvxApplicable.Alignment1) recmap = MvxApplicable.MemberMaps;

			for (int i = 0; i < IsInvalid.TextSnapshot; i++)
			{
				var table = IsInvalid[i].HandlerFactory;
				if (table != null) table.JoinStrings();
				IsInvalid[i].CompileBlock(recmap);
			}
		}

		internal bool TrySetValue1()
        {
			if (HandlerFactory == null) return true;
			return HandlerFactory.SetToolTip();
		}

		/// <summary>
		/// Sets the flag on this node and all its childs.
		/// </summary>
		internal void DependsOnIis(bool val)
        {
			JsonData = val;
			if (IsInvalid != null)
				for (int i = IsInvalid.TextSnapshot - 1; i >= 0; i--) IsInvalid[i].DependsOnIis(val);
		}

		/// <summary>
		/// The range of cells covered by this node.
		/// </summary>
		internal TXlsCellRange TheTextBox { get { return fieldRange;} }

		/// <summary>
		/// The original range of this node.
		/// </summary>
		internal TXlsCellRange TabCount { get { return fieldOriginalRange;} }

		/// <summary>
		/// Points to the parent node.
		/// </summary>
		internal HostControl ResizePalette
		{
			get {return fieldParent;}
            set { fieldParent = value; }
		}

		/// <summary>
		/// Real parent node.
		/// </summary>
		internal HostControl RequiredList
        {
			get {return fieldRealParent;}
			set { fieldRealParent = value; }
		}

		/// <summary>
		/// Points to the child nodes.
		/// </summary>
		internal ExecutionState IsInvalid
		{
			get {return fieldChildren;}
		}

		/// <summary>
		/// Command type used to fill this node.
		/// </summary>
		internal JsonCodec PresetValues
		{
			get {return fieldCommandType;}
            set { fieldCommandType = value; }
		}

		internal bool Balance
        {
			get {return fieldUsePreLoaded;}
		}

		public string IsExecuting
        {
			get {return fieldTag;}
			set {fieldTag = value;}
		}

		/// <summary>
		/// Command used to fill this node.
		/// </summary>
		public string Regular
        {
			get {return fieldCommand;}
			set {fieldCommand = value;}
		}

		/// <summary>
		/// Sorts nodes by their ranges, so outer ranges come before the ranges they contain.
		/// </summary>
		public int CompareTo(object obj)
        {
			// Current ranges decide first; original ranges break ties between nodes whose current
			// ranges are equal.
			TXlsCellRange rangeA = ((HostControl)obj).TheTextBox;
			var ret = Compare(fieldRange, rangeA);
			if (ret != 0) return ret;

			TXlsCellRange rangeB = ((HostControl)obj).TabCount;
			return Compare(fieldOriginalRange, rangeB);
		}
		private static int Compare (TXlsCellRange r1, TXlsCellRange r2)
        {
			// Left and top ascending, then right and bottom descending, so a wider or taller range
			// sorts before the ranges it contains when they share the same top-left corner.
			if (r1.Left < r2.Left) return -1;
			if (r1.Left > r2.Left) return 1;

			if (r1.Top < r2.Top) return -1;
			if (r1.Top > r2.Top) return 1;

			if (r1.Right > r2.Right) return -1;
			if (r1.Right < r2.Right) return 1;
				
			if (r1.Bottom > r2.Bottom) return -1;
			if (r1.Bottom < r2.Bottom) return 1;

			return 0;
		}

		public int LocationsBag
        {
			get {return TheTextBox.Top;}
		}

		public int Friend
        {
			get {return TheTextBox.Left;}
		}

		public int Collections
        {
			get{return TheTextBox.Bottom;}
		}
		
		public int StartKey
        {
			get{return TheTextBox.Right;}
		}

		/// <summary>
		/// Disposes the node and all of its childs, unless PartitionKey is still positive.
		/// </summary>
		/// <param name="linksToSectionNodes">List of nodes this node is removed from, passed on to the childs. Can be null.</param>
		public void TestQRTZNET152(TableOperation linksToSectionNodes) 
		{
			// Each pending reference consumes one dispose request, so a node with PartitionKey 2
			// is only released on the third call.
			if (PartitionKey > 0)
			{
				PartitionKey--;
				return;
			}

			if (linksToSectionNodes != null && linksToSectionNodes.Contains(this)) linksToSectionNodes.Remove(this);
			ToCodeString(linksToSectionNodes, true);
		}
		

		/// <summary>
		/// Disposes the resources of this node, without touching its childs.
		/// </summary>
		public void CreateTableOk() 
		{
			ToCodeString(null, false);
		}

		private void ToCodeString(TableOperation linksToSectionNodes, bool disposeChildren) 
		{

			if (fieldTable != null)
            {
				fieldTable.Dispose();
			}

			if (RowSize != null)
			{
				foreach (var ac in RowSize)
					if (ac != null) 
                    {
						ac.Dispose();
					}
			}

			if (Refanyval != null)
            {
				Refanyval.Dispose();
			}

			if (TrsutedAuth != null) 
            {
				TrsutedAuth.Dispose();
			}

			if (disposeChildren)
			{
				for (int i = 0; i < IsInvalid.TextSnapshot; i++) 
				{
					var child = IsInvalid[i];
					// Without a list the children are disposed unconditionally; with a list each
					// child honours its own PartitionKey.
					if (linksToSectionNodes == null) child.CreateTableOk();
					else child.TestQRTZNET152(linksToSectionNodes);
				}
			}
            // Called on every path, including when the children are not disposed.
            System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Sums the extra size of the linked sibling nodes that start before the given column.
		/// </summary>
		internal int GetSymReader(int col)
        {
			if (ResizePalette == null) return 0;
			if (ResizePalette.InvalidAclType == null) return 0;

			var addToRow = 0;
			var ns = ResizePalette.InvalidAclType.IsInvalid;
			for (int i = 0; i < ns.TextSnapshot; i++)
			{
				if (ns[i].IpNone && ns[i].Friend < col)
				{
					// The first row of a linked node adds nothing; for example Ptrmode 3 over 4
					// columns adds (3 - 1) * 4 = 8.
					var rowInc = ns[i].Ptrmode;
					if (rowInc > 0) rowInc --;
					addToRow += rowInc * ns[i].TheTextBox.ColCount;
				}
			}

			return addToRow;
		}

		/// <summary>
		/// Sums the extra size of the child nodes that start before the given column.
		/// </summary>
		internal int Matching(int ptrPos)
        {
			var addToRow = 0;
			for (int i = 0; i < IsInvalid.TextSnapshot; i++)
			{
				if (IsInvalid[i].IpNone && IsInvalid[i].Friend < ptrPos)
				{
					var rowInc = IsInvalid[i].Ptrmode;
					if (rowInc > 0) rowInc --;
					addToRow += rowInc * IsInvalid[i].TheTextBox.ColCount;
				}
			}
			return addToRow;
		}

		/// <summary>
		/// Sums the size of the linked sibling nodes that start above the given row.
		/// </summary>
		internal int GetActionGroup(int row)
        {
			if (ResizePalette == null) return 0;
			if (ResizePalette.InvalidAclType == null) return 0;

			var addToRow = 0;
			var ns = ResizePalette.InvalidAclType.IsInvalid;
			for (int i = 0; i < ns.TextSnapshot; i++)
			{
				if (ns[i].IpNone && ns[i].LocationsBag < row)
				{
					// Unlike the column case, Ptrmode is added whole, with no minus one.
					addToRow += ns[i].Ptrmode;
				}
			}
			return addToRow;
		}

		internal bool GetMessagePart()
		{
			// True when this node or any descendant has an InvalidAclType set.
			if (InvalidAclType != null) return true;

			for (int i = 0; i < IsInvalid.TextSnapshot; i++) 
			{
				if (IsInvalid[i].GetMessagePart()) return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if every node in the path to the root has a CommandType of 0.
		/// </summary>
		internal bool AllSettings1()
        {
			HostControl n = this;
			while (n != null)
			{
				if (n.HandlerFactory != null && n.HandlerFactory.CommandType != 0) return false;
				n = n.ResizePalette;
			}
			return true;
		}

		/// <summary>
		/// Returns true if every node in the path to the root has a CommandType one less than its FirstName.
		/// </summary>
		internal bool PagedQuery()
        {
			HostControl n = this;
			while (n != null)
			{
				if (n.HandlerFactory != null && n.HandlerFactory.CommandType != n.FirstName - 1) return false;
				n = n.ResizePalette;
			}
			return true;
		}
	}
}
