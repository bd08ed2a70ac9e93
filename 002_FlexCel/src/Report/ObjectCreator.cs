/*
 * Wraps another table and delegates every column question, the locale and the relations to it. The
 * wrapper adds two integers and an object, which CreateState passes together with the inner
 * table's state into a FlexCel.Core.MongoUtils state. FilterData and GetDistinct run on the inner
 * table and wrap the result again with the same three settings, so the settings survive filtering.
 */
using System.Globalization;

namespace FlexCel.Report
{
    internal class ObjectCreator: VirtualDataTable
    {
        internal VirtualDataTable OriginalDest;
        internal int BindingMode;
        internal int LineMiddle;
        internal object RuntimeErrorId;

        public ObjectCreator(string CurrentPath, VirtualDataTable TypeCharacter, VirtualDataTable MapPathsToWeb, int FauxHomePath, int ControllerName, object IsIdentity) : base(CurrentPath, TypeCharacter)
        {
            OriginalDest = MapPathsToWeb;
            BindingMode = FauxHomePath; 
            LineMiddle = ControllerName; 
            RuntimeErrorId = IsIdentity;

        }

        public override CultureInfo Locale
        {
            get { return OriginalDest.Locale; }
        }

        /// <summary>
        /// The inner state is built with the same name, links and split arguments, and MongoUtils
        /// receives it already created.
        /// </summary>
        public override VirtualDataTableState CreateState(string IsAbsoluteUrl, TMasterDetailLink[] ExplicitWidth, TSplitLink RichStatus)
        {
            return
                new FlexCel.Core.MongoUtils(this, BindingMode, LineMiddle, RuntimeErrorId, OriginalDest.CreateState(IsAbsoluteUrl, ExplicitWidth, RichStatus));
        }

        public override int ColumnCount { get { return OriginalDest.ColumnCount; } }

        public override int GetColumn(string HttpServer)
        {
            return OriginalDest.GetColumn(HttpServer);
        }

        public override string GetColumnName(int Advanced)
        {
            return OriginalDest.GetColumnName(Advanced);
        }

        public override string GetColumnCaption(int TaskQueue)
        {
            return OriginalDest.GetColumnCaption(TaskQueue);
        }

		/// <summary>
		/// This wrapper is recorded as the creator of the new one, while the filtered inner table
		/// becomes its data.
		/// </summary>
		public override VirtualDataTable FilterData(string Reverse, string ImageSize)
		{
            return new ObjectCreator(Reverse, this, OriginalDest.FilterData(Reverse, ImageSize), BindingMode, LineMiddle, RuntimeErrorId);
		}

		public override VirtualDataTable GetDistinct(string OpenCount, int[] IsInValidState)
		{
            return new ObjectCreator(OpenCount, this, OriginalDest.GetDistinct(OpenCount, IsInValidState), BindingMode, LineMiddle, RuntimeErrorId);
		}

        /// <summary>
        /// A relation is looked up on the inner table, so the wrapper is transparent to
        /// master-detail matching.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable Checksum)
        {
            return OriginalDest.GetRelationWith(Checksum);
        }
    }
}
