/*
 * Declares the contracts that the translation-model nodes share. An IExpression is driven through
 * SolveAttributes and then CreateCode, and it reports its form, old-value status and errors.
 * IOclExpressionContext is the parent-facing wrapper around an expression. IConstraint tells
 * expressions how to reach self and whether parameters are wrapped. IVariable lets a declaration
 * build the expression for each reference to it.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
  interface IExpression
  {
    bool IsWrapped { get; }
    bool IsOldValue { get; }
    bool HasError { get; }
    Expression ExpressionCode { get; }
    void SolveAttributes();
    void CreateCode();
  }

  /// <summary>
  /// Adds the AST node and the owning context to an expression, so that nodes can read the expected
  /// type, constraint and namespace.
  /// </summary>
  interface IOclExpression : IExpression
  {
    Drarora.Model.OCL.AST.OclExpression Expression { get; }
    IOclExpressionContext Context { get; }
  }

  interface IOclExpressionContext
  {
    bool NeedOldValue { get; }
    bool IsWrapped { get; set; }
    Expression ExpressionCode { get; }
    Classifier ExpectedType { get; }
    PropertyType ExpectedPropertyType { get; }
    IConstraint Constraint { get; }
    Namespace Namespace { get; }
    void SolveAttributes();
    void CreateCode();
  }

  interface IConstraint
  {
    Expression SelfReferenceCode { get; }
    bool IsStatic { get; }
    bool IsParametersWrapped { get; }
    bool CanAccessThis { get; }
  }

  /// <summary>
  /// Each VariableExp that resolves to a declaration asks that declaration for its own reference
  /// node; see Parameter.CreateVariableReference.
  /// </summary>
  interface IVariable
  {
    IExpression CreateVariableReference(VariableExp expression);
  }

  interface IType
  {
    Identifier UsedName { get; }
    bool CanAccessThis { get; }
  }

  interface ICollectionLiteralPart
  {
    Expression PartCode { get; }
    void SolveAttributes();
    void CreateCode();
  }
}
