/*
 * Holds a capped, lazily sorted list of log entries and writes them out as one counted record.
 * Setting an entry through the indexer clears the sorted flag, and InSearch1 re-sorts with the
 * default comparer before lookups or writes. DoDisable finds an entry by key using the reusable
 * PropertyValue probe. MinimiseClick writes either every entry up to the ActiveObjects cap or a
 * range a subclass picks in GenerateName, tracing when the cap is passed. PopFirst returns the
 * matching size through GetScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
{
#region ConLogEntry
 internal abstract class CommandScript<T> : TextSourceView where T : LogEntry
 {
  #region Public Methods
  public abstract void GetResolver(int RoleName, int UnderlyingName, int ConferenceName, bool UseInlinePath);


  #endregion

  #region Protected Fields
  /// <summary>
  /// Maximum number of entries written; entries past it stay in the list but are not written.
  /// </summary>
  protected int ActiveObjects;
  protected int OAuthPanel;

  /// <summary>
  /// True while Model is known to be sorted; the constructor and every indexer write clear it.
  /// </summary>
  protected bool RefType;

  /// <summary>
  /// Used for comparisons.
  /// </summary>
  protected T PropertyValue;
  protected List<T> Model;
  #endregion

  #region Constructor
  internal CommandScript(int SomeBoolean)
  {
   ActiveObjects = SomeBoolean;
   RefType = false;
   Model = new List<T>();
  }
  #endregion

  #region Private Methods
  protected void PrintInteger(T HandlerDef, int DBProvider)
  {
   Model[DBProvider] = HandlerDef;
   RefType = false;
  }


  #endregion

  #region Internal Interface
  #region Public
  internal T this[int Adress]
  {
   get { return Model[Adress]; }

   set { PrintInteger(value, Adress); }
  }

  public LogEntry EmitThis(int ViewModelType)
  {
   return (LogEntry)Model[ViewModelType];
  }

  public int LogInternal()
  {
   return Model.Count;
  }

  public int IsMember()
  {
   // Smaller of Count and the cap, e.g. cap 5 with 7 entries gives 5.
   if (Model.Count >= ActiveObjects) return ActiveObjects;
   return Model.Count;
  }


  public bool CreateStub()
  {
   return Model.Count > ActiveObjects;
  }

  internal void TestSafe()
  {
   Model.Clear();
  }

  internal void InSearch1()
  {
   Model.Sort();
   RefType = true;
  }

  internal bool DoDisable(int Int16Property, ref int OwnerName)
  {
   // PropertyValue must already be set, because only its Mapped key is overwritten here. On a
   // miss, the complement gives the insertion point, e.g. -3 becomes 2.
   if (!RefType) InSearch1();
   PropertyValue.Mapped = Int16Property;

   OwnerName = Model.BinarySearch(0, Model.Count, PropertyValue, (IComparer<T>)null);
   bool Result = OwnerName >= 0;
   if (OwnerName < 0) OwnerName = ~OwnerName;
   return Result;
  }
  #endregion

  #region Protected
  private void ReadEventsTill(NetworkUser LibraryVersion, ResourceServer SourceColumn, int ExampleUrl, int Value4)
  {
   // A zero or negative count writes nothing, not even the record header.
   if (Value4 <= 0) return;
   InSearch1();
   int Namespace = Value4;
   // Record length is 2 bytes for the count plus ParentNode bytes per entry, and entries are
   // written starting at index ExampleUrl.
   LibraryVersion.RestoreAsync((ushort)OAuthPanel, (ushort)(2 + Value4 * LogEntry.ParentNode));
   LibraryVersion.SetMember((ushort)Namespace);
   for (int i = ExampleUrl; i < ExampleUrl + Value4; i++)
   {
    LibraryVersion.BitwiseEnum(Model[i].TestMerge(), LogEntry.ParentNode);
   }

  }

  /// <summary>
  /// The base version sorts and sets the start to -1 without touching the count, which callers pass
  /// in as 0, so nothing gets written; subclasses supply the real range.
  /// </summary>
  protected virtual void GenerateName(TXlsCellRange ExpiredMessage, ref int String2, ref int FormatProvider)
  {
   InSearch1();
   String2 = -1;
  }


  #endregion
  #endregion

  #region Static Methods
  internal static long GetScale(int MinusOne)
  {
   // n entries take 6 + n * ParentNode, 4 more than the length given in ReadEventsTill. An empty
   // list takes 0, because nothing is written for it.
   if (MinusOne == 0) return 0;
   return 6 + MinusOne * LogEntry.ParentNode;
  }
  #endregion

  #region Internal Methods Used by Extensions
  internal void MinimiseClick(NetworkUser SelectedNodes, ResourceServer HandlerName, TXlsCellRange ReservedSeats)
  {
   if (ReservedSeats == null)
   {
    DeleteBlob(SelectedNodes, HandlerName);
   }
   else
   {
    GetTotalBytes(SelectedNodes, HandlerName, ReservedSeats);
   }
  }

  internal void DeleteBlob(NetworkUser ShowSpaces, ResourceServer SelectColumns)
  {
   if (LogInternal() > ActiveObjects)
   {
    // On overflow with EllipseOffset set, the error goes to PersonElement.SetWindowPos; the write
    // below still stops at the cap.
    if (SelectColumns.EllipseOffset)
    {
     PersonElement.SetWindowPos(XlsErr.ErrTooManyPageBreaks);
    }

    if (FlexCelTrace.Enabled)
    {
     FlexCelTrace.NodeStart(new TXlsTooManyPageBreaksError(PersonElement.TestNotRegex(XlsErr.ErrTooManyPageBreaks), ShowSpaces.PhysicalPaths));
    }


   }

   ReadEventsTill(ShowSpaces, SelectColumns, 0, IsMember());
  }

  internal void GetTotalBytes(NetworkUser FinallyToken, ResourceServer ImageName, TXlsCellRange ExceptionText)
  {
   int From = 0;
   int To = 0;
   GenerateName(ExceptionText, ref From, ref To);


   // The second ref value is used as the entry count, not an end index. It is clamped to the cap
   // unless EllipseOffset is set, in which case SetWindowPos gets the error and the count stays as
   // is.
   if (To > ActiveObjects)
   {
    if (ImageName.EllipseOffset) 
    {
     PersonElement.SetWindowPos(XlsErr.ErrTooManyPageBreaks);
    }
    else
    {
     To = ActiveObjects;
    }

   if (FlexCelTrace.Enabled)
    {
     FlexCelTrace.NodeStart(new TXlsTooManyPageBreaksError(PersonElement.TestNotRegex(XlsErr.ErrTooManyPageBreaks), FinallyToken.PhysicalPaths));
    }

   }

   ReadEventsTill(FinallyToken, ImageName, From, To);
  }

  internal long PopFirst(TXlsCellRange DateTimeUtc)
  {
   if (DateTimeUtc == null) return GetPoints2();
   return TestUnset(DateTimeUtc);
  }

  internal long GetPoints2()
  {
   return CommandScript<T>.GetScale(IsMember());
  }
  internal long TestUnset(TXlsCellRange LightColor)
  {
   int ObserverCollection = 0;
   int From = 0;
   GenerateName(LightColor, ref ObserverCollection, ref From);

   // Clamped the same way as the write path when EllipseOffset is off, so the size matches what is
   // written.
   if (From > ActiveObjects) From = ActiveObjects;
   return CommandScript<T>.GetScale(From);
  }
  #endregion
 }
 #endregion


}
