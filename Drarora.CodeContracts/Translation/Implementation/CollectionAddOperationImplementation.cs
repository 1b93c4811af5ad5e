/*
 * Translates an OCL call that adds elements to a collection into an instance method call on the
 * source's code, with a type expression put before the arguments. That type is the common
 * supertype of the source collection's element type and the type of the argument picked by
 * typeArgumentIndex. Source and arguments are both reported as wrapped.
 */
using System;

using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;

namespace Drarora.CodeContracts.Translation.Implementation {
    class CollectionAddOperationImplementation : IOperationImplementation {

        readonly Identifier name;
        /// <summary>
        /// Position in the call's argument list of the argument whose type is merged with the
        /// source element type; it must be below the argument count or the indexing throws.
        /// </summary>
        readonly int typeArgumentIndex;

        public CollectionAddOperationImplementation(string name, int typeArgumentIndex) : this(new Identifier(name), typeArgumentIndex) { }

        public CollectionAddOperationImplementation(Identifier name, int typeArgumentIndex) {
            this.name = name;
            this.typeArgumentIndex = typeArgumentIndex;
        }

        #region IOperationImplementation Members

        public IExpression CreateCall(OperationCallExp callExpression) {
            return new CollectionAddOperationCall(callExpression.Translation, callExpression, this);
        }

        public bool IsSourceWrapped {
            get { return true; }
        }

        public bool IsArgumentsWrapped {
            get { return true; }
        }
        
        #endregion

        private class CollectionAddOperationCall : OperationCall<CollectionAddOperationImplementation> {
            public CollectionAddOperationCall(Translation translation, OperationCallExp callExpression, CollectionAddOperationImplementation implementation) : base(translation, callExpression, implementation) { }

            protected override Expression CreateExpressionCode() {
                Call call = new Call(new MemberAccess(CallExpression.Source.ExpressionCode, Implementation.name));

                // The cast assumes the source's OCL type is a CollectionType; any other type
                // throws InvalidCastException.
                Classifier sourceElement = ((CollectionType)CallExpression.Source.Expression.Expression.Type).ElementType;
                Classifier otherElement = CallExpression.Arguments[Implementation.typeArgumentIndex].Expression.Expression.Type;

                // Taking the common supertype gives an element type that covers both the existing
                // elements and the added one.
                Classifier expectedElement = otherElement.CommonSuperType(sourceElement);

                // The type expression goes first, then every argument in order, including the one
                // at typeArgumentIndex, giving source.Name(type, arg0, arg1, ...).
                call.Arguments.Add(CallExpression.Translation.TypeUtils.GetTypeExpressionCode(expectedElement));
                foreach (ExpressionContext argument in CallExpression.Arguments) {
                    call.Arguments.Add(argument.ExpressionCode);
                }
                
                return call;
            }
        }
    }
}
