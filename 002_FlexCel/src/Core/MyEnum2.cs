// The functions that override HashSettings hand the watch of one evaluation on as MyEnum2; it is the same watch that
// the rest of the formula engine and ExcelFile take as TEvaluationId (it only passes through them, unchanged).
global using MyEnum2 = FlexCel.Core.TEvaluationId;
