/*
 * Two static-call translations that add their own checks and call shapes while reusing the base's
 * type and name fields. The as-set form requires no OCL arguments and passes the source together
 * with the type-expression code of the source's OCL type. The as-type form requires exactly one
 * argument that is a type literal. It calls a generic static member parameterised by that type's
 * wrapped code, passing the source and the type's expression code.
 */
using System;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;
using TypeExp = Drarora.Model.OCL.AST.TypeExp;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class AsSetOperationImplementation : StaticOperationImplementation
  {

    public AsSetOperationImplementation(Identifier type, Identifier name)
      : base(type, name)
    { }

    class AsSetOperationCall : OperationCall<AsSetOperationImplementation>
    {
      public AsSetOperationCall(Translation translation, OperationCallExp callExpression, AsSetOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { }

      public override void SolveAttributes()
      {
        // Any argument is an error, reported against an expected count of 0.
        if (CallExpression.Arguments.Count != 0)
        {
          Translation.AddErrorFormat(Errors.OperationMustBeCalledNArguments, 0, Implementation.name.Name);
          HasError = true;
        }

      }

      protected override Expression CreateExpressionCode()
      {
        // This is the type code of the source expression's own OCL type, and it goes in as the
        // second argument of Type.Name(source, typeCode).
        var elementType = Translation.TypeUtils.GetTypeExpressionCode(CallExpression.Source.Expression.Expression.Type);
        return new Call(new MemberAccess(Implementation.type, Implementation.name), CallExpression.Source.ExpressionCode, elementType);
      }
    }

    public override IExpression CreateCall(OperationCallExp callExpression)
    {
      return new AsSetOperationCall(callExpression.Translation, callExpression, this);
    }
  }

  class AsTypeOperationImplementation : StaticOperationImplementation
  {

    public AsTypeOperationImplementation(Identifier type, Identifier name)
      : base(type, name)
    { }

    class AsTypeOperationCall : OperationCall<AsTypeOperationImplementation>
    {
      private Classifier type;
      public AsTypeOperationCall(Translation translation, OperationCallExp callExpression, AsTypeOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { }

      public override void SolveAttributes()
      {
        // Exactly one argument is required. Returning early leaves type null and skips the
        // type-literal check.
        if (CallExpression.Arguments.Count != 1)
        {
          Translation.AddErrorFormat(Errors.OperationMustBeCalledNArguments, 1, Implementation.name.Name);
          HasError = true;
          return;
        }
        var arg = CallExpression.Arguments[0].Expression.Expression;
        // Only a type literal is accepted, and its referred type is kept for code generation. Any
        // other argument records an error and leaves type null.
        if (arg is TypeExp)
          type = ((TypeExp)arg).ReferredType;
        else
        {
          Translation.AddErrorFormat(Errors.ArgumentMustBeTypeConstant, Implementation.name.Name);
          HasError = true;
        }
      }

      protected override Expression CreateExpressionCode()
      {
        // The type set in SolveAttributes feeds both the generic argument and the call argument,
        // so for argument T the result is Type.Name<wrapped T>(source, type expression of T).
        var elementType = Translation.TypeUtils.GetWrappedTypeCode(type);
        var typeExpression = Translation.TypeUtils.GetTypeExpressionCode(type);

        Expression generic = new Generic(Implementation.name, elementType);
        return new Call(new MemberAccess(Implementation.type, generic), CallExpression.Source.ExpressionCode, typeExpression);
      }
    }

    public override IExpression CreateCall(OperationCallExp callExpression)
    {
      return new AsTypeOperationCall(callExpression.Translation, callExpression, this);
    }
  }

}
