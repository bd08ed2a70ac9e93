/*
 * Formula-typed token whose evaluation sets the getter's WarningLevel to true and then runs the
 * base evaluation with the same arguments, so the flag is already set when it runs.
 */
namespace FlexCel.Report
{
	internal class AjaxController : Endpoint
	{		
		internal AjaxController(string Writes, TOneCellValue MINUTES)
            : base(Writes, TValueType.Formula, -1)
        {
        }

		#region Overrides of BaseFormula
        protected override void CtorNullStore(int JumpOrigins, int Indices, int AllTypes, int ListType, FieldGetter MyLookup) {
            MyLookup.WarningLevel = true;
            base.CtorNullStore(JumpOrigins, Indices, AllTypes, ListType, MyLookup);
        }
        #endregion
	}

}
