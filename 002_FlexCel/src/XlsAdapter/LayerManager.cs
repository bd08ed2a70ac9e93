/*
 * Carries a string, an attribute array, a key list and a 1-based cell address (ThePattern) for one
 * sheet. The Arrange methods keep ThePattern in step with row or column inserts and deletes. They
 * act only when sheetInfo.WhiteList equals Presenter: they turn the address into a 0-based
 * single-cell range, pass it to WarningMessage, and store its top-left back as 1-based.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class LayerManager
{
    internal string DataReplay;
    internal TXlsxAttribute[] InstanceFields;
    internal readonly List<string> BindName = new List<string>();
    internal TCellAddress ThePattern = new TCellAddress();
    internal void AddKey(string key)
    {
        BindName.Add(key);
    }

    internal void ArrangeInsertRange(TXlsCellRange cellRange, int rowCount, int colCount, FooLayout sheetInfo)
    {
        if (sheetInfo.WhiteList != sheetInfo.Presenter) return;
        TXlsCellRange anchor = checked(new TXlsCellRange(ThePattern.Row - 1, ThePattern.Col - 1, ThePattern.Row - 1, ThePattern.Col - 1));
        WarningMessage.BuildScript(anchor, cellRange, rowCount, colCount);
        ThePattern.Row = checked(anchor.Top + 1);
        ThePattern.Col = checked(anchor.Left + 1);
    }

    internal void ArrangeDeleteRange(TXlsCellRange cellRange, int rowCount, int colCount, FooLayout sheetInfo)
    {
        if (sheetInfo.WhiteList != sheetInfo.Presenter) return;
        TXlsCellRange anchor = checked(new TXlsCellRange(ThePattern.Row - 1, ThePattern.Col - 1, ThePattern.Row - 1, ThePattern.Col - 1));
        WarningMessage.IsStaticClass(anchor, cellRange, rowCount, colCount, 1);
        ThePattern.Row = checked(anchor.Top + 1);
        ThePattern.Col = checked(anchor.Left + 1);
    }

    /// <summary>
    /// Stays -1 unless Clone sets it from the target sheet's layout.
    /// </summary>
    internal int RunUpgrade = -1;

    /// <summary>
    /// The attribute array and the key list are copied into new containers with the same capacity,
    /// and ThePattern is cloned. RunUpgrade comes from the target sheet rather than from this
    /// object.
    /// </summary>
    internal LayerManager Clone(FooLayout sheetInfo)
    {
        LayerManager CM = new LayerManager();

        CM.DataReplay = this.DataReplay;

        if (InstanceFields != null)
        {
            CM.InstanceFields = new TXlsxAttribute[InstanceFields.Length];
            Array.Copy(InstanceFields, 0, CM.InstanceFields, 0, InstanceFields.Length);
        }

        CM.BindName.Capacity = this.BindName.Capacity;
        foreach (string key in BindName)
        {
            CM.BindName.Add(key);
        }

        CloseFn Encoding = sheetInfo.PropertyValue.LayoutHeight;
        CM.RunUpgrade = Encoding.ConvertString();

        CM.ThePattern = ThePattern.Clone();

        return CM;
    }

}
