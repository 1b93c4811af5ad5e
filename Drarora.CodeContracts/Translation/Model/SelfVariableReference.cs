/*
 * Translates the OCL self variable into the enclosing constraint's self reference code, which is
 * either this or a let-bound self name. Using self from a static constraint adds an error in
 * SolveAttributes and keeps HasError true. The result is never wrapped, and old-value status
 * follows the expression's context.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
  class SelfVariableReference : IExpression
  {
    private readonly IConstraint constraint;
    private readonly VariableExp expression;


    public Translation Translation { get; private set; }
    public Expression ExpressionCode { get; private set; }

    public SelfVariableReference(VariableExp expression)
    {
      this.expression = expression;
      constraint = expression.Context.Constraint;
    }

    public void CreateCode()
    {
      ExpressionCode = constraint.SelfReferenceCode;
    }

    public void SolveAttributes()
    {
      if (constraint.IsStatic)
        expression.Translation.AddError(Errors.SelfUsedFromStatic);
    }
    public bool HasError
    {
      get { return constraint.IsStatic; }
    }

    public bool IsWrapped
    {
      get { return false; }
    }

    public bool IsOldValue
    {
      get { return expression.Context.NeedOldValue; }
    }
  }
}
