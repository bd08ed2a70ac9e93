/*
 * Keeps a DefExpr in step with the records added to and removed from the collection. IgnoreOutput
 * routes an added AstBuilder to SchedInst and an IdMap3 to JumpList, and GetReturnType undoes this
 * on removal. Row, column and range changes, checks and writing are forwarded to the DefExpr.
 * AssertConstant converts FakeResolver records against this DefExpr.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class OverloadViewer : DerivedEvent
	{
		private DefExpr infoCode;

        internal OverloadViewer() { infoCode = new DefExpr(new NotInQualifier(), new ResourceBuffer()); }

		/// <summary>
		/// Stores the given object itself, so changes made through this viewer show up in it. The
		/// cast throws if the object is not a DefExpr.
		/// </summary>
		internal OverloadViewer (AsyncAction Rec)
		{
            this.infoCode = (DefExpr)Rec;
		}

		internal override DerivedEvent InitEdge(AsyncAction talker)
		{
            // The double cast fails with InvalidCastException unless talker is a DefExpr.
            return new OverloadViewer((AsyncAction)(DefExpr)talker);
		}

		internal DefExpr SeqToArray()
		{
			return infoCode;
		}

		internal override void IgnoreOutput(BindingAuto record, int num)
		{
			// The base handling runs first; then the record goes to at most one of the two
			// sub-collections.
			base.IgnoreOutput(record, num);

			FlexCel.Core.AstBuilder cond = record as FlexCel.Core.AstBuilder;
			if (cond != null)
			{
				infoCode.SchedInst.Loader(cond);
				return;
			}

            FlexCel.Core.IdMap3 dv = record as FlexCel.Core.IdMap3;
			if (dv != null)
			{
                infoCode.JumpList.PersistReload(dv);
				return;
			}
		}

		internal override void GetReturnType(BindingAuto record, int absolute)
		{
			base.GetReturnType(record, absolute);

            FlexCel.Core.AstBuilder cond = record as FlexCel.Core.AstBuilder;
            if (cond != null)
            {
                infoCode.SchedInst.TestPull(cond);
                return;
            }

            // There is no return after the IdMap3 case, so the FakeResolver check below still runs
            // for every record that reaches this point.
            FlexCel.Core.IdMap3 dv = record as FlexCel.Core.IdMap3;
            if (dv != null)
            {
                infoCode.JumpList.LoadModule(dv);
            }
            FakeResolver tbl = record as FakeResolver;
            if (tbl != null && tbl.MaxRedirects != null)
            {
                // When a FakeResolver with nested records is removed, each nested record is passed
                // by position to its own list's GetReturnType.
                for (int i = 0; i < tbl.MaxRedirects.IsExtracted; i++)
                {
                    tbl.MaxRedirects.GetReturnType(tbl.MaxRedirects[i], i);
                }
            }
		}

        internal void GetAcl(int insertRows, int deletecols, PersonRaw Context)
		{
			infoCode.TryGetFilePath(insertRows, deletecols, Context);
		}

        internal void FlipVertical(TXlsCellRange range, int insertRows, int deletecols, PersonRaw record)
		{
			infoCode.TimeFind(range, insertRows, deletecols, record);
		}

        internal void CheckChecksum(TXlsCellRange range, int insertRows, int deletecols, PersonRaw record)
        {
            infoCode.UrlPathEncode(range, insertRows, deletecols, record);
        }

        internal void WarnException(PersonRaw record)
		{
			infoCode.InvocableRule2(record);
		}

		internal bool AssertOutput()
		{
			return infoCode.TriggersFired();
		}

		internal void GetSpan(HueFixture writer)
		{
			infoCode.BlockCreate(writer);
		}

        protected override BindingAuto AssertConstant(BindingAuto val, PersonRaw record)
		{
			FakeResolver tbl = val as FakeResolver;
			// FakeResolver records are converted through VeryMagic1 with this DefExpr; every other
			// record goes through TryGetKeyInput.
			if (tbl != null)
				return tbl.VeryMagic1(infoCode, record);


			return BindingAuto.TryGetKeyInput(val, record);
		}
	}
}
