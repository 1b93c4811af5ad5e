using System.Collections.Generic;
using NUnit.Framework;
using Drarora.CodeContracts.Translation;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL;
using Drarora.Model.OCL.TypesTable;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class ControlTest : ExpressionTest
    {
        [Test]
        public void IfTest()
        {
            Translate(settings, "if true then 1 else 2 endif", "true ? Ocl.Integer(1) : Ocl.Integer(2)");
            Translate(settings, "if 1 < 2 then 'a' else 'b' endif", "(bool)(Ocl.Integer(1) < Ocl.Integer(2)) ? Ocl.String(\"a\") : Ocl.String(\"b\")");
        }

        [Test]
        public void LetTest()
        {
            var invalidLet = new TranslationSettings() { InvalidLet = true };
            Translate(invalidLet, "let x = 1 in x + 1", "Ocl.Let<Func<OclInteger>, OclInteger>(() => Ocl.Integer(1), x => x() + Ocl.Integer(1))");
        }

        [Test]
        public void NotImplementedTest()
        {
            CollectionAssert.AreEqual(new[] { "Operation not implemented!" }, Translate(settings, "'ab'.characters()", "Ocl.Error<OclSequence>()"));
            CollectionAssert.AreEqual(new[] { "Operation not implemented!" }, Translate(settings, "Sequence{1}->product(Sequence{2})", "Ocl.Error<OclSet>()"));
        }

        [Test]
        public void IteratorVariablesTest()
        {
            CollectionAssert.AreEqual(new[] { "Iterator must have 1 variables!" },
                Translate(settings, "Sequence{1}->one(x, y | x = y)", "new OclSequence(OclInteger.Type, Ocl.Integer(1)).One<OclInteger>((x, y) => x == y)"));
            CollectionAssert.AreEqual(new[] { "Variables in iterator must have the same type!" },
                Translate(settings, "Sequence{1}->forAll(x : Integer, y : Real | x < y)", "new OclSequence(OclInteger.Type, Ocl.Integer(1)).ForAll<OclInteger>((x, y) => x < y)"));
        }

        [Test]
        public void ArgumentTest()
        {
            CollectionAssert.AreEqual(new[] { "Argument AsType must be a type constant!" },
                Translate(settings, "(1).oclAsType((2).oclType())", "Ocl.Error<OclAny>()"));
            var table = new TypesTable();
            var compiler = new OclCompiler(table, null);
            var sum = (OperationCallExp)compiler.CompileExpression("Sequence{1}->sum()").Expression;
            var wrongSum = new OperationCallExp(sum.Source, false, sum.ReferredOperation, new List<OclExpression> { compiler.CompileExpression("1").Expression });
            CollectionAssert.AreEqual(new[] { "Operation must be called with 0 arguments!" }, Translate(settings, table, wrongSum, "Ocl.Error<OclInteger>()"));
            var result = new VariableExp(new VariableDeclaration("result", table.Library.Integer, null, VariableKind.Result));
            CollectionAssert.AreEqual(new[] { "Result can be used only in postcondition!" }, Translate(settings, table, result, "Ocl.Error<OclInteger>()"));
        }
    }
}
