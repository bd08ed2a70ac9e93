/*
 * Collects annotations in the order they are added, writes them as a PDF array of references, and
 * has each annotation write its own object. GetCookieData builds the array from the numbers
 * CommandRan2 returns, and TrySubscribe writes every annotation in the same order.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

#nullable disable
namespace FlexCel.Pdf;

#region Classes

/// <summary>
/// Holds a list of annotations and writes them as a PDF array.
/// </summary>
internal class Utility
{
    #region Private Fields (1)

    private readonly List<Facebook> MatchDocument;

    #endregion Private Fields (1)

    #region Constructors (1)
    internal Utility()
    {
        MatchDocument = new List<Facebook>();
    }
    #endregion Constructors

    #region Public Properties (1)

    private int NameToken => MatchDocument.Count;

    #endregion Public Properties

    #region Internal Methods (4)

    internal bool BuildHttpQuery(SomeViewModel TargetType, int Employees, int MapPath)
    {
        // Holding any annotation is enough; otherwise the answer comes from TargetType for the two
        // given values.
        if (NameToken > 0) return true;
        return TargetType.GetLastLine(Employees, MapPath);
    }

    internal string GetCookieData(Int32JsonToken SettingName, ReadOnlySet QueryResult, SomeViewModel MappingStore, int RegularExit, int DataPath)
    {
        StringBuilder Retorno = new();

        for (int i = 0; i < NameToken; i++)
        {
            int PropCase = MatchDocument[i].CommandRan2(QueryResult);
            if (i > 0) Retorno.Append(' ');
            Retorno.Append(CaptureProxy.OnDeleteLine(PropCase));
        }

        var CommitsMap = MappingStore.AddCalendar(SettingName, QueryResult, RegularExit, DataPath);
        // Entries from MappingStore follow the annotations, separated by one space. For example,
        // two annotations plus an extra string give "[r1 r2 extra]".
        if (CommitsMap.Length > 0)
        {
            Retorno.Append(' ');
            Retorno.Append(CommitsMap);
        }

        // With no annotations and no extra entries, an empty string is returned rather than an
        // empty array.
        if (Retorno.Length == 0) return string.Empty;
        return TPdfTokens.GetString(TPdfToken.OpenArray) + Retorno + TPdfTokens.GetString(TPdfToken.CloseArray);
    }

    internal void TrySubscribe(Int32JsonToken ParamTypes, ReadOnlySet ModuleName, UsersSample NotIgnored)
    {
        int count = NameToken;
        for (int i = 0; i < count; i++)
        {
            MatchDocument[i].GetOnUnix(ParamTypes, ModuleName, NotIgnored);
        }
    }

    internal void TestSizeAndAll(Facebook IsReturnValue)
    {
        MatchDocument.Add(IsReturnValue);
    }
    #endregion Internal Methods
}
#endregion Classes
