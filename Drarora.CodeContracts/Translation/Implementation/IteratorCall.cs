/*
 * Base for translated OCL iterator calls. It stores the translation, the iterator expression and
 * the implementation, and subclasses may check the expression in SolveAttributes. CreateCode
 * caches the subclass's CreateExpressionCode result, so ExpressionCode stays null until CreateCode
 * is called. Results always count as wrapped, and old-value status comes from the iterator
 * expression.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;

namespace Drarora.CodeContracts.Translation.Implementation
{
  abstract class IteratorCall<T> : IExpression
    where T : IIteratorImplementation
  {
    protected abstract Expression CreateExpressionCode();

    public T Implementation { get; private set; }
    public Translation Translation { get; private set; }
    public IteratorExp CallExpression { get; private set; }
    public Expression ExpressionCode { get; private set; }


    public bool HasError { get; protected set; }
    public virtual bool IsOldValue
    {
      get { return CallExpression.IsOldValue; }
    }
    public bool IsWrapped
    {
      get { return true; }
    }

    public IteratorCall(Translation translation, IteratorExp callExpression, T implementation)
    {
      Translation = translation;
      Implementation = implementation;
      CallExpression = callExpression;
    }

    public void CreateCode()
    {
      ExpressionCode = CreateExpressionCode();
    }
    public virtual void SolveAttributes()
    {
    }
  }
}
