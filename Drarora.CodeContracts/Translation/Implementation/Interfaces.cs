/*
 * Contracts for Library entries: operation implementations build calls and report whether source
 * and arguments are wrapped, and iterator implementations build iterator calls.
 */
using Drarora.CodeContracts.Translation.Model;

namespace Drarora.CodeContracts.Translation.Implementation
{
  interface IOperationImplementation
  {
    IExpression CreateCall(OperationCallExp callExpression);
    bool IsSourceWrapped { get; }
    bool IsArgumentsWrapped { get; }
  }

  interface IIteratorImplementation
  {
    IExpression CreateCall(IteratorExp callExpression);
  }
}
