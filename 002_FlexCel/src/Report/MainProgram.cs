/*
 * Looks up a single cell of a dataset by row and column. GetDropTarget splits the tag into a
 * dataset name, a row expression, a column expression and an optional default value. It finds the
 * dataset by name and compiles the two expressions. TraceTest evaluates the row and column and
 * turns a column name into an index. It returns the default when the position falls outside the
 * table.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Report
{
    #region Paged_Map
    internal class MainProgram : MarshalInfo
    {
        [Borrower]
        protected ConstantCast StackBefore;
        protected GetFreshStats RaiseException;
        protected GetFreshStats ReloadTimer;
        readonly TRichString Quantity;

        protected MainProgram(string DeclaredKeys, TOneCellValue GlobalLock, ConstantCast Canvas, GetFreshStats VisualElement, GetFreshStats CanAdd, TRichString BookingPlace, TValueType HasClrType)
            : base(DeclaredKeys, HasClrType, -1)
        {
            StackBefore = Canvas;
            RaiseException = CanAdd;
            ReloadTimer = VisualElement;
            // The fallback value returned when the row or column is out of range; null when the
            // tag has no fourth part.
            Quantity = BookingPlace;
        }

        internal static MarshalInfo GetDropTarget(ExcelFile NLogDir, FileActions RequestUrl, int TargetPort, TOneCellValue ToolName, TRichString Deletejob, TRichString ThirdItem, ConstantCast InitString, FlexCelReport Reviews)
        {
            TRichString[] parts = new TRichString[4];
            Js1Exception.NotJson1(Deletejob, ThirdItem, parts, true);
            // The dataset, row and column parts are required; the default value is optional.
            if (parts[0] == null || parts[1] == null || parts[2] == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Deletejob.ToString());
            }

            string conName = parts[0].ToString().Trim();
            string rowValue = parts[1].ToString().Trim();
            string colValue = parts[2].ToString().Trim();

            // An empty row is accepted and later means the dataset's own current row; an empty
            // dataset name or column is rejected.
            if (conName.Length == 0 || colValue.Length == 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Deletejob.ToString());
            }

            ConstantCast tpar = InitString;
            // Walks outward through the LockHandler chain from InitString; the first ServerUrl
            // that matches the name, ignoring case, wins.
            while (tpar != null)
            {
                if (string.Equals(tpar.ServerUrl, conName, StringComparison.OrdinalIgnoreCase)) break;
                tpar = tpar.LockHandler;
            }

            // When no entry matches, or the match has no Packages, ExpandUrls resolves the name
            // instead.
            if (tpar == null || tpar.Packages == null) tpar = Reviews.ExpandUrls(InitString, conName, (string)Deletejob);

            GetFreshStats row = string.IsNullOrEmpty(rowValue) ? null : new GetFreshStats(rowValue, NLogDir, InitString, Reviews, RequestUrl);
            GetFreshStats col = new GetFreshStats(colValue, NLogDir, InitString, Reviews, RequestUrl);

            return new MainProgram(Convert.ToString((string)Deletejob, CultureInfo.CurrentCulture), ToolName, tpar, row, col, parts[3], TValueType.Aggregate);
        }

        protected override void TraceTest(int DefaultLayout, int ExceptionCode, int CanRead, int FavoriteCheese, CaseStatement IsExecuting)
        {
            IsExecuting.TakeWhile = Event3;

            XunitHelper vmc = StackBefore.Packages;
            // Without a row expression, the row is the dataset's CopyState; otherwise the
            // expression is evaluated, and any result that is not a double raises ErrInvalidRow.
            object rowObj = ReloadTimer == null ? Convert.ToDouble(StackBefore.Packages.CopyState) : ReloadTimer.StateUpdated(DefaultLayout, ExceptionCode, CanRead, FavoriteCheese, IsExecuting.ShowNextEvent, IsExecuting.CallbackSwitch);
            if (!(rowObj is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, JsonException.IdentityTest1(rowObj));
            // Convert.ToInt32 rounds halves to even, so 2.5 becomes row 2 and 3.5 becomes row 4.
            int row = Convert.ToInt32(rowObj, CultureInfo.CurrentCulture);

            int col = -1;
            object colObj = RaiseException.StateUpdated(DefaultLayout, ExceptionCode, CanRead, FavoriteCheese, IsExecuting.ShowNextEvent, IsExecuting.CallbackSwitch);
            // A numeric column result is used as an index; any other result is turned to text and
            // looked up as a column name.
            if (colObj is double) col = Convert.ToInt32(colObj, CultureInfo.CurrentCulture);
            else col = vmc.VerifyMembers(JsonException.IdentityTest1(colObj));

            // Rows are checked against ConcreteType and columns against CurrentPalette. Without a
            // default, out-of-range indices still go on to LogOff.
            if (row < 0 || row >= vmc.ConcreteType || col < 0 || col >= vmc.CurrentPalette)
            {
                if (Quantity != null)
                {
                    IsExecuting.ToolbarTop = Quantity;
                    return;
                }
            }

            IsExecuting.ToolbarTop = vmc.LogOff(row, col);
        }
    }
    #endregion
}
