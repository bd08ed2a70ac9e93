/*
 * Evaluates a conditional function whose token list holds the branches before the condition. The
 * starts of the false branch and the true branch are saved and stepped over, the condition is
 * evaluated, and only then is the chosen branch evaluated by jumping back to its saved position.
 * PasswordPrompt and ReadResolution share this flow and differ only in the branch helper:
 * AsQueryable evaluates with a range aggregator, and IsFromAssembly evaluates through
 * TestMonthShift.
 */
namespace FlexCel.Core
{
    internal sealed class SparkleInvite : TFunctionToken
    {
        internal SparkleInvite(int CancelText, TParsedTokenKind FixedInstances, TFunctionAndCache BusinessPhones)
            : base(CancelText, FixedInstances, BusinessPhones)
        {
        }

        /// <summary>
        /// A null condition counts as false. A scalar condition evaluates only the chosen branch,
        /// while an array condition evaluates both.
        /// </summary>
        internal override object PasswordPrompt(TParsedTokenList PurgingStore, TFormulaCellContext ItemConverter, TRangeAggregator LoadedSchemas, TEvalState Padding, TEvaluationId ZoomCollection)
        {
            int ans1 = PurgingStore.AssignTest();
            // With three arguments, the first saved position is the false branch, which Retrieve
            // steps over; a failed step yields ErrNA. With two arguments nothing is skipped here
            // and the false branch is never read.
            if (this.FArgCount > 2 && !PurgingStore.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            // This position starts the true branch, which must also be stepped over before the
            // condition is reached.
            int ansend = PurgingStore.AssignTest();
            if (!PurgingStore.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object o = PurgingStore.EvaluateNext(ItemConverter, Padding, ZoomCollection);
            if (o is TFlxFormulaErrorValue) return o;
            if (o == null) o = false;

            // Both branches are evaluated in full, with no aggregator, because different cells may
            // pick different branches.
            if (TParsedToken.EnumFields(o, out object[,] arg))
            {
                object ansTrue = AsQueryable(true, ansend, ans1, PurgingStore, ItemConverter, null, Padding, ZoomCollection);
                object ansFalse = AsQueryable(false, ansend, ans1, PurgingStore, ItemConverter, null, Padding, ZoomCollection);

                object[,] trueArry = ansTrue as object[,];
                object[,] falseArry = ansFalse as object[,];
                object[,] ret;
                // Populate receives the condition and both branch arrays by ref and produces the
                // result array ret.
                TParsedToken.Populate(ref arg, ref trueArry, ref falseArry, o, ansTrue, ansFalse, out ret);

                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        // Each condition cell is converted to a bool. An error or unconvertible
                        // cell stays as that error; otherwise EnumDiff takes the cell from the
                        // chosen branch at the same row and column. Example: for condition {{TRUE,
                        // FALSE}}, cell (0,0) comes from the true array and cell (0,1) from the
                        // false array.
                        ret[i, j] = ShowLineMargin(TParsedToken.EnumDiff(arg, i, j));
                        if (ret[i, j] is bool)
                        {
                            if ((bool)ret[i, j])
                            {
                                ret[i, j] = TParsedToken.EnumDiff(trueArry, i, j);
                            }
                            else
                            {
                                ret[i, j] = TParsedToken.EnumDiff(falseArry, i, j);
                            }
                        }
                    }
                }
                return TParsedToken.SetFullName(ret);

            }

            // A scalar condition that converts to a bool picks one branch; an error or
            // unconvertible value is returned instead.
            object ob = ShowLineMargin(o);

            if (!(ob is bool)) return ob;

            return AsQueryable((bool)ob, ansend, ans1, PurgingStore, ItemConverter, LoadedSchemas, Padding, ZoomCollection);

        }

