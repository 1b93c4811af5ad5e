/*
 * Checks how OCL boolean operators translate to calls on Ocl, both with and without the
 * BooleanCatch setting.
 */
using System;
using NUnit.Framework;
using Drarora.SupportingClasses;
using Drarora.Model.PIM;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Translation;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class Boolean: ExpressionTest
    {
        [Test]
        public void SimpleTest()
        {
            TranslationSettings s = new TranslationSettings() { BooleanCatch = false};
            Translate(s, "true and false", "Ocl.And(Ocl.True, Ocl.False)");
        }

        [Test]
        public void BooleanTest()
        {
            TranslationSettings s = new TranslationSettings();
            s.BooleanCatch = false;
            Translate(s, "true or not true", "Ocl.Or(Ocl.True, Ocl.Not(Ocl.True))");
            // Parentheses in the OCL source only shape how the calls nest; none of them survive in
            // the output.
            Translate(s, "(true or false) and (false implies (true xor false))", "Ocl.And(Ocl.Or(Ocl.True, Ocl.False), Ocl.Implies(Ocl.False, Ocl.Xor(Ocl.True, Ocl.False)))");
        }

        [Test]
        public void BooleanLambdaTest()
        {
            TranslationSettings s = new TranslationSettings();
            s.BooleanCatch = true;
            // With BooleanCatch on, each operand of Or, And and Implies is wrapped in a
            // parameterless lambda, so it is evaluated only when the callee invokes it. The
            // operand of Not and the operands of Xor stay plain values, as the second case shows.
            Translate(s, "true or not true", "Ocl.Or(() => Ocl.True, () => Ocl.Not(Ocl.True))");
            Translate(s, "(true or false) and (false implies (true xor false))", "Ocl.And(() => Ocl.Or(() => Ocl.True, () => Ocl.False), () => Ocl.Implies(() => Ocl.False, () => Ocl.Xor(Ocl.True, Ocl.False)))");
        }
    }
}
