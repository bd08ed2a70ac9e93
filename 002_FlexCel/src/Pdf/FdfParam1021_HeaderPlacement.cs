namespace FlexCel.Pdf
{
}
