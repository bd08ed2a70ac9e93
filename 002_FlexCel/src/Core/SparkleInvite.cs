namespace FlexCel.Core
{
    /// <summary>
    /// Conditional choice. It takes two or three arguments, and when the third is missing the false
    /// branch yields false.
    /// </summary>
    internal sealed class SparkleInvite : FileActions
    {
        internal SparkleInvite(int CancelText, Sentinel FixedInstances, MiniObject BusinessPhones)
            : base(CancelText, FixedInstances, BusinessPhones)
        {
        }

        internal override object PasswordPrompt(Resume PurgingStore, PrepareAck ItemConverter, EventsStream LoadedSchemas, HttpSendPart Padding, XshdRegexType ZoomCollection)
        {
            // Records where each branch starts, so that only the chosen branch is evaluated later.
            // The third argument is checked only when more than two arguments are present.
            int ans1 = PurgingStore.AllTaskGroups();
            if (this.LargerSize > 2 && !PurgingStore.BlobSizeHeader()) return TFlxFormulaErrorValue.ErrNA;

            int ansend = PurgingStore.AllTaskGroups();
            if (!PurgingStore.BlobSizeHeader()) return TFlxFormulaErrorValue.ErrNA;

            // The condition is read after both branch positions are recorded. An error condition
            // is returned as it is, and an empty condition counts as false.
            object o = PurgingStore.TestIncInt(ItemConverter, Padding, ZoomCollection);
            if (o is TFlxFormulaErrorValue) return o;
            if (o == null) o = false;

            // For an array condition, both branches are evaluated once and a branch value is
            // picked for each cell.
            if (UrlStatus.EnumFields(o, out object[,] arg))
            {
                object ansTrue = AsQueryable(true, ansend, ans1, PurgingStore, ItemConverter, null, Padding, ZoomCollection);
                object ansFalse = AsQueryable(false, ansend, ans1, PurgingStore, ItemConverter, null, Padding, ZoomCollection);

                object[,] trueArry = ansTrue as object[,];
                object[,] falseArry = ansFalse as object[,];
                object[,] ret;
                UrlStatus.GetResults(ref arg, ref trueArry, ref falseArry, o, ansTrue, ansFalse, out ret);

                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        // Each cell is converted to bool first. A cell that is already an error,
                        // or that cannot be converted, stays in the result as it is.
                        ret[i, j] = OpenFile(UrlStatus.UrlFor(arg, i, j));
                        if (ret[i, j] is bool)
                        {
                            if ((bool)ret[i, j])
                            {
                                ret[i, j] = UrlStatus.UrlFor(trueArry, i, j);
                            }
                            else
                            {
                                ret[i, j] = UrlStatus.UrlFor(falseArry, i, j);
                            }
                        }
                    }
                }
                return UrlStatus.SkipFormatter(ret);

            }

            object ob = OpenFile(o);

            if (!(ob is bool)) return ob;

            // For a scalar condition, only the chosen branch is evaluated.
            return AsQueryable((bool)ob, ansend, ans1, PurgingStore, ItemConverter, LoadedSchemas, Padding, ZoomCollection);

        }

        /// <summary>
        /// Same logic as PasswordPrompt, but it evaluates branches with Shutdown and has no stream
        /// argument. Changes should be kept in step between the two.
        /// </summary>
        internal override object AsDeleteRight(Resume Method, PrepareAck TextAlignment, HttpSendPart StartDate, XshdRegexType Values5)
        {
            int ans1 = Method.AllTaskGroups();
            if (this.LargerSize > 2 && !Method.BlobSizeHeader()) return TFlxFormulaErrorValue.ErrNA;

            int ansend = Method.AllTaskGroups();
            if (!Method.BlobSizeHeader()) return TFlxFormulaErrorValue.ErrNA;

            object o = Method.TestIncInt(TextAlignment, StartDate, Values5);
            if (o is TFlxFormulaErrorValue) return o;
            if (o == null) o = false;

            if (UrlStatus.EnumFields(o, out object[,] arg))
            {
                object ansTrue = IsFromAssembly(true, ansend, ans1, Method, TextAlignment, StartDate, Values5);
                object ansFalse = IsFromAssembly(false, ansend, ans1, Method, TextAlignment, StartDate, Values5);

                object[,] trueArry = ansTrue as object[,];
                object[,] falseArry = ansFalse as object[,];
                object[,] ret;
                UrlStatus.GetResults(ref arg, ref trueArry, ref falseArry, o, ansTrue, ansFalse, out ret);

                for (int i = 0; i < ret.GetLength(0); i++)
                {
                    for (int j = 0; j < ret.GetLength(1); j++)
                    {
                        ret[i, j] = OpenFile(UrlStatus.UrlFor(arg, i, j));
                        if (ret[i, j] is bool)
                        {
                            if ((bool)ret[i, j])
                            {
                                ret[i, j] = UrlStatus.UrlFor(trueArry, i, j);
                            }
                            else
                            {
                                ret[i, j] = UrlStatus.UrlFor(falseArry, i, j);
                            }
                        }
                    }
                }
                return UrlStatus.SkipFormatter(ret);

            }

            object ob = OpenFile(o);

            if (!(ob is bool)) return ob;

            return IsFromAssembly((bool)ob, ansend, ans1, Method, TextAlignment, StartDate, Values5);
        }

        /// <summary>
        /// Errors pass through unchanged. Any value that ChooseNextTest cannot turn into a bool
        /// becomes ErrValue.
        /// </summary>
        internal static object OpenFile(object ShopContent)
        {
            if (ShopContent is TFlxFormulaErrorValue) return ShopContent;
            if (!(UrlStatus.ChooseNextTest(ShopContent, out bool b))) return TFlxFormulaErrorValue.ErrValue;

            return b;
        }

        /// <summary>
        /// Jumps to the branch, evaluates it, then restores the saved position. This leaves the
        /// caller positioned after all arguments, whichever branch ran.
        /// </summary>
        private object AsQueryable(bool NoElement, int Unmute, int Objects, Resume Negate, PrepareAck TargetPort, EventsStream RichStatus, HttpSendPart StrokeText, XshdRegexType Condition)
        {
            int ansend = Negate.AllTaskGroups();
            if (NoElement)
            {
                Negate.Prefers(Unmute);
                object ansTrue1 = Negate.FinalizeType(TargetPort, RichStatus, StrokeText, Condition);
                Negate.Prefers(ansend);
                return ansTrue1;
            }
            // With no third argument, the false branch is the constant false.
            if (this.LargerSize < 3) return false;
            Negate.Prefers(Objects);
            object ansFalse1 = Negate.FinalizeType(TargetPort, RichStatus, StrokeText, Condition);
            Negate.Prefers(ansend);
            return ansFalse1;
        }

        /// <summary>
        /// Same jump, evaluate and restore pattern as AsQueryable, using Shutdown.
        /// </summary>
        private object IsFromAssembly(bool Bodytype, int Reputation, int Exterior, Resume AccelGroup, PrepareAck Duration, HttpSendPart BehaviorId, XshdRegexType ShowExpander)
        {
            int ansend = AccelGroup.AllTaskGroups();
            if (Bodytype)
            {
                AccelGroup.Prefers(Reputation);
                object ansTrue1 = AccelGroup.Shutdown(Duration, BehaviorId, ShowExpander);
                AccelGroup.Prefers(ansend);
                return ansTrue1;
            }
            if (this.LargerSize < 3) return false;
            AccelGroup.Prefers(Exterior);
            object ansFalse1 = AccelGroup.Shutdown(Duration, BehaviorId, ShowExpander);
            AccelGroup.Prefers(ansend);
            return ansFalse1;
        }
    }
}
