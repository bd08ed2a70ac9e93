/*
 * Defines lookups between documents, data connections, data objects and trial balance dimensions:
 * targets, connections, tag anchors, configurations and dimension lists. The interface only
 * declares the queries; how results are chosen lives in implementations.
 */
using System.Collections.Generic;
using AccountMapping.Contracts.Models;
using Data;
using DataAdaptors.Common.Contracts;
using DataAdaptors.Common.Contracts.Models;

namespace AccountMapping.Contracts
{
    public interface ITrialBalanceFinder
    {
        /// <summary>
        /// Takes a data object plus a list of account dimensions and returns account targets, each
        /// pairing a dimension with a mapping id.
        /// </summary>
        IReadOnlyList<AccountTarget> GetTargets(
            IGenericDataObject dataObject,
            IReadOnlyList<TrialBalanceAccountDimension> dimensions);

        IReadOnlyList<IGenericDataConnection> GetConnections(IRatDocument document);

        IReadOnlyCollection<ITagAnchor> GetTagAnchors(IRatDocument document);

        IReadOnlyList<TrialBalanceAccountDimension> GetUsedAccountDimensions(IRatDocument document);

        DimensionConfiguration GetConfiguration(DimensionUniqueName dimension, IRatDocument document);

        IReadOnlyList<TrialBalanceMappedDimension> GetMappedDimensions(IGenericDataConnection connection);

        IReadOnlyList<TrialBalanceAccountDimension> GetUsedExcelAccountDimensions(IRatDocument document);

        IReadOnlyList<TrialBalanceAccountDimension> GetAccountDimensions(IGenericDataConnection connection);
    }
}
