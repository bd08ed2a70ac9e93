/*
 * Reads a trial balance layout stored as '?'-separated text and checks it against the fixed
 * dimensions. It prints the worksheet, the header flag, each dimension's column, the mappings in
 * use and the text written back, then stores, reads and clears an account mapping id on a new data
 * object. Exit code 1 means the layout could not be parsed.
 */
using System;
using AccountMapping.Contracts.Models;
using Data;
using DataAdaptors.Common.Contracts.Models;

namespace AccountMapping.Example
{
    /// <summary>
    /// Parses a stored trial balance layout, prints each dimension's column, and sets and reads back an
    /// account mapping id on a data object.
    /// Usage: AccountMapping.Example.exe [layout [mapping-id]]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The default holds a worksheet, a header flag and six column segments, one per fixed
            // dimension in order; the letter columns A, C and B are written back as 1, 3 and 2,
            // and the empty third segment leaves Entity without a column.
            var layout = args.Length > 0 ? args[0] : "Trial balance?True?A?C??2?B?7";
            var id = args.Length > 1 ? args[1] : "5f0c8a52-3c1e-4d7b-9a60-2b1f7d4e8c11";

            Console.WriteLine($"Stored layout: {layout}");
            Console.WriteLine($"Custom dimensions beyond the fixed ones: {TrialBalance.TryGetCustomDimensionCount(layout)}");
            if (!TrialBalance.TryParse(layout, TrialBalanceDimension.Fixed).Match(out var trialBalance))
            {
                Console.WriteLine("The layout does not match the fixed dimensions.");
                return 1;
            }

            Console.WriteLine($"Worksheet '{trialBalance.Worksheet}', header row: {trialBalance.DoesContainHeaderRow}");
            foreach (var pair in trialBalance.ColumnIndexByDimension)
            {
                var column = pair.Value.Match(out var index) ? index.ToString() : "(none)";
                Console.WriteLine($"  {pair.Key.DisplayName,-16} column {column}");
            }

            Console.WriteLine($"Account code column: {trialBalance.GetColumnIndex(TrialBalanceDimension.AccountCode)}, balance column: {trialBalance.GetColumnIndex(TrialBalanceDimension.Balance)}");
            Console.WriteLine($"Mappings in use: {string.Join(", ", trialBalance.GetUsedMappings())}");
            Console.WriteLine($"Written back: {trialBalance.ToConfigurationValue()}");

            var dataObject = new GenericDataObject();
            TrialBalanceDimension.AccountCode.Set(dataObject, AccountMappingId.Parse(id));
            Console.WriteLine($"Mapping id read back: {TrialBalanceDimension.AccountCode.Get(dataObject)}");
            // After Clear, Get gives AccountMappingId.Empty rather than failing.
            TrialBalanceDimension.AccountCode.Clear(dataObject);
            Console.WriteLine($"After clearing: {TrialBalanceDimension.AccountCode.Get(dataObject)}");
            return 0;
        }
    }
}
