/*
 * Resolves a lookup tag into a value. At build time it finds a named dataset through the report,
 * turns a comma-separated list of column names into column indexes, and records the column whose
 * value is returned. At evaluation time it evaluates a nested key expression and runs the
 * dataset's Lookup with that key. StreamCopyTo splits the tag text into four arguments (dataset
 * name, column-name list, key expression, result column) and passes them to the constructor. Only
 * the nested key value is disposed here; the dataset holder comes from the report and is left
 * alone.
 */
using FlexCel.Core;


using System;


namespace FlexCel.Report
{
    internal class ConstantFold: ProcSym32
    {
        private readonly TOneCellValue Rankdir;
        /// <summary>
        /// Dataset holder obtained from the report. It is marked as borrowed and is not disposed in
        /// Dispose.
        /// </summary>
        [Borrower] private readonly AccountStrings XmlSerializer;
        private readonly TLookupFieldDefinition DefinesJson;

        private ConstantFold(string ActiveArgument, TOneCellValue NullableDate, string NumberTwo, string AsBsonDateTime, TOneCellValue Constraint, string ContainerPort, int IsAlive, FlexCelReport Probability, string TestClient):base(ActiveArgument, TValueType.Lookup, IsAlive)
        {
            Rankdir = Constraint;
            XmlSerializer = Probability.GetForeignKeys(NumberTwo);
            if (XmlSerializer == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, NumberTwo, TestClient);
            }

            // Index of the column named by the fourth tag argument. It is passed as KeyCol to the
            // lookup definition, next to the search columns built by TypeLayout.
            int KeyCol = XmlSerializer.FunctionToken.GetColumn(ContainerPort);
            if (KeyCol < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ContainerPort, NumberTwo);
            }

            DefinesJson = new TLookupFieldDefinition(TypeLayout(XmlSerializer.FunctionToken, AsBsonDateTime, NumberTwo), KeyCol, AsBsonDateTime);
        }

        /// <summary>
        /// Maps each comma-separated name to a column index, in the same order and with spaces
        /// trimmed. For "Id, Name" it looks up "Id" and "Name" and returns their two indexes. The
        /// first unknown name raises ErrColumNotFound together with HostScreen.
        /// </summary>
        private int[] TypeLayout(VirtualDataTable PrimaryKeySql, string MessageCounter, string HostScreen)
        {
            if (MessageCounter == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            }

            string[] all = MessageCounter.Split(',');
            if (all.Length < 1)
            {
                FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            }

            int[] ret = new int[all.Length];

            for (int i = 0; i < ret.Length; i++)
            {
                string fld = all[i].Trim();
                int idx = PrimaryKeySql.GetColumn(fld);
                if (idx < 0)
                {
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fld, HostScreen);
                }

                ret[i] = idx;
            }
            return ret;
        }

        protected override void Dispose(bool HandlePadding)
        {
            try
            {
                if (HandlePadding)
                {
                    if (Rankdir != null)
                    {
                        Rankdir.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(HandlePadding);
            }
        }

        internal static ConstantFold StreamCopyTo(ExcelFile UserAgent, UIRequestTools CallLocation, UpdateResult CommandMode, FlexCelReport RChevron, TOneCellValue WarningsCount, TRichString Extract, TRichString UndoStack)
        {
            TRichString[] Args = new TRichString[4];
            int ind = -1;

            ActionManager.AsInterfaces(Extract, UndoStack, Args);

            // The font of the first rich-text run is kept only when that run starts at character
            // 0. Otherwise -1 is passed on as the format index.
            int FmtIndex = -1;
            if (Extract.RTFRunCount > 0 && Extract.RTFRun(0).FirstChar == 0)
            {
                FmtIndex = Extract.RTFRun(0).FontIndex;
            }

            // Args[2] is trimmed and parsed into its own value tree, so the key can be any
            // expression and is evaluated for each cell.
            return new ConstantFold(Extract.ToString(), WarningsCount, Args[0].ToString(), Args[1].ToString(), ActionManager.ReadFieldType(ActionManager.WriteFlyweight(UserAgent, Args[2].Trim(), ref ind), UserAgent, CallLocation, ind, CommandMode, RChevron), Args[3].ToString(), FmtIndex, RChevron, Extract.ToString());
        }

        protected override void ToLineRange(int Italic, int IsNumeric, int WindowIsOpen, int AuthType, RootModule LookAhead)
        {
            LookAhead.Misuse = NeedsRelayout;
            RootModule Value = new RootModule(LookAhead.StressTest);

            Rankdir.LessOrEqual(Italic, IsNumeric, WindowIsOpen, AuthType, Value);

            object ret = null;
            // An object[] result supplies one key per search column. Any other result is wrapped
            // as a single key.
            object[] keys = Value.ObjectDef as object[];

            if (keys != null)
            {
                ret = XmlSerializer.FunctionToken.Lookup(DefinesJson, keys, XmlSerializer.BaseClassValue);
            }
            else
            {
                ret = XmlSerializer.FunctionToken.Lookup(DefinesJson, new object[] { Value.ObjectDef }, XmlSerializer.BaseClassValue);
            }

            // A lookup that finds nothing yields null rather than an error.
            if (ret == null)
            {
                LookAhead.ObjectDef = null;
                return;
            }

            // Carriage returns in string results become spaces, the same treatment the field and
            // property values get.
            object value = ret;
            if (value is string && ((string)value).IndexOf('\r') >= 0)
            {
                value = ((string)value).Replace('\r', ' ');
            }

            LookAhead.ObjectDef = value;
        }
    }
}
