/*
 * Translates an OCL operation call into a call of a named static member on a given type. The OCL
 * source is the first argument and each OCL argument follows in order. The type and name fields
 * are protected, and CreateCall is virtual, so subclasses can return call objects with other
 * shapes.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class StaticOperationImplementation :  IOperationImplementation
  {
    protected readonly Identifier type;
    protected readonly Identifier name;

    public bool IsSourceWrapped
    {
      get { return true; }
    }

    public bool IsArgumentsWrapped
    {
      get { return true; }
    }

    public StaticOperationImplementation(Identifier type, Identifier name)
    {
      this.type = type;
      this.name = name;
    }

    class StaticOperationCall : OperationCall<StaticOperationImplementation>
    {
      public StaticOperationCall(Translation translation, OperationCallExp callExpression, StaticOperationImplementation implementation)
          : base(translation, callExpression, implementation)
      { }

      protected override Expression CreateExpressionCode()
      {
        // With source s and arguments x and y, the result is Type.Name(s, x, y).
        var result = new Call(new MemberAccess(Implementation.type, Implementation.name), CallExpression.Source.ExpressionCode);
        foreach (var arg in CallExpression.Arguments)
          result.Arguments.Add(arg.ExpressionCode);
        return result;
      }
    }

    public virtual IExpression CreateCall(OperationCallExp callExpression)
    {
      return new StaticOperationCall(callExpression.Translation, callExpression, this);
    }
  }
}
