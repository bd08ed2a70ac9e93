/*
 * Models chart error bars and the pieces they hold, and each class can produce a new instance of
 * itself field by field. TXlsxErrorBars keeps two optional WrappingReader values. Its range,
 * rename and query operations pass their arguments to both readers in order, first then second,
 * and skip a reader that is null. Each WrappingReader in turn forwards to its TXlsxNumberRef
 * target, again only when that target is set. FindByCommand applies the same forwarding to its
 * FileActions, and ULongLiteral copies an array of Examples element by element.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class TXlsxErrorBars
    {
        internal TXlsxErrorBarDirection firstEnum;
        internal TXlsxErrorBarType path;
        internal TXlsxErrorValueType status = TXlsxErrorValueType.i7aa645272a874d68a028b3053919ee1b;
        internal bool enabledFlag;
        internal WrappingReader firstReader;
        internal WrappingReader secondReader;
        internal Double value;
        internal Core.TObjectProperties properties;
        public TKeptXmlElementList flags;

        /// <summary>
        /// Deep copy: value fields are assigned, both readers and the properties are copied when
        /// present, and flags go through TKeptXmlElementList.GetRootScope.
        /// </summary>
        internal TXlsxErrorBars OutputJson3()
        {
            TXlsxErrorBars result = new TXlsxErrorBars();
            result.firstEnum = firstEnum;
            // path is assigned, not copied, so the copy shares it if TXlsxErrorBarType is a reference type.
            result.path = path;
            result.status = status;
            result.enabledFlag = enabledFlag;
            if (firstReader != null) {result.firstReader = firstReader.GetDirective();}
            if (secondReader != null) {result.secondReader = secondReader.GetDirective();}
            result.value = value;
            if (properties != null) {result.properties = (Core.TObjectProperties)properties.Clone();}
            result.flags = TKeptXmlElementList.GetRootScope(flags);
            return result;
        }

        /// <summary>
        /// Hands the element to TKeptXmlElementList.ForProperty with flags passed by ref, so the
        /// list field itself can be replaced; the readers play no part here.
        /// </summary>
        internal void KeyDown5(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref flags, encoder);
        }

        /// <summary>
        /// CsvHeaderTest and LogCustomEvent take the same range, two ints and copy context but
        /// reach different target calls: ShouldHave ends in TXlsxNumberRef.SetFlag, while
        /// ImportField ends in IsModule.
        /// </summary>
        internal void CsvHeaderTest(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (firstReader != null) {firstReader.ShouldHave(range, value1, value2, workflow);}
            if (secondReader != null) {secondReader.ShouldHave(range, value1, value2, workflow);}
        }

        internal void LogCustomEvent(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (firstReader != null) {firstReader.ImportField(range, value1, value2, workflow);}
            if (secondReader != null) {secondReader.ImportField(range, value1, value2, workflow);}
        }

        /// <summary>
        /// Forwards the old and new names to each reader, which passes them to its target's
        /// ToDescription; a null reader or a null target makes the call do nothing at that level.
        /// </summary>
        internal void MoveTo(string oldName, string newName)
        {
            if (firstReader != null) {firstReader.HidesByName(oldName, newName);}
            if (secondReader != null) {secondReader.HidesByName(oldName, newName);}
        }

        internal void IListIndexOf(TCopyContext workflow)
        {
            if (firstReader != null) {firstReader.AddResource(workflow);}
            if (secondReader != null) {secondReader.AddResource(workflow);}
        }

        /// <summary>
        /// Takes no arguments; each reader that is set calls AsyncStepInto on its target.
        /// </summary>
        internal void CreateOutRec()
        {
            if (firstReader != null) {firstReader.AcquireReader();}
            if (secondReader != null) {secondReader.AcquireReader();}
        }

        /// <summary>
        /// Unlike the range forwards, this one carries only the two ints and the copy context, and
        /// ends in each target's OnEmit.
        /// </summary>
        internal void RemoveRule(int value1, int value2, TCopyContext workflow)
        {
            if (firstReader != null) {firstReader.AddArguments(value1, value2, workflow);}
            if (secondReader != null) {secondReader.AddArguments(value1, value2, workflow);}
        }

        /// <summary>
        /// Returns true as soon as either reader's target reports RecenterView true, and the second
        /// reader is not asked if the first already answered true. Example: a null first reader and
        /// a second reporting true give true, while two null readers give false.
        /// </summary>
        internal Boolean GetModuleList()
        {
            if (firstReader != null && firstReader.TestWhereB()) {return true;}
            if (secondReader != null && secondReader.TestWhereB()) {return true;}
            return false;
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TXlsxErrorBarDirection f6cf0a48c5b29445899e4cce6c64997c5 => ref firstEnum;
        internal ref TXlsxErrorBarType ebc463c32c01d46849a89d8ffa6e62f90 => ref path;
        internal ref TXlsxErrorValueType tcc97e6828a6c4f27bcf1c9309226c310 => ref status;
        internal ref bool ide826054de954852b82ce2e33e4c231a => ref enabledFlag;
        internal ref WrappingReader ne65ca3a19c704124aa7184abbc836b19 => ref firstReader;
        internal ref WrappingReader x06c5663d269545f0aa28eb784b8d6cc7 => ref secondReader;
        internal ref Double v2f725b0d20754cb3b3fdd73d9b79a4b0 => ref value;
        internal ref Core.TObjectProperties z10bcb9ca488f45abad0c9329dbc34226 => ref properties;
        internal ref TKeptXmlElementList ia2eda465dbfd4b5ebce8752a5e6d32e9 => ref flags;
        #endregion
    }

    /// <summary>
    /// Wraps one TXlsxNumberRef together with an enabled flag; every method except the copy is a
    /// null-guarded forward to that target, and enabled plays no part in the forwarding.
    /// </summary>
    internal class WrappingReader
    {

        internal bool enabled;
        internal TXlsxNumberRef target;

        /// <summary>
        /// enabled is copied by value; target becomes the result of its AppendChild when set and
        /// stays null otherwise.
        /// </summary>
        internal WrappingReader GetDirective()
        {
            WrappingReader result = new WrappingReader();
            result.enabled = enabled;
            if (target != null) {result.target = target.AppendChild();}
            return result;
        }

        internal void ShouldHave(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (target != null) {target.SetFlag(range, value1, value2, workflow);}
        }

        internal void ImportField(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (target != null) {target.IsModule(range, value1, value2, workflow);}
        }

        internal void HidesByName(string oldName, string newName)
        {
            if (target != null) {target.ToDescription(oldName, newName);}
        }

        internal void AddResource(TCopyContext workflow)
        {
            if (target != null) {target.IntValueBasic(workflow);}
        }

        internal void AcquireReader()
        {
            if (target != null) {target.AsyncStepInto();}
        }

        internal void AddArguments(int value1, int value2, TCopyContext workflow)
        {
            if (target != null) {target.OnEmit(value1, value2, workflow);}
        }

        /// <summary>
        /// A null target counts as false rather than throwing.
        /// </summary>
        internal bool TestWhereB()
        {
            if (target != null && target.RecenterView()) { return true;}
            return false;
        }


        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref bool r545f07f5fb114ea7bdbd8a4ae8ff4bed => ref enabled;
        internal ref TXlsxNumberRef lac8939332644404c952d629907ba7d68 => ref target;
        #endregion
    }

    /// <summary>
    /// Pairs a fixed category data kind with an optional FileActions and mirrors WrappingReader's
    /// forwards: the same SetFlag, IsModule, ToDescription, IntValueBasic, AsyncStepInto, OnEmit
    /// and RecenterView calls are made on actions when it is set.
    /// </summary>
    internal class FindByCommand
    {
        /// <summary>
        /// Readonly, so it can only be set in the constructor, which is why TryReadAt passes it to
        /// the new instance's constructor.
        /// </summary>
        internal readonly TXlsxCategoryDataKind pathUtilities;
        internal FileActions actions;

        public FindByCommand(TXlsxCategoryDataKind utilities)
        {
            pathUtilities = utilities;
        }

        internal FindByCommand TryReadAt()
        {
            FindByCommand result = new FindByCommand(pathUtilities);
            if (actions != null) {result.actions = actions.DetokenizeUrl();}
            return result;
        }

        internal void UpdateReserved(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (actions != null) {actions.SetFlag(range, value1, value2, workflow);}
        }

        internal void WriteItems(Core.TXlsCellRange range, int value1, int value2, TCopyContext workflow)
        {
            if (actions != null) {actions.IsModule(range, value1, value2, workflow);}
        }

        internal void AreCompatible(string oldName, string newName)
        {
            if (actions != null) {actions.ToDescription(oldName, newName);}
        }

        internal void ConvertEvent(TCopyContext workflow)
        {
            if (actions != null) {actions.IntValueBasic(workflow);}
        }

        internal void PopOnBigWorks()
        {
            if (actions != null) {actions.AsyncStepInto();}
        }

        internal void BuildObject(int value1, int value2, TCopyContext workflow)
        {
            if (actions != null) {actions.OnEmit(value1, value2, workflow);}
        }

        /// <summary>
        /// Returns false when actions is null; otherwise returns whatever actions.RecenterView
        /// returns.
        /// </summary>
        internal bool CreateTeam()
        {
            if (actions != null && actions.RecenterView()) { return true;}
            return false;
        }


        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal TXlsxCategoryDataKind k75de93b216374e19a60378776065cb4c { get { return pathUtilities; } }
        /// <summary>
        /// pathUtilities is exposed through a getter because a plain ref return cannot refer to a
        /// readonly field; actions is writable, so it gets a ref alias.
        /// </summary>
        internal ref FileActions ab4386d26421541469c36793c210fb47a => ref actions;
        #endregion
    }

    /// <summary>
    /// Holds an array of Examples; CheckAll returns a new ULongLiteral with a new array of the same
    /// length.
    /// </summary>
    internal class ULongLiteral
    {
        internal Examples[] items;

        internal ULongLiteral CheckAll()
        {
            ULongLiteral result = new ULongLiteral();
            // A null array gives a result whose items is also null; an empty array gives a new
            // empty array.
            if (items == null) {return result;}
            result.items = new Examples[items.Length];
            for (int j = 0; j < items.Length; j++)
            {
                // Elements are not null-checked, so every entry must be set. For three items,
                // three SelectElement calls fill slots 0 to 2 in order.
                result.items[j] = items[j].SelectElement();
            }
            return result;
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref Examples[] b5d3a479ecb8a4f909b38680e031f2cf4 => ref items;
        #endregion
    }

    internal class Examples
    {
        internal long number;
        internal bool firstFlag;
        internal DeviceRequest request;
        internal bool secondFlag;
        internal long? optionalNumber;
        internal Core.TObjectProperties properties;
        internal ReplayProxy proxy;
        public TKeptXmlElementList flags;

        /// <summary>
        /// number, both flags and the nullable optionalNumber are copied by value. request, proxy
        /// and properties become the results of SetSetting, DoExecuteAsGet and Clone when set.
        /// flags is passed to TKeptXmlElementList.GetRootScope even when it is null.
        /// </summary>
        internal Examples SelectElement()
        {
            Examples result = new Examples();
            result.number = number;
            result.firstFlag = firstFlag;
            if (request != null) {result.request = request.SetSetting();}
            result.secondFlag = secondFlag;
            result.optionalNumber = optionalNumber;
            if (properties != null) {result.properties = (Core.TObjectProperties)properties.Clone();}
            if (proxy != null) {result.proxy = proxy.DoExecuteAsGet();}
            result.flags = TKeptXmlElementList.GetRootScope(flags);
            return result;
        }

        /// <summary>
        /// Same ref hand-off to ForProperty as KeyDown5 in TXlsxErrorBars.
        /// </summary>
        internal void TryGetPairFrom(TKeptXmlElement encoder)
        {
            TKeptXmlElementList.ForProperty(ref flags, encoder);
        }

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref long x0af58cc5027c45a2b58188f92963f2d4 => ref number;
        internal ref bool qeb28db2c91bb445793df0c7134f0d3c8 => ref firstFlag;
        internal ref DeviceRequest f100c418c16294e68b17f95929a25a28a => ref request;
        internal ref bool s8d00ea95d5dd48b788dc47bc4570ae32 => ref secondFlag;
        internal ref long? pd399440798de4003af21003df0d089d1 => ref optionalNumber;
        internal ref Core.TObjectProperties fd72c32ad5ff649e39e82675c214cdcfa => ref properties;
        internal ref ReplayProxy dca18a38712654e29901ca821ba33896e => ref proxy;
        internal ref TKeptXmlElementList w75b884ff3e1b4fea9bfe0ea8e85dc41c => ref flags;
        #endregion
    }
}
