/*
 * Translates an OCL collection operation into a generic member call on the source collection, with
 * a two-parameter lambda as its argument. The call object declares iterator variables "a" and "b"
 * of the element type and builds a synthetic OCL call a.op(b). It wraps that call in an expression
 * context and solves attributes for all three. CreateExpressionCode then generates the inner body
 * and assembles source.Name<T>((a, b) => body), where T is the wrapped element type.
 */
using System;
using System.Collections.Generic;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;


namespace Drarora.CodeContracts.Translation.Implementation
{
  class AggregateOperationImplementation : IOperationImplementation
  {
    private readonly Identifier name;
    /// <summary>
    /// The element type's operation is looked up under this name, taking one argument of the
    /// element type itself, and it forms the lambda body.
    /// </summary>
    private readonly string binaryOperationName;

    public AggregateOperationImplementation(Identifier name, string binaryOperationName)
    {
      this.name = name;
      this.binaryOperationName = binaryOperationName;
    }

    class AggregateOperationCall : OperationCall<AggregateOperationImplementation>
    {
      private readonly ExpressionContext binaryOperationContext;
      private readonly Variable leftOperand;
      private readonly Variable rightOperand;
      private readonly Classifier elementType;

      public AggregateOperationCall(Translation translation, OperationCallExp callExpression, AggregateOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { 
        // The source's OCL type is cast to CollectionType, so the source must be a collection
        // expression.
        elementType = ((CollectionType)callExpression.Source.Expression.Expression.Type).ElementType;
        var leftDeclaration = new VariableDeclaration("a", elementType, null, VariableKind.Iterator);
        leftOperand = new Variable(Translation, leftDeclaration, callExpression.Context.Namespace);
        var rightDeclaration = new VariableDeclaration("b", elementType, null, VariableKind.Iterator);
        rightOperand = new Variable(Translation, rightDeclaration, callExpression.Context.Namespace);
        var binaryOperation = elementType.LookupOperation(implementation.binaryOperationName, new Classifier[] { elementType });
        var innerCall = new Drarora.Model.OCL.AST.OperationCallExp(new Drarora.Model.OCL.AST.VariableExp(leftDeclaration), false, binaryOperation, new List<OclExpression>() { new Drarora.Model.OCL.AST.VariableExp(rightDeclaration) });
        binaryOperationContext = ExpressionContext.Wrapped(translation, innerCall, elementType, callExpression.Context);

      }

      public override void SolveAttributes()
      {
        leftOperand.SolveAttributes();
        rightOperand.SolveAttributes();
        binaryOperationContext.SolveAttributes();
        // The aggregate takes no OCL arguments. Any argument is reported against an expected count
        // of 0 and marks the call as failed, after the operands and body have already been solved.
        if (CallExpression.Arguments.Count != 0)
        {
          Translation.AddErrorFormat(Errors.OperationMustBeCalledNArguments, 0, Implementation.name.Name);
          HasError = true;
        }

      }
      
      protected override Expression CreateExpressionCode()
      {
        // The body code must exist before ExpressionCode is read as the lambda body below.
        binaryOperationContext.CreateCode();
        var call = new Code.Call(new Code.MemberAccess(CallExpression.Source.ExpressionCode, new Generic(Implementation.name, Translation.TypeUtils.GetWrappedTypeCode(elementType))));
        
        var arguments = new ArgumentList();
        arguments.Arguments.Add(leftOperand.UsedName);
        arguments.Arguments.Add(rightOperand.UsedName);

        // The lambda's parameter list is the two iterator names, and its body is the translated
        // a.op(b).
        var lambda = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, arguments, binaryOperationContext.ExpressionCode);
        call.Arguments.Add(lambda);
        return call;
      }
    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new AggregateOperationCall(callExpression.Translation, callExpression, this);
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
