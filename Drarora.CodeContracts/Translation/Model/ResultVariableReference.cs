/*
 * Translates a reference to the OCL result variable inside a postcondition. The constructor finds
 * the enclosing postcondition and its operation. Outside a postcondition it records an error and
 * leaves operation null, which HasError reports. CreateResultCode picks the code by case: a
 * generic constant on throw or when nothing is returned, a typed result reference when only a
 * return value exists, and a tuple when out parameters exist.
 */
using System;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
  class ResultVariableReference : IExpression
  {
    private readonly Operation operation;
    private readonly OperationPostcondition postcondition;
    private readonly IOclExpressionContext context;


    public Translation Translation { get; private set; }
    public Expression ExpressionCode { get; private set; }

    public ResultVariableReference(VariableExp expression)
    {
      Translation = expression.Translation;
      context = expression.Context;
      if (context.Constraint is OperationPostcondition)
      {
        postcondition = (OperationPostcondition)context.Constraint;
        operation = postcondition.Owner;
      }
      else
      {
        Translation.AddError(Errors.ResultOnlyInPostcondition);
        operation = null;
      }
    }
    public void SolveAttributes()
    {
    }
    public void CreateCode()
    {
      ExpressionCode = CreateResultCode();
    }
    public bool IsWrapped
    {
      get 
      { 
        if (operation != null)
        {
          // Only a normal postcondition on an operation with a return value, no out parameters and
          // no definition yields unwrapped code. Every other case, including a missing operation,
          // is wrapped.
          if (!postcondition.IsOnThrow && operation.HasReturnValue && !operation.HasOutParameters && operation.Definition == null)
            return false;
          else
            return true;
        }
        return true; 
      }
    }

    public bool HasError
    {
      get { return operation == null; }
    }

    public bool IsOldValue
    {
      get { return false; }
    }

    private Expression CreateResultCode()
    {
      // The cases are checked in order: on-throw first, then neither return value nor out
      // parameters, then return value only, then out parameters.
      if (postcondition.IsOnThrow)
        return Translation.ExpressionUtils.GenericConstantCode(context.ExpectedType, new Code.Identifier("Invalid"));
      if (!operation.HasReturnValue && !operation.HasOutParameters)
        return Translation.ExpressionUtils.GenericConstantCode(context.ExpectedType, new Code.Identifier("Null"));
      if (!operation.HasOutParameters)
      {
        Expression type;
        if (operation.Definition != null)
        {
          type = Translation.TypeUtils.GetWrappedTypeCode(operation.Node.DeclaredReturnType);
        }
        else
        {
          type = Translation.TypeUtils.GetUnwrappedTypeCode(operation.Node.DeclaredReturnType, operation.Node.PropertyType);
        }
        return Translation.ExpressionUtils.ResultCode(type);

      }
      // With out parameters and a definition, the result is read as one OclTuple. Without a
      // definition, the tuple is assembled part by part.
      if (operation.Definition != null)
        return Translation.ExpressionUtils.ResultCode(new Code.Identifier("OclTuple"));
      return CreatePostconditionResultTupleCode();
    }

    private Expression CreatePostconditionResultTupleCode()
    {
      Expression t = new Code.MemberAccess(new Code.Identifier("Ocl"), new Code.Identifier("Tuple"));
      var call = new Code.Call(t);
      // The return value comes first as the part named "result", followed by each parameter whose
      // TuplePartCode is not null.
      if (operation.HasReturnValue)
      {
        var resultReference = Translation.ExpressionUtils.ResultCode(Translation.TypeUtils.GetUnwrappedTypeCode(operation.Node.DeclaredReturnType, operation.Node.PropertyType));
        call.Arguments.Add(Translation.ExpressionUtils.WrapResultExpression(operation.Node.DeclaredReturnType, operation.Node.DeclaredReturnType, "result", resultReference));
      }
      foreach (var p in operation.Parameters)
      {
        if (p.TuplePartCode != null)
          call.Arguments.Add(p.TuplePartCode);
      }
      return call;
    }
  }
}
