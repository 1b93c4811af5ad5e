/*
 * Calls an operation that belongs to the translated model directly, as target.Member(arguments).
 * For a call without a source, the owner type's name is the target. Whether the call and its
 * arguments count as wrapped depends only on whether the operation has an OCL definition. There
 * are no attributes to solve and HasError is always false.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class ModelOperationImplementation : IOperationImplementation
  {
    private readonly Operation operation;

    public ModelOperationImplementation(Operation operation)
    {
      this.operation = operation;
    }

    class ModelOperationCall : IExpression
    {
      private readonly OperationCallExp callExpression;
      private readonly Operation operation;

      public Expression ExpressionCode { get; private set; }

      public ModelOperationCall(OperationCallExp callExpression, Operation operation)
      {
        this.callExpression = callExpression;
        this.operation = operation;
      }

      public bool IsWrapped
      {
        get { return operation.Definition != null; }
      }

      public bool IsOldValue
      {
        get { return callExpression.IsOldValue; }
      }

      public bool HasError
      {
        get { return false; }
      }

      public void SolveAttributes()
      {
      }

      public void CreateCode()
      {
        // With no source the call is "Owner.Op(...)". The source and argument code is read here,
        // so it must already be built when CreateCode runs.
        var target = callExpression.Source != null ? callExpression.Source.ExpressionCode : operation.Owner.UsedName;
        var call = new Call(new MemberAccess(target, operation.UsedName));
        foreach (var argument in callExpression.Arguments)
          call.Arguments.Add(argument.ExpressionCode);
        ExpressionCode = call;
      }
    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new ModelOperationCall(callExpression, operation);
    }

    public bool IsSourceWrapped
    {
      get { return false; }
    }

    public bool IsArgumentsWrapped
    {
      get { return operation.Definition != null; }
    }
  }
}
