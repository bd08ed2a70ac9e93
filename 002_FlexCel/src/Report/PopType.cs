/*
 * Values are explicit and unordered, and Graph2 follows FinishButton, so it is 1001.
 */
namespace FlexCel.Report
{
    internal enum PopType{SourceSpanKey=2,Conneg=4,Consumers=3,ObjectDef=5,InitIntegrity=1,MemberFinder=0,FinishButton=1000,Graph2}
}
