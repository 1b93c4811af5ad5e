/*
 * Translates an OCL iterator with one or more iterator variables into a generic member call on the
 * source collection, taking a lambda over those variables. SolveAttributes enforces an upper bound
 * on the variable count and requires all variables to share one type, which it records.
 * CreateExpressionCode uses that type as the generic argument and the iterator body as the lambda
 * body.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class MultiIteratorImplementation : IIteratorImplementation
  {
    private readonly Identifier name;
    private readonly int maxIterators;

    public MultiIteratorImplementation(Identifier name, int maxIterators)
    {
      this.name = name;
      this.maxIterators = maxIterators;
    }
    public MultiIteratorImplementation(string name,int maxIterators)
      : this(new Identifier(name), maxIterators)
    { }

    class MultiIteratorCall : IteratorCall<MultiIteratorImplementation>
    {
      private Classifier iteratorType;
      public MultiIteratorCall(Translation translation, IteratorExp expression, MultiIteratorImplementation implementation)
      : base(translation, expression, implementation)
      {
      }

      /// <summary>
      /// An excess count records an error but checking goes on, so type mismatches are still
      /// reported; with maxIterators 2, three iterators give the count error.
      /// </summary>
      public override void SolveAttributes()
      {
        if (CallExpression.Iterators.Count > Implementation.maxIterators)
        {
          Translation.AddErrorFormat(Errors.IteratorMustHaveNVariables, Implementation.maxIterators, Implementation.name.Name);
          HasError = true;
        }
        foreach (var i in CallExpression.Iterators)
        {
          // The first iterator's type becomes the reference and each later one is compared with
          // !=. Every mismatching iterator adds its own error.
          if (iteratorType == null)
            iteratorType = i.Node.PropertyType;
          else if (iteratorType != i.Node.PropertyType)
          {
            Translation.AddErrorFormat(Errors.IteratorMustHaveSameType, Implementation.name.Name);
            HasError = true;
          }
        }
      }

      private Code.Expression CreateArgumentListCode()
      {
        // A single iterator gives its bare name as the lambda parameter, while several are
        // gathered into an ArgumentList in declaration order.
        if (CallExpression.Iterators.Count == 1)
          return CallExpression.Iterators[0].UsedName;
        var result = new Code.ArgumentList();
        foreach (var i in CallExpression.Iterators)
        {
          result.Arguments.Add(i.UsedName);
        }

        return result;
      }

      protected override Expression CreateExpressionCode()
      {
        var lambda = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, CreateArgumentListCode(), CallExpression.Body.ExpressionCode);
        // The single generic type argument is the wrapped form of the type recorded in
        // SolveAttributes, so SolveAttributes must run first.
        var genericType = new[] { CallExpression.Translation.TypeUtils.GetWrappedTypeCode(iteratorType) };
        
        return new Call(new MemberAccess(CallExpression.Source.ExpressionCode, new Generic(Implementation.name, genericType)), lambda);
      }
    }

    public IExpression CreateCall(IteratorExp expression)
    {
      return new MultiIteratorCall(expression.Translation, expression, this);
    }
  }

}
