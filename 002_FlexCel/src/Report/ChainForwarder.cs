/*
 * Declares ChainForwarder, four sequential codes from 0 to 3, under several FlexCel and .NET
 * namespace imports.
 */
using System.Transactions;

using FlexCel.Pdf;
using FlexCel.Core;
using System.Data.Common;

using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Report
{
    internal enum ChainForwarder
    {
        IconMargin = 0x0,
        BoundElement = 0x1,
        DefinesDefault = 0x2,
        Uimanager = 0x3

    }
}
