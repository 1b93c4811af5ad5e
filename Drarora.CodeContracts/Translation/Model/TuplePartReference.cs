/*
 * Translates access to a named part of an OCL tuple into a typed tuple get on the source code,
 * using the wrapped type and name of the referred property. It makes no checks, never reports an
 * error, always yields wrapped code, and takes old-value status from the context.
 */
using System;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;

namespace Drarora.CodeContracts.Translation.Model
{
  class TuplePartReference : IExpression
  {
    private readonly PropertyCallExp expression;

    public Translation Translation { get; private set; }
    public Expression ExpressionCode { get; private set; }

    public TuplePartReference(PropertyCallExp expression)
    {
      this.expression = expression;
      Translation = expression.Translation; 
    }
    public void SolveAttributes()
    {
    }
    public void CreateCode()
    {
      // The source's ExpressionCode is read here, so the source code must be created before this
      // runs.
      var elementType = Translation.TypeUtils.GetWrappedTypeCode(expression.Node.ReferredProperty.Type);
      ExpressionCode = Translation.ExpressionUtils.TupleGetExpression(expression.Source.ExpressionCode, elementType, expression.Node.ReferredProperty.Name);
    }

    public bool IsWrapped
    {
      get { return true; }
    }
    public bool HasError
    {
      get { return false; }
    }

    public bool IsOldValue
    {
      get { return expression.Context.NeedOldValue; }
    }
  }
}
