/*
 * Turns an OCL collection literal into a constructor call on the wrapped collection type. The
 * element type is passed as the first argument and each part's code follows. Parts are built once
 * in the constructor, then solved and generated in the same order, so argument order matches the
 * literal.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    class CollectionLiteralExp : OclExpression<Drarora.Model.OCL.AST.CollectionLiteralExp>
    {
        public List<ICollectionLiteralPart> Parts { get; private set; }

        public CollectionLiteralExp(Translation t, Drarora.Model.OCL.AST.CollectionLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx)
        {
            Parts = new List<ICollectionLiteralPart>();

            foreach (var part in e.Parts)
            {

                // A part that is neither a CollectionItem nor a CollectionRange adds nothing to
                // Parts.
                if (part is Drarora.Model.OCL.AST.CollectionItem)
                    Parts.Add(new CollectionItem(t, (Drarora.Model.OCL.AST.CollectionItem)part, this));
                else if (part is Drarora.Model.OCL.AST.CollectionRange)
                    Parts.Add(new CollectionRange(t, (Drarora.Model.OCL.AST.CollectionRange)part, this));
            }
        }

        public override void SolveAttributes()
        {
            // Always wrapped, whatever the context asks for.
            IsWrapped = true;
            foreach (var part in Parts)
            {
                part.SolveAttributes();
            }
        }

        protected override Expression CreateExpressionCode()
        {
            // Each part's code must be created before PartCode is read in the loop below.
            foreach (var part in Parts)
            {
                part.CreateCode();
            }
            // The cast requires the node's type to be a CollectionType; any other type throws
            // InvalidCastException.
            var type = (CollectionType)Node.Type;
            var constructor = new NewCall(Translation.TypeUtils.GetWrappedTypeCode(type), Translation.TypeUtils.GetTypeExpressionCode(type.ElementType));
            // For example, a set literal with item 1 and range 3..5 gives the constructor the
            // element type followed by the item code and then the range code.
            foreach (var part in Parts)
            {
                constructor.Arguments.Add(part.PartCode);
            }

            return constructor;
        }
    }
}
