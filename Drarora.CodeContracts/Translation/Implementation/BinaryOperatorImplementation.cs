/*
 * Maps an OCL operation call onto a C# binary operator of a fixed kind. The call's source is the
 * left operand and its first argument is the right operand. Both source and arguments are reported
 * as wrapped.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class BinaryOperatorImplementation : IOperationImplementation
  {
    private readonly BinaryOperator.OperatorKind kind;

    public BinaryOperatorImplementation(BinaryOperator.OperatorKind kind)
    {
      this.kind = kind;
    }


    class BinaryOperatorCall : OperationCall<BinaryOperatorImplementation>
    {
      public BinaryOperatorCall(Translation translation, OperationCallExp callExpression,BinaryOperatorImplementation implementation) 
        : base(translation, callExpression, implementation)
      {
      }

      protected override Expression CreateExpressionCode()
      {
        // Index 0 is read, so Arguments must hold at least one entry. The code of both operands
        // must be created before this runs.
        return new BinaryOperator(Implementation.kind, CallExpression.Source.ExpressionCode, CallExpression.Arguments[0].ExpressionCode);
      }



    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new BinaryOperatorCall(callExpression.Translation, callExpression, this);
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
