/*
 * Struct bundling several values with an HttpHelper that is created on first use.
 */
using GL=FlexCel.XlsAdapter;namespace FlexCel.XlsAdapter
{
internal struct PanTool
{
internal TFormulaRecord ModifierMask;

internal int ConvertVisitor;
private HttpHelper helper;

internal FieldBinder StatementStart;

public RelationType Corrupt;

public int Fexpr;
public bool ExpiresToken;

internal ResultSegment PrintMetaVar;
/// <summary>
/// PanTool is a struct, so the created helper is stored only in the copy the getter runs on.
/// </summary>
internal HttpHelper Helper
{
get
{
if(helper==null)
{
helper=new HttpHelper();
}
return helper;
}
}}
}
