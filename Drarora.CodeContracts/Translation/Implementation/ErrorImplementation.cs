/*
 * Translates both operation calls and iterator calls into error code from
 * ExpressionUtils.ErrorCode, typed by the OCL node's result type. It implements both
 * implementation interfaces, so one instance serves either kind of call. It reports source and
 * arguments as wrapped.
 */
using System;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class ErrorImplementation : IOperationImplementation, IIteratorImplementation
  {
    class ErrorOperationCall : OperationCall<ErrorImplementation>
    {
      public ErrorOperationCall(Translation translation, OperationCallExp callExpression, ErrorImplementation implementation)
          : base(translation, callExpression, implementation)
      {

      }

      protected override Expression CreateExpressionCode()
      {
        // The node's OCL type is what types the produced error code.
        return Translation.ExpressionUtils.ErrorCode(CallExpression.Node.Type);
      }
    }
    class ErrorIteratorCall : IteratorCall<ErrorImplementation>
    {
      public ErrorIteratorCall(Translation translation, IteratorExp callExpression, ErrorImplementation implementation)
          : base(translation, callExpression, implementation)
      {

      }

      protected override Expression CreateExpressionCode()
      {
        return Translation.ExpressionUtils.ErrorCode(CallExpression.Node.Type);
      }
    }
    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new ErrorOperationCall(callExpression.Translation, callExpression, this);
    }

    /// <summary>
    /// This is the overload for iterator expressions, and the overload above handles operation
    /// calls. Neither call object overrides SolveAttributes, so HasError stays false for both.
    /// </summary>
    public IExpression CreateCall(IteratorExp callExpression)
    {
      return new ErrorIteratorCall(callExpression.Translation, callExpression, this);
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
