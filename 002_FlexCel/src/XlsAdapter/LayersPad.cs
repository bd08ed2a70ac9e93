/*
 * Plain holder of three public integer fields with no behavior.
 */
namespace FlexCel.XlsAdapter;

internal class LayersPad
{
    public int FIsAlias;
    public int Identifiers;
    public int BaseTextSource;
}
