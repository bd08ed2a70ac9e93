/*
 * Holds a workbook reference, an optional string and three integers, all set by a constructor and
 * then read or changed either through the fields or through any of six groups of alias properties.
 * Every alias reads and writes a backing field directly with no checks or side effects, so a
 * change made through one name shows at once through all the other names and through the field
 * itself.
 */
using System;

namespace FlexCel.Core;

internal class TCellRef
{
    /// <summary>
    /// Public and settable from anywhere, unlike the other four fields, which are internal.
    /// </summary>
    [Borrower]
    public ExcelFile Defaulto;
    /// <summary>
    /// Null when the object is made with the four-argument constructor.
    /// </summary>
    internal string ProgramStart;
    internal int FireMethod;
    internal int GetterRole;
    internal int Scrollable;
    /// <summary>
    /// Passes null for the string; the integers keep their order, e.g. (wb, 2, 5, 7) gives
    /// FireMethod 2, GetterRole 5 and Scrollable 7.
    /// </summary>
    internal TCellRef(ExcelFile Stateless, int GrocerySynonym, int DumbName, int Updateable)
        : this(Stateless, null, GrocerySynonym, DumbName, Updateable)
    {
    }
    /// <summary>
    /// Stores each argument as given, without validation, so null or negative values are kept
    /// unchanged.
    /// </summary>
    internal TCellRef(ExcelFile Thumbsdown, string ExportedTypes, int PropertyNotSet, int Explain, int BehaviorId)
    {
        Defaulto = Thumbsdown;
        ProgramStart = ExportedTypes;
        FireMethod = PropertyNotSet;
        GetterRole = Explain;
        Scrollable = BehaviorId;
    }
    #region The same parts under the names other callers use
    /// <summary>
    /// Each group maps in order to Defaulto, ProgramStart, FireMethod, GetterRole and Scrollable;
    /// setting Current to 3 makes LicenseLines, InvalidAddress, Visible, BufferPool and Verbatim
    /// all read 3.
    /// </summary>
    internal ExcelFile UseProperties { get { return Defaulto; } set { Defaulto = value; } }
    internal string UseGrouping { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int Current { get { return FireMethod; } set { FireMethod = value; } }
    internal int Connection { get { return GetterRole; } set { GetterRole = value; } }
    internal int Forwarders { get { return Scrollable; } set { Scrollable = value; } }

    internal ExcelFile BaseClassMap { get { return Defaulto; } set { Defaulto = value; } }
    internal string SButton { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int LicenseLines { get { return FireMethod; } set { FireMethod = value; } }
    internal int TheSource { get { return GetterRole; } set { GetterRole = value; } }
    internal int UserName { get { return Scrollable; } set { Scrollable = value; } }

    internal ExcelFile TheUrl { get { return Defaulto; } set { Defaulto = value; } }
    internal string Qubitization { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int InvalidAddress { get { return FireMethod; } set { FireMethod = value; } }
    internal int Median { get { return GetterRole; } set { GetterRole = value; } }
    internal int InitObject { get { return Scrollable; } set { Scrollable = value; } }

    internal ExcelFile Person { get { return Defaulto; } set { Defaulto = value; } }
    internal string Nanosecond { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int Visible { get { return FireMethod; } set { FireMethod = value; } }
    internal int IsMapReduce { get { return GetterRole; } set { GetterRole = value; } }
    internal int Boundary { get { return Scrollable; } set { Scrollable = value; } }

    internal ExcelFile LastMessages { get { return Defaulto; } set { Defaulto = value; } }
    internal string BuffLength { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int BufferPool { get { return FireMethod; } set { FireMethod = value; } }
    internal int BookSearch { get { return GetterRole; } set { GetterRole = value; } }
    internal int IfMatch { get { return Scrollable; } set { Scrollable = value; } }

    /// <summary>
    /// Like the other groups, this one holds no storage of its own, so renaming or retyping a
    /// backing field means changing every group.
    /// </summary>
    internal ExcelFile OneNote { get { return Defaulto; } set { Defaulto = value; } }
    internal string WorkProfile { get { return ProgramStart; } set { ProgramStart = value; } }
    internal int Verbatim { get { return FireMethod; } set { FireMethod = value; } }
    internal int ScrollOffset { get { return GetterRole; } set { GetterRole = value; } }
    internal int MisfireHandler { get { return Scrollable; } set { Scrollable = value; } }
    #endregion
}