        /// <summary>
        /// Follows the same flow as PasswordPrompt without an aggregator, evaluating branches
        /// through IsFromAssembly.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList Method, TFormulaCellContext TextAlignment, TEvalState StartDate, TEvaluationId Values5)
        {
            int ans1 = Method.AssignTest();
            if (this.FArgCount > 2 && !Method.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            int ansend = Method.AssignTest();
            if (!Method.Retrieve()) return TFlxFormulaErrorValue.ErrNA;

            object o = Method.EvaluateNext(TextAlignment, StartDate, Values5);
            if (o is TFlxFormulaErrorValue) return o;
            if (o == null) o = false;

            if (TParsedToken.EnumFields(o, out object[,] arg))
            {
                object ansTrue = IsFromAssembly(true, ansend, ans1, Method, TextAlignment, StartDate, Values5);
                object ansFalse = IsFromAssembly(false, ansend, ans1, Method, TextAlignment, StartDate, Values5);

                object[,] trueArry = ansTrue as object[,];
                object[,] falseArry = ansFalse as object[,];
                object[,] ret;
                TParsedToken.Populate(ref arg, ref trueArry, ref falseArry, o, ansTrue, ansFalse, out ret);

                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        ret[i, j] = ShowLineMargin(TParsedToken.EnumDiff(arg, i, j));
                        if (ret[i, j] is bool)
                        {
                            if ((bool)ret[i, j])
                            {
                                ret[i, j] = TParsedToken.EnumDiff(trueArry, i, j);
                            }
                            else
                            {
                                ret[i, j] = TParsedToken.EnumDiff(falseArry, i, j);
                            }
                        }
                    }
                }
                return TParsedToken.SetFullName(ret);

            }

            object ob = ShowLineMargin(o);

            if (!(ob is bool)) return ob;

            return IsFromAssembly((bool)ob, ansend, ans1, Method, TextAlignment, StartDate, Values5);
        }

        /// <summary>
        /// Errors pass through unchanged, and a value ChooseNextTest cannot turn into a bool
        /// becomes ErrValue.
        /// </summary>
        internal static object ShowLineMargin(object ShopContent)
        {
            if (ShopContent is TFlxFormulaErrorValue) return ShopContent;
            if (!(TParsedToken.ChooseNextTest(ShopContent, out bool b))) return TFlxFormulaErrorValue.ErrValue;

            return b;
        }

        /// <summary>
        /// Jumps to the saved start of the chosen branch (Unmute for true, Objects for false) and
        /// evaluates it. It then returns to the position it had on entry, so reading continues
        /// after the condition.
        /// </summary>
        private object AsQueryable(bool NoElement, int Unmute, int Objects, TParsedTokenList Negate, TFormulaCellContext TargetPort, TRangeAggregator RichStatus, TEvalState StrokeText, TEvaluationId Condition)
        {
            int ansend = Negate.AssignTest();
            if (NoElement)
            {
                Negate.FillProperties(Unmute);
                object ansTrue1 = Negate.EvaluateNextWith(TargetPort, RichStatus, StrokeText, Condition);
                Negate.FillProperties(ansend);
                return ansTrue1;
            }
            // With fewer than three arguments there is no false branch, so the result is the
            // boolean false.
            if (this.FArgCount < 3) return false;
            Negate.FillProperties(Objects);
            object ansFalse1 = Negate.EvaluateNextWith(TargetPort, RichStatus, StrokeText, Condition);
            Negate.FillProperties(ansend);
            return ansFalse1;
        }

        /// <summary>
        /// Works like AsQueryable but evaluates through TestMonthShift and takes no aggregator.
        /// </summary>
        private object IsFromAssembly(bool Bodytype, int Reputation, int Exterior, TParsedTokenList AccelGroup, TFormulaCellContext Duration, TEvalState BehaviorId, TEvaluationId ShowExpander)
        {
            int ansend = AccelGroup.AssignTest();
            if (Bodytype)
            {
                AccelGroup.FillProperties(Reputation);
                object ansTrue1 = AccelGroup.TestMonthShift(Duration, BehaviorId, ShowExpander);
                AccelGroup.FillProperties(ansend);
                return ansTrue1;
            }
            if (this.FArgCount < 3) return false;
            AccelGroup.FillProperties(Exterior);
            object ansFalse1 = AccelGroup.TestMonthShift(Duration, BehaviorId, ShowExpander);
            AccelGroup.FillProperties(ansend);
            return ansFalse1;
        }
    }
}
