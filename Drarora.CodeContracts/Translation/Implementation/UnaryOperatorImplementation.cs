/*
 * Maps an OCL operation call onto a C# unary operator of a fixed kind, applied to the call's
 * source expression, and its arguments are not read. Source and arguments are reported as wrapped,
 * and no attribute checks are made.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class UnaryOperatorImplementation : IOperationImplementation
  {
    private readonly UnaryOperator.OperatorKind kind;

    public UnaryOperatorImplementation(UnaryOperator.OperatorKind kind)
    {
      this.kind = kind;
    }


    class UnaryOperatorCall : OperationCall<UnaryOperatorImplementation>
    {
      public UnaryOperatorCall(Translation translation, OperationCallExp callExpression, UnaryOperatorImplementation implementation) 
        : base(translation, callExpression, implementation)
      {
      }

      protected override Expression CreateExpressionCode()
      {
        // The source's ExpressionCode is read here, so the source code must already be created.
        return new UnaryOperator(Implementation.kind, CallExpression.Source.ExpressionCode);
      }
    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new UnaryOperatorCall(callExpression.Translation, callExpression, this);
    }

    public bool IsSourceWrapped
    {
      get { return true; }
    }

    public bool IsArgumentsWrapped
    {
      get { return true; }
    }
  }
}
