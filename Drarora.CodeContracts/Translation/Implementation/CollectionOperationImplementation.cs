/*
 * Implementations that turn OCL collection calls and typed iterators into C# method calls on the
 * translated source expression. CreateCall returns a new nested call object for each OCL call
 * node. That object's CreateExpressionCode combines the already built code of the source and the
 * arguments with type arguments taken from the OCL types.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class UnionOperationImplementation : IOperationImplementation
  {
    class UnionOperationCall : OperationCall<UnionOperationImplementation>
    {
      public UnionOperationCall(Translation translation, OperationCallExp callExpression, UnionOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { }

      /// <summary>
      /// The union's type argument is the common supertype of both element types. It is passed as
      /// the first argument, ahead of the other collection: "source.Union(TypeExpr, other)".
      /// </summary>
      protected override Expression CreateExpressionCode()
      {
        var source = (CollectionType)CallExpression.Source.Expression.Expression.Type;
        var other = (CollectionType)CallExpression.Arguments[0].Expression.Expression.Type;
        var elementType = other.ElementType.CommonSuperType(source.ElementType);
        return new Call(new MemberAccess(CallExpression.Source.ExpressionCode, new Identifier("Union")),
                        Translation.TypeUtils.GetTypeExpressionCode(elementType), CallExpression.Arguments[0].ExpressionCode);
      }
    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new UnionOperationCall(callExpression.Translation, callExpression, this);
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

  class ElementOperationImplementation : IOperationImplementation
  {
    /// <summary>
    /// One Identifier instance is reused by every call this implementation produces.
    /// </summary>
    private readonly Identifier name;

    public ElementOperationImplementation(string name)
    {
      this.name = new Identifier(name);
    }

    class ElementOperationCall : OperationCall<ElementOperationImplementation>
    {
      public ElementOperationCall(Translation translation, OperationCallExp callExpression, ElementOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { }

      protected override Expression CreateExpressionCode()
      {
        // The single type argument is the wrapped form of the call's result type. The OCL
        // arguments follow in order, so at(i) becomes "source.At<T>(i)".
        var generic = new Generic(Implementation.name, Translation.TypeUtils.GetWrappedTypeCode(CallExpression.Node.Type));
        var call = new Call(new MemberAccess(CallExpression.Source.ExpressionCode, generic));
        foreach (var argument in CallExpression.Arguments)
          call.Arguments.Add(argument.ExpressionCode);
        return call;
      }
    }

    public IExpression CreateCall(OperationCallExp callExpression)
    {
      return new ElementOperationCall(callExpression.Translation, callExpression, this);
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

  class TypedIteratorImplementation : IIteratorImplementation
  {
    private readonly string name;
    /// <summary>
    /// These three flags shape the generated call. bodyTypeArgument adds the body's type as a
    /// second generic argument. elementTypeArgument passes the result element type as the first
    /// call argument. resultKindSuffix appends the result collection kind to the method name.
    /// </summary>
    private readonly bool bodyTypeArgument;
    private readonly bool elementTypeArgument;
    private readonly bool resultKindSuffix;

    public TypedIteratorImplementation(string name, bool bodyTypeArgument, bool elementTypeArgument, bool resultKindSuffix)
    {
      this.name = name;
      this.bodyTypeArgument = bodyTypeArgument;
      this.elementTypeArgument = elementTypeArgument;
      this.resultKindSuffix = resultKindSuffix;
    }

    class TypedIteratorCall : IteratorCall<TypedIteratorImplementation>
    {
      public TypedIteratorCall(Translation translation, IteratorExp expression, TypedIteratorImplementation implementation)
        : base(translation, expression, implementation)
      { }

      public override void SolveAttributes()
      {
        // Only single-variable forms can be generated, so the error is reported with an expected
        // count of 1 and the call is marked as failed.
        if (CallExpression.Iterators.Count > 1)
        {
          Translation.AddErrorFormat(Errors.IteratorMustHaveNVariables, 1);
          HasError = true;
        }
      }

      /// <summary>
      /// The call takes the form "source.Name&lt;IterType[, BodyType]&gt;([ElemType, ]it =&gt;
      /// body)", where the bracketed parts depend on the flags. The lambda parameter is the
      /// iterator variable's used name.
      /// </summary>
      protected override Expression CreateExpressionCode()
      {
        var typeUtils = Translation.TypeUtils;
        var node = CallExpression.Node;
        var resultType = node.Type as CollectionType;
        var name = Implementation.name;
        // resultType is read only when the suffix or element-type flag is set. With both flags
        // off, as for isUnique in Library, a non-collection result type is never touched.
        if (Implementation.resultKindSuffix)
          name += TypeUtils.GetCollectionKindString(resultType.CollectionKind);
        var generic = new Generic(new Identifier(name), typeUtils.GetWrappedTypeCode(CallExpression.Iterators[0].Node.PropertyType));
        if (Implementation.bodyTypeArgument)
          generic.TypeArguments.Add(typeUtils.GetWrappedTypeCode(node.Body.Type));
        var call = new Call(new MemberAccess(CallExpression.Source.ExpressionCode, generic));
        if (Implementation.elementTypeArgument)
          call.Arguments.Add(typeUtils.GetTypeExpressionCode(resultType.ElementType));
        call.Arguments.Add(new BinaryOperator(BinaryOperator.OperatorKind.Lambda, CallExpression.Iterators[0].UsedName, CallExpression.Body.ExpressionCode));
        return call;
      }
    }

    public IExpression CreateCall(IteratorExp expression)
    {
      return new TypedIteratorCall(expression.Translation, expression, this);
    }
  }
}
