// The functions that derive from NotFound hand the watch of one evaluation on as CodeTimer; it is the same watch that
// the rest of the formula engine and ExcelFile take as TEvaluationId (one instance for each evaluation, created by
// the evaluator and passed unchanged down to every token).
global using CodeTimer = FlexCel.Core.TEvaluationId;
