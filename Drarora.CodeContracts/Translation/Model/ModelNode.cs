/*
 * Stores the translation and the model node, both set once at construction, for derived model
 * elements.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
  abstract class ModelNode<TNode>
  {
    public TNode Node { get; private set; }
    public Translation Translation { get; private set; }

    protected ModelNode(Translation t, TNode node)
    {
      Translation = t;
      Node = node;
    }
   }
}
