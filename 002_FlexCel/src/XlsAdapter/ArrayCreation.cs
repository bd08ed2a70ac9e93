/*
 * Each instance claims the TextBrush.BaseStream slot when it is created, and reports
 * ErrDgDuplicated if the slot is already taken. It keeps two values in MethodTable: offset 0 is
 * adjusted by GetModeMessage and IsCompatible, and offset 4 holds a value one past a number from
 * TableSize.MappingOrder. GetClientRules frees the slot after the base call, so another instance
 * can then register.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ArrayCreation : MemberRefTable
    {
      internal ArrayCreation(FlexCel.Core.CaseInputModel Version1, AppBarButton OpenDocuments, LeafVFuncOff HadErrors, CharSerializer DelaySign)
        : base(Version1, OpenDocuments, HadErrors, DelaySign)    
      {    
SimpleFieldGet();      }    
    
    private void SimpleFieldGet()    
    {      if (TextBrush.BaseStream == null)        TextBrush.BaseStream = this;      else        MonoSymbolFile.TryDequeue(XlsErr.ErrDgDuplicated);    }    
    
    /// <summary>
    /// The CaseInputModel gets OptionIndex shifted left by 4, so 3 becomes 48; offset 0 gets
    /// WrappedProxy and offset 4 gets EndRegex plus one.
    /// </summary>
    internal ArrayCreation(long WrappedProxy, int OptionIndex, long EndRegex, AppBarButton AstNodes, LeafVFuncOff DateTime1, CharSerializer CurrentExtents) : base(new FlexCel.Core.CaseInputModel(OptionIndex << 4, 61448, 8), AstNodes, DateTime1, CurrentExtents)    {
      SimpleFieldGet();            QueryBinder.TestAssignment(MethodTable, 0, WrappedProxy);            QueryBinder.TestAssignment(MethodTable, 4, EndRegex + 1);      Initializer = OneLineBlock;    }    internal override void GetClientRules()    {
      TableSize.MappingOrder.ReplaceSelect(TestFindOneAs());      base.GetClientRules();
      // The slot is cleared only after the base call. MakeType registers its copy too, then stores
      // p << 4 in ResponseBody and md + 1 at offset 4, both taken from CultureService.
      TextBrush.BaseStream = null;    }    protected override AXUtilities MakeType(int FirstChild, int TimeToLive, LeafVFuncOff InnerValidator, AppBarButton LogsDir, TwoSettings NumberOfErrors)    {      ArrayCreation c = (ArrayCreation)base.MakeType(FirstChild, TimeToLive, InnerValidator, LogsDir, NumberOfErrors);            c.SimpleFieldGet();            QueryBinder.TestAssignment(c.MethodTable, 0, 0L);      int p;      long md;      c.TableSize.MappingOrder.CultureService(out p, out md);      c.ResponseBody = p << 4;      QueryBinder.TestAssignment(c.MethodTable, 4, md + 1L);      return c;    }    internal long GetModeMessage()    {
      // Passes +1 for offset 0, then replaces offset 4 with the CreateHash result and returns it;
      // IsCompatible is the counterpart, passing -1 and calling Confirm.
      QueryBinder.BalanceLeft(MethodTable, 0, 1);      long lb = QueryBinder.AsWrite(MethodTable, 4);      long fn1 = TableSize.MappingOrder.CreateHash(TestFindOneAs(), lb);      QueryBinder.TestAssignment(MethodTable, 4, fn1);      return fn1;    }        internal void IsCompatible()    {
      QueryBinder.BalanceLeft(MethodTable, 0, -1);      TableSize.MappingOrder.Confirm(TestFindOneAs());    }  }}
