/*
 * Two plain data holders that keep their constructor arguments in fields for later use.
 */
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region Class LogEntry and BooleanPattern
    internal class LogEntry
    {
        internal int AllTypes;
        internal int BufferPtr;
        internal string SecondNameEnum;
        internal string Synchronizer;
        internal bool Generic;
        internal THtmlImageFormat TypeNamePrefix;

        /// <summary>
        /// The last argument, RemovedItems, fills Synchronizer, not the field declared after it, so
        /// callers must follow the parameter order, not the field order.
        /// </summary>
        internal LogEntry(int Configure, int Details, string Discriminator, bool ContextColumn, THtmlImageFormat OptionValues, string RemovedItems)
        {
            AllTypes = Configure;
            BufferPtr = Details;
            SecondNameEnum = Discriminator;
            Generic = ContextColumn;
            TypeNamePrefix = OptionValues;
            Synchronizer = RemovedItems;
        }
    }

    internal class BooleanPattern
    {
        internal THeaderAndFooterPos RouteInvoker;
        internal string HasChanged;
        internal string SignOutCalled;
        internal bool SourceMember;
        internal THtmlImageFormat ProjectContent;

        /// <summary>
        /// Likewise TheImage, passed last, fills SignOutCalled, which is declared before the flag
        /// and image format fields.
        /// </summary>
        internal BooleanPattern(THeaderAndFooterPos MessageLength, string Flushes, bool ILStart, THtmlImageFormat MaximumItems, string TheImage)
        {
            RouteInvoker = MessageLength;
            HasChanged = Flushes;
            SourceMember = ILStart;
            ProjectContent = MaximumItems;
            SignOutCalled = TheImage;
        }
    } 
    #endregion
}
