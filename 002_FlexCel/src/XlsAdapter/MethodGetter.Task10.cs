/*
 * Holds a small tree of settings records that can each copy themselves and keep extra XML elements
 * in a Bits list. Copying runs downward: LinqTypeHelper.CompleteAsync copies each MongoOp through
 * CloseSocket, which copies its SearchScope through StopTotal, and that copies its BsonDouble,
 * Redirectable and MethodGetter in turn; RemoveAssembly reaches DeviceRequest and MongoOp the same
 * way. Range, row and column, rename and copy-context calls travel from LinqTypeHelper across its
 * Ops list through each MongoOp to the MethodGetter in its scope, and stop quietly wherever a link
 * is null.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RemoveAssembly
	{
        internal long Id;
        internal TObjectProperties Properties;
        internal TShapeTextBody Block;
        internal DeviceRequest Request;
        internal MongoOp Op;
        public TKeptXmlElementList Bits;

        /// <summary>
        /// Builds a new RemoveAssembly: Id is copied by value, and Block always goes through
        /// PeekMessage. Properties, Request and Op are copied through Clone, SetSetting and
        /// CloseSocket only when they are present, so a null here stays null in the copy.
        /// </summary>
        internal RemoveAssembly FindAssemblies()
		{
			RemoveAssembly x = new RemoveAssembly();
			
            x.Id = Id;
            if (Properties != null) x.Properties = (TObjectProperties)this.Properties.Clone();
            x.Block = Block.PeekMessage();
            if (Request != null) x.Request = this.Request.SetSetting();
            if (Op != null) x.Op = this.Op.CloseSocket();

            x.Bits = TKeptXmlElementList.GetRootScope(this.Bits);

			return x;
		}
		            
        /// <summary>
        /// Bits is passed by ref, so TKeptXmlElementList.ForProperty can assign the field itself
        /// and not only act on the list it points to.
        /// </summary>
        internal void StartDragDrop(TKeptXmlElement encoder)
		{
            TKeptXmlElementList.ForProperty(ref Bits, encoder);
		}		


        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref long ze48a7d881caa495d9faca003fd32aefb => ref Id;
        internal ref TObjectProperties kdca9e708f21f4b76a88c48df06f895de => ref Properties;
        internal ref TShapeTextBody zefc794fb30b74041a98580ef6fe452e6 => ref Block;
        internal ref DeviceRequest z190c4e8219144bb9a32ef41ae3b96576 => ref Request;
        internal ref MongoOp n5117158596964163918e505277ecfde4 => ref Op;
        internal ref TKeptXmlElementList wbe0c26c3e9c24d0ea0df1128935960ed => ref Bits;
        #endregion
	}

	internal class DeviceRequest
	{
        /// <summary>
        /// Starts true, so a new DeviceRequest is enabled until it is set otherwise, and SetSetting
        /// carries the current value over.
        /// </summary>
        internal bool Enabled = true;
        internal TChartMarkerType MarkerType;
        internal int Value;
        internal TObjectProperties Properties;
        public TKeptXmlElementList Bits;

        /// <summary>
        /// Copies Enabled, MarkerType and Value by value, Properties through Clone only when
        /// non-null, and Bits through GetRootScope.
        /// </summary>
        internal DeviceRequest SetSetting()
		{
			DeviceRequest d = new DeviceRequest();
			
			d.Enabled = Enabled;

            d.MarkerType = this.MarkerType;
            d.Value = this.Value;
            if (Properties != null) d.Properties = (TObjectProperties)this.Properties.Clone();
            d.Bits = TKeptXmlElementList.GetRootScope(this.Bits);

			return d;
		}
		
        /// <summary>
        /// Uses the same by-ref pattern as RemoveAssembly.StartDragDrop, acting on this record's
        /// own Bits.
        /// </summary>
        internal void SetInModule(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref Bits, encoder);
		}		

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref bool o7bb6795c350c4ab6a4247bbc28a4ac6b => ref Enabled;
        internal ref TChartMarkerType e5166e38d25e549838ca98b7c97f34af5 => ref MarkerType;
        internal ref int id92ce64881cd4190a34672532d6cb762 => ref Value;
        internal ref TObjectProperties u89265877e1ee4c089b6beaaffd5c9aa6 => ref Properties;
        internal ref TKeptXmlElementList r0527243c760240c3bf0e51ea2d1b059d => ref Bits;
        #endregion
	}

    /// <summary>
    /// This is a value type, so assigning or returning a BsonDouble copies all of its fields, and
    /// any field of reference type then points to the same object in both copies.
    /// </summary>
    internal struct BsonDouble
    {
        internal SettingsModel cd872f68915c6464cb9f779a38a830c6c;
        internal TObjectProperties bc8f40d7063194f0e81870600b136a2e6;
        internal TShapeTextBody q9393ecb1b78e4ffe8e256fbd3bce82bf;
        internal TXlsxDataLabelPos bf67c809bb21a41d29ec63204fe8f8b7e;
        internal bool? le2e575d35d8b4782b7c82b70806f3059;
        internal bool? e24540c43b4ff42029dc82d56ab0b5d02;
        internal bool? a82a0f65f6cee49ac8ff85e8254763db7;
        internal bool? be1183c5c6fdb4af0b8a47dcc4f5fdabb;
        internal bool? m2d6e0d14e1604dbbad20fe3b93394dd1;
        internal bool? v9814f6d205e44038b934918049f40b42;
        internal bool? xe3785d226be44918822bd49858f064f5;
        internal string d8bbdcb107d25454d88b2fb48f2cc9f1d;

        /// <summary>
        /// v starts as a field-for-field copy of this, which already carries Settings, Processor,
        /// the seven flags and Text. Only Properties (through Clone, when non-null) and Block
        /// (through PeekMessage) get new values. For example, if Properties is null, v.Properties
        /// keeps the null copied from this.
        /// </summary>
        internal BsonDouble ImportType()
        {
            BsonDouble v = this;
            v.Settings = this.Settings;
            if (Properties != null) v.Properties = (TObjectProperties)this.Properties.Clone();
            v.Block = this.Block.PeekMessage();
            v.Processor = this.Processor;
            v.Flag1 = this.Flag1;
            v.Flag2 = this.Flag2;
            v.Flag3 = this.Flag3;
            v.Flag4 = this.Flag4;
            v.Flag5 = this.Flag5;
            v.Flag6 = this.Flag6;
            v.Flag7 = this.Flag7;
            v.Text = this.Text;
            return v;
        }

        #region Members under their plain names
        // The fields carry the hash names the chart reader, writer and XlsxChart pass by ref or out (a struct
        // can give no ref to its own field); each property stands for the field named in its body.
        internal SettingsModel Settings { get { return cd872f68915c6464cb9f779a38a830c6c; } set { cd872f68915c6464cb9f779a38a830c6c = value; } }
        internal TObjectProperties Properties { get { return bc8f40d7063194f0e81870600b136a2e6; } set { bc8f40d7063194f0e81870600b136a2e6 = value; } }
        internal TShapeTextBody Block { get { return q9393ecb1b78e4ffe8e256fbd3bce82bf; } set { q9393ecb1b78e4ffe8e256fbd3bce82bf = value; } }
        internal TXlsxDataLabelPos Processor { get { return bf67c809bb21a41d29ec63204fe8f8b7e; } set { bf67c809bb21a41d29ec63204fe8f8b7e = value; } }
        internal bool? Flag1 { get { return le2e575d35d8b4782b7c82b70806f3059; } set { le2e575d35d8b4782b7c82b70806f3059 = value; } }
        internal bool? Flag2 { get { return e24540c43b4ff42029dc82d56ab0b5d02; } set { e24540c43b4ff42029dc82d56ab0b5d02 = value; } }
        internal bool? Flag3 { get { return a82a0f65f6cee49ac8ff85e8254763db7; } set { a82a0f65f6cee49ac8ff85e8254763db7 = value; } }
        internal bool? Flag4 { get { return be1183c5c6fdb4af0b8a47dcc4f5fdabb; } set { be1183c5c6fdb4af0b8a47dcc4f5fdabb = value; } }
        internal bool? Flag5 { get { return m2d6e0d14e1604dbbad20fe3b93394dd1; } set { m2d6e0d14e1604dbbad20fe3b93394dd1 = value; } }
        internal bool? Flag6 { get { return v9814f6d205e44038b934918049f40b42; } set { v9814f6d205e44038b934918049f40b42 = value; } }
        internal bool? Flag7 { get { return xe3785d226be44918822bd49858f064f5; } set { xe3785d226be44918822bd49858f064f5 = value; } }
        internal string Text { get { return d8bbdcb107d25454d88b2fb48f2cc9f1d; } set { d8bbdcb107d25454d88b2fb48f2cc9f1d = value; } }
        #endregion
    }

    internal struct SearchScope
    {
        internal BsonDouble m1c806a577fe44424955005e960154d25;
        internal Redirectable g4f74d63563c54347b6ae86e675c21e04;
        internal MethodGetter zbde464f82e424fe5888b5e722cc01c4a;
        internal bool? e96c241a548be4c61a50fdc30e67b3698;

        /// <summary>
        /// Starts from a default SearchScope, so Redirect and Getter stay null in the copy whenever
        /// they are null here. Value goes through BsonDouble.ImportType, and Redirect and Getter
        /// are copied through ResolveSizeOf and GetNonce.
        /// </summary>
        internal SearchScope StopTotal()
        {
            SearchScope m;
            m = new SearchScope();
            m.Value = this.Value.ImportType();
            if (this.Redirect != null) m.Redirect = this.Redirect.ResolveSizeOf();
            if (this.Getter != null) m.Getter = this.Getter.GetNonce();
            return m;
        }

        #region Members under their plain names
        // The fields carry the hash names the chart reader, writer and XlsxChart pass by ref or out (a struct
        // can give no ref to its own field); each property stands for the field named in its body.
        internal BsonDouble Value { get { return m1c806a577fe44424955005e960154d25; } set { m1c806a577fe44424955005e960154d25 = value; } }
        internal Redirectable Redirect { get { return g4f74d63563c54347b6ae86e675c21e04; } set { g4f74d63563c54347b6ae86e675c21e04 = value; } }
        internal MethodGetter Getter { get { return zbde464f82e424fe5888b5e722cc01c4a; } set { zbde464f82e424fe5888b5e722cc01c4a = value; } }
        internal bool? Flag { get { return e96c241a548be4c61a50fdc30e67b3698; } set { e96c241a548be4c61a50fdc30e67b3698 = value; } }
        #endregion
    }

    internal struct UIModes
    {
        internal BsonDouble m6b6410fd7b714aa7940619fab30ebdb9;
        internal bool? j84c2a14748cf429c9012208cf961c0d1;
        internal TObjectProperties d53f631c767c745ac919d2156cbeb6be8;

        /// <summary>
        /// Properties is cloned into the copy when present.
        /// </summary>
        internal UIModes GetInnermost()
        {
            // The initializer assigns through the properties. Value comes back from ImportType as
            // a separate struct, and Flag, a nullable bool, is copied by value.
            UIModes u = new UIModes() { Value = this.Value.ImportType(), Flag = this.Flag };
            if (Properties != null) u.Properties = (TObjectProperties)this.Properties.Clone();
            return u;
        }

        #region Members under their plain names
        // The fields carry the hash names the chart reader, writer and XlsxChart pass by ref or out (a struct
        // can give no ref to its own field); each property stands for the field named in its body.
        internal BsonDouble Value { get { return m6b6410fd7b714aa7940619fab30ebdb9; } set { m6b6410fd7b714aa7940619fab30ebdb9 = value; } }
        internal bool? Flag { get { return j84c2a14748cf429c9012208cf961c0d1; } set { j84c2a14748cf429c9012208cf961c0d1 = value; } }
        internal TObjectProperties Properties { get { return d53f631c767c745ac919d2156cbeb6be8; } set { d53f631c767c745ac919d2156cbeb6be8 = value; } }
        #endregion
    }

    internal class MongoOp
    {
        internal long Id;
        internal bool Flag;
        internal SearchScope Scope;
        public TKeptXmlElementList Bits;

        /// <summary>
        /// Id and Flag copy by value, Scope goes through SearchScope.StopTotal, and Bits goes
        /// through GetRootScope.
        /// </summary>
        internal MongoOp CloseSocket()
        {
            return new MongoOp() { Id = this.Id, Flag = this.Flag, Scope = this.Scope.StopTotal(), Bits = TKeptXmlElementList.GetRootScope(this.Bits) };
        }

        /// <summary>
        /// Each forwarding method below passes its arguments unchanged to one MethodGetter method
        /// on Scope.Getter and does nothing when Getter is null. The pairs are ConvertIndexer to
        /// MergeInto, EmitBranchable to IsKeyDown, DefaultSort to BitXor, IfUrlEquals to SetAnchor,
        /// PopulateObject to IsCorrupt, and RemoveNonceRow to WriteAttribute.
        /// </summary>
        internal void ConvertIndexer(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
            if (this.Scope.Getter != null) this.Scope.Getter.MergeInto(range, rowCount, colCount, workflow);
		}
		
        internal void EmitBranchable(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (this.Scope.Getter != null) this.Scope.Getter.IsKeyDown(range, rowCount, colCount, workflow);
		}
		
        internal void DefaultSort(string oldName, string newName)
		{
			if (this.Scope.Getter != null) this.Scope.Getter.BitXor(oldName, newName);
		}
		
        internal void IfUrlEquals(TCopyContext workflow)
		{
			if (this.Scope.Getter != null) this.Scope.Getter.SetAnchor(workflow);
		}
		
        internal void PopulateObject()
		{
			if (this.Scope.Getter != null) this.Scope.Getter.IsCorrupt();
		}
		
        internal void RemoveNonceRow(int row, int col, TCopyContext workflow)
		{
			if (this.Scope.Getter != null) this.Scope.Getter.WriteAttribute(row, col, workflow);
		}
		
        /// <summary>
        /// Returns true only when Scope has a Getter and its StatusMessage7 reports true. A missing
        /// Getter counts as false, and the &amp;&amp; keeps StatusMessage7 from being called on
        /// null.
        /// </summary>
        internal bool SafeGetValue()
		{
			if(this.Scope.Getter != null && this.Scope.Getter.StatusMessage7())
			{return true;}
			return false;
		}
		
        internal void SetVisible(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref Bits, encoder);
		}		

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref long kf49c871e89084f7d9f480cf6f52dbbea => ref Id;
        internal ref bool p2b340078ae79455aba14fad666818627 => ref Flag;
        internal ref SearchScope m5bcffdaa314549bda8b1f810a0b2768c => ref Scope;
        internal ref TKeptXmlElementList qe87d5bd50b7c4c7096411bf0cea44fd3 => ref Bits;
        #endregion
	}

	internal class LinqTypeHelper
	{
        /// <summary>
        /// readonly fixes the list instance, not its contents. Items can still be added or removed,
        /// and null entries are skipped by the forwarding loops below.
        /// </summary>
        internal readonly List<MongoOp> Ops = new List<MongoOp>();
        internal bool Flag;
        internal UIModes Modes;
        public TKeptXmlElementList Bits;

        /// <summary>
        /// Each op is copied by CloseSocket in order, so the copy has the same Count and order as
        /// this list. Capacity is set first so the adds need no regrowth. Modes goes through
        /// UIModes.GetInnermost and Bits through GetRootScope.
        /// </summary>
        internal LinqTypeHelper CompleteAsync()
		{
			LinqTypeHelper d = new LinqTypeHelper();
			d.Ops.Capacity = this.Ops.Capacity;
			for (int i = 0; i < this.Ops.Count; i++)
			{
                d.Ops.Add(this.Ops[i].CloseSocket());
			}
            d.Flag = this.Flag;
            d.Modes = this.Modes.GetInnermost();
            d.Bits = TKeptXmlElementList.GetRootScope(this.Bits);
			return d;
		}

        internal void GetBytes(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref Bits, encoder);
        }	

        /// <summary>
        /// Walks Ops by index and hands the range, counts and context to each non-null op. The
        /// loops that follow share this shape, each calling its own MongoOp method.
        /// </summary>
        internal void ApplyWrappers(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].ConvertIndexer(range, rowCount, colCount, workflow);
			}
		}
		
        internal void ScaffoldAction(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].EmitBranchable(range, rowCount, colCount, workflow);
			}
		}
		
        internal void GetGenerator(string oldName, string newName)
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].DefaultSort(oldName, newName);
			}
		}

        internal void ReduceBigInt(TCopyContext workflow)
        {
            for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].IfUrlEquals(workflow);
			}
        }

        internal void AppendCount()
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].PopulateObject();
			}
		}
		
        internal void MatchThis(int row, int col, TCopyContext workflow)
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null) this.Ops[i].RemoveNonceRow(row, col, workflow);
			}
		}
		
        /// <summary>
        /// Returns true at the first non-null op whose SafeGetValue is true and stops there. An
        /// empty list, or one holding only nulls or false results, gives false.
        /// </summary>
        internal bool CanMatch()
		{
			for (int i = 0; i < this.Ops.Count; i++)
			{
				if (this.Ops[i] != null && this.Ops[i].SafeGetValue()) {return true;}
			}
			return false;
		}		

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal List<MongoOp> gcaa92c62845e4c56ad9caf1c24e9ec47 { get { return Ops; } }
        internal ref bool af7567a60b8a44a5ab6a92ebe79ecb0e9 => ref Flag;
        internal ref UIModes v01c64008a23f42b699d0d4efe6fc5bf1 => ref Modes;
        internal ref TKeptXmlElementList uff7218f017ab49359a06d3a742488c99 => ref Bits;
        #endregion
	}
}
