/*
 * Checks the C# produced for OCL Integer expressions. Literals are wrapped in Ocl.Integer and
 * arithmetic stays as C# operators. Named operations such as div, mod, abs, max, min and toString
 * become method calls.
 */
using System.Linq;
using NUnit.Framework;
using Drarora.SupportingClasses;
using Drarora.Model.PIM;
using Drarora.CodeContracts;

namespace Drarora.Tests.CodeContracts.Expression
{
    [TestFixture]
    public class Integer: ExpressionTest
    {
        [Test]
        public void BinaryOperatorTest()
        {
            Translate(settings, "1 + 1", "Ocl.Integer(1) + Ocl.Integer(1)");
            // Parentheses that C# precedence makes redundant are dropped, as with (2 * 3), while
            // those in 2 * (3 + 8) below are kept. The div and mod operations become Div and Mod
            // calls, but / stays an operator.
            Translate(settings, "(2 * 3) + ((8).div(9)) - ((150).mod(16))", "Ocl.Integer(2) * Ocl.Integer(3) + Ocl.Integer(8).Div(Ocl.Integer(9)) - Ocl.Integer(150).Mod(Ocl.Integer(16))");
            Translate(settings, "2/3", "Ocl.Integer(2) / Ocl.Integer(3)");
            Translate(settings, "2 * (3 + 8)", "Ocl.Integer(2) * (Ocl.Integer(3) + Ocl.Integer(8))");
        }

        [Test]
        public void UnaryOperatorTest()
        {
            // The negated literal is parenthesised so that Abs applies to the negation, not to the
            // literal alone.
            Translate(settings, "(-3).abs()", "(-Ocl.Integer(3)).Abs()");
        }

        [Test]
        public void MinMaxTest()
        {
            Translate(settings, "(100).max(200)", "Ocl.Integer(100).Max(Ocl.Integer(200))");
            Translate(settings, "(100).min(200)", "Ocl.Integer(100).Min(Ocl.Integer(200))");
        }

        [Test]
        public void ConversionTest()
        {
            Translate(settings, "(100).toString()", "Ocl.Integer(100).ToOclString()");
        }
    }
}
