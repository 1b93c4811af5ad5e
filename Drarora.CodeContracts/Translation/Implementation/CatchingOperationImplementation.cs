/*
 * Translates an OCL operation call into a call of a static member named by the implementation's
 * type and name, passing the source and each argument as parameterless lambdas rather than as
 * values. CreateCall builds one nested call object per call site, and its CreateExpressionCode
 * reads the code already generated for the source and arguments.
 */
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.CodeContracts.Translation;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.AST;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;

namespace Drarora.CodeContracts.Translation.Implementation {
    class CatchingOperationImplementation : StaticOperationImplementation {

        public CatchingOperationImplementation(Identifier type, Identifier name) : base(type, name) { }

        public override IExpression CreateCall(OperationCallExp callExpression) {
            return new CatchingOperationCall(callExpression.Translation, callExpression, this);
        }

        class CatchingOperationCall : OperationCall<CatchingOperationImplementation> {
            public CatchingOperationCall(Translation translation, OperationCallExp callExpression, CatchingOperationImplementation implementation) 
                : base(translation, callExpression, implementation) { }

            protected override Expression CreateExpressionCode() {
                // The source is wrapped in a nullary lambda, so its evaluation is left to the
                // called static member; arguments get the same treatment below and follow the
                // source in their original order.
                Expression sourceCodeContext = Translation.ExpressionUtils.NullaryLambda(CallExpression.Source.ExpressionCode);
                Call call = new Call(new MemberAccess(Implementation.type, Implementation.name), sourceCodeContext);
                foreach (var arg in CallExpression.Arguments) {
                    call.Arguments.Add(Translation.ExpressionUtils.NullaryLambda(arg.ExpressionCode));
                }
                return call;
            }
        }
    }
}
