/*
 * Translates an OCL operation call into a plain instance method call on the source's generated
 * code, using the implementation's name and the arguments' code in their original order, for
 * example source.Name(a, b). Source and arguments are both reported as wrapped. Each argument's
 * ExpressionCode has to be created before CreateExpressionCode runs.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;

namespace Drarora.CodeContracts.Translation.Implementation {
    class SimpleOperationImplementation : IOperationImplementation {
        readonly Identifier name;

        public SimpleOperationImplementation(Identifier name) {
            this.name = name;
        }

        #region IOperationImplementation Members

        public IExpression CreateCall(OperationCallExp callExpression) {
            return new SimpleOperationCall(callExpression.Translation, callExpression, this);
        }

        public bool IsSourceWrapped {
            get { return true; }
        }

        public bool IsArgumentsWrapped {
            get { return true; }
        }
        
        #endregion

        class SimpleOperationCall : OperationCall<SimpleOperationImplementation> {
            public SimpleOperationCall(Translation translation, OperationCallExp callExpression, SimpleOperationImplementation implementation) : base(translation, callExpression, implementation) { }

            protected override Expression CreateExpressionCode() {
                // A call with no arguments yields source.Name() with an empty argument list.
                Call call = new Call(new MemberAccess(CallExpression.Source.ExpressionCode, Implementation.name));
                foreach (var argument in CallExpression.Arguments) {
                    call.Arguments.Add(argument.ExpressionCode);
                }
                return call;
            }
        }
    }
}
