/*
 * Base for translated constraints, each owning a child namespace of its owner's. SolveAttributes
 * reserves a "self" name in that namespace when the constraint is neither static nor able to use
 * this. It then assigns the namespace and solves the expression. AdjustThis later wraps expression
 * code in a let binding of that name to this, and SelfReferenceCode yields either the name or
 * this. OperationConstraint takes staticness, this-access and parameter wrapping from its owning
 * operation.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
  abstract class Constraint<TConstraint> : ModelNode<TConstraint>, IConstraint
  {
    public IOclExpressionContext Expression { get; protected set; }
    public Expression ConstraintCode { get; protected set; }


    public abstract bool IsParametersWrapped { get;}

    public abstract bool IsStatic { get; }
    public abstract bool CanAccessThis { get; }

    private Name selfName;

    public Namespace Namespace { get; private set; }
    protected abstract Expression CreateConstraintCode();


    public virtual Expression SelfReferenceCode
    {
      get 
      {
        // Without this-access the reserved self name is returned. selfName is set only in
        // SolveAttributes, so that must run first.
        if(!CanAccessThis)
          return selfName.Used;
        return new Code.Keyword("this"); 
      }
    }

    public Constraint(Translation t, TConstraint constraint, Namespace ownerNamespace)
      : base(t, constraint)
    {
      Namespace = new Namespace(ownerNamespace);
      
    }
    public void CreateCode()
    {
      ConstraintCode = CreateConstraintCode();
    }

    public virtual void SolveAttributes()
    {
      // The self name is added before Namespace.Assign runs, which keeps it inside the namespace
      // being assigned.
      if (!IsStatic && !CanAccessThis)
        selfName = new Name(Namespace, "self");
      Namespace.Assign(Translation);
      Expression.SolveAttributes();
    }

    protected Expression AdjustThis(Code.Expression thisType, IOclExpressionContext expressionContext)
    {
      var isWrapped = expressionContext.IsWrapped;
      var expression = expressionContext.ExpressionCode;
      var expectedType = expressionContext.ExpectedType;
      var expectedPropertyType = expressionContext.ExpectedPropertyType;

      // Static constraints have no self, and constraints that can use this need no binding, so
      // their code passes through unchanged.
      if (IsStatic || CanAccessThis)
        return expression;


      // An unwrapped void expression gets a let with no result type. Otherwise the result type is
      // the wrapped or unwrapped type code of the expected type, chosen by isWrapped.
      if (!isWrapped && expectedType is VoidType)
      {
        return Translation.ExpressionUtils.LetExpressionCode(selfName.Used, thisType, new Keyword("this"), expression);
      }
      Expression type = isWrapped ? Translation.TypeUtils.GetWrappedTypeCode(expectedType) : Translation.TypeUtils.GetUnwrappedTypeCode(expectedType, expectedPropertyType); 
      return Translation.ExpressionUtils.LetExpressionCode(selfName.Used, thisType, new Keyword("this"), type, expression);
    }
  }

  abstract class OperationConstraint<T> : Constraint<T>
  {
    public Operation Owner { get; private set; }

    public OperationConstraint(Translation t, T node, Operation owner, Namespace ownerNamespace)
      : base(t, node, ownerNamespace)
    {
      Owner = owner;
    }

    public override bool IsParametersWrapped
    {
      get 
      {
        if (Owner.Definition != null)
          return true;
        return false;
      }
    }

    public override bool IsStatic
    {
      get 
      {
        if (Owner.IsStatic)
          return true;
        return false;
      }
    }

    public override bool CanAccessThis
    {
      get
      {
        return Owner.Owner.CanAccessThis;
      }
    }
  }
}
