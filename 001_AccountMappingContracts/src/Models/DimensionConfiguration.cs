/*
 * Holds read-only display settings for one dimension: sorting, image, column names, whether to
 * show the code column and whether the chart is editable.
 */
namespace AccountMapping.Contracts.Models
{
    public sealed class DimensionConfiguration
    {
        /// <summary>
        /// Chart editing defaults to on, and the value column name defaults to null, which leaves
        /// the configuration without a value column.
        /// </summary>
        public DimensionConfiguration(
            bool shouldUseSort,
            string imageSource,
            string descriptionColumnDisplayName,
            bool shouldShowCodeColumn,
            bool canEditChart = true,
            string valueColumnDisplayName = null)
        {
            ShouldUseSort = shouldUseSort;
            ImageSource = imageSource;
            DescriptionColumnDisplayName = descriptionColumnDisplayName;
            ShouldShowCodeColumn = shouldShowCodeColumn;
            CanEditChart = canEditChart;
            ValueColumnDisplayName = valueColumnDisplayName;
        }

        public bool ShouldUseSort { get; }

        public string ImageSource { get; }

        public bool CanEditChart { get; }

        public string ValueColumnDisplayName { get; }

        /// <summary>
        /// Both null and "" count as having no value column, so callers need not tell the two
        /// apart.
        /// </summary>
        public bool HasValueColumn => !string.IsNullOrEmpty(ValueColumnDisplayName);

        public string DescriptionColumnDisplayName { get; }

        public bool ShouldShowCodeColumn { get; }
    }
}
