/*
 * Defines two chart axis types, each passing its own NancyFxSection value to the TXlsxChartAxis
 * constructor. Copying works the same way in both: TestUtcNow calls the class's copy method. That
 * method creates a new axis, lets the base ForJob fill the shared axis state, then assigns this
 * class's own fields. SystemRoles carries six settings and LeafVFuncOff two nullable ids. The ref
 * members give the same fields under the names other chart code uses.
 */
namespace FlexCel.XlsAdapter;

internal class SystemRoles : TXlsxChartAxis
{
    public SystemRoles()
        : base(NancyFxSection.k96a9e4ab68d941fda21ad357fadeeb33)
    {
    }
    /// <summary>
    /// Returns the copy under the base type, so code holding a TXlsxChartAxis can duplicate any
    /// axis.
    /// </summary>
    internal override TXlsxChartAxis TestUtcNow()
    {
        return WriteImage();
    }
    internal SystemRoles WriteImage()
    {
        SystemRoles result = new SystemRoles();
        ForJob(result);
        result.FirstFlag = FirstFlag;
        result.Position = Position;
        result.Value = Value;
        result.FirstId = FirstId;
        result.SecondId = SecondId;
        result.SecondFlag = SecondFlag;
        return result;
    }
    internal bool FirstFlag;
    internal TXlsxLabelAlign Position;
    internal double Value;
    /// <summary>
    /// FirstId and SecondId are nullable, so null stays distinct from zero and a copy keeps that
    /// difference.
    /// </summary>
    internal long? FirstId;
    internal long? SecondId;
    internal bool SecondFlag;

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref bool v2a832113df9a45dfb4d0c26c1c9cca51 => ref FirstFlag;
    internal ref TXlsxLabelAlign h15a0364cdc88410882625882c5954977 => ref Position;
    internal ref double i6890e5893372446282fad1aaabc946ee => ref Value;
    internal ref long? vf61d9582f3bc4607bf55ba7e2ff9e44f => ref FirstId;
    internal ref long? h271a4bd45b34419daba0431b4f1a6325 => ref SecondId;
    internal ref bool w881d9a509e9344a29f77492b6c3fcb29 => ref SecondFlag;
    #endregion

    #region The same members under the names of the chart reader (the catAx elements) and of XlsxChart
    internal ref bool auto => ref FirstFlag;
    internal ref TXlsxLabelAlign lblAlgn => ref Position;
    internal ref double lblOffset => ref Value;
    internal ref long? tickLblSkip => ref FirstId;
    internal ref long? tickMarkSkip => ref SecondId;
    internal ref bool noMultiLvlLbl => ref SecondFlag;
    /// <summary>
    /// These four repeat Value, FirstId, SecondId and SecondFlag under XlsxChart's names, so those
    /// fields have three names each.
    /// </summary>
    internal ref double variableResize => ref Value;
    internal ref long? boundingClientRect => ref FirstId;
    internal ref long? scrollTarget => ref SecondId;
    internal ref bool shiftKey => ref SecondFlag;
    #endregion
}
/// <summary>
/// Axis with only two nullable ids beyond the base state; SetIndexSize copies both after ForJob.
/// </summary>
internal class LeafVFuncOff : TXlsxChartAxis
{
    public LeafVFuncOff()
        : base(NancyFxSection.ef1da3ba702c74d42bd36f7a2c23ecc60)
    {
    }
    internal override TXlsxChartAxis TestUtcNow()
    {
        return SetIndexSize();
    }
    internal LeafVFuncOff SetIndexSize()
    {
        LeafVFuncOff result = new LeafVFuncOff();
        ForJob(result);
        result.FirstId = FirstId;
        result.SecondId = SecondId;
        return result;
    }
    internal long? FirstId;
    internal long? SecondId;

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref long? xfec14d7264d84469a584b4303495dbfe => ref FirstId;
    internal ref long? n28327e689b8c44f19b898e65491a4a3e => ref SecondId;
    #endregion
}
