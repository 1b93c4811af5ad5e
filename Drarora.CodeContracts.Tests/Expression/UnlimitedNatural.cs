/*
 * Checks that the OCL unlimited value * translates to Ocl.Unlimited, both as an operand of + and
 * as the receiver and argument of min.
 */
using NUnit.Framework;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Translation;

namespace Drarora.Tests.CodeContracts.Expression
{
  [TestFixture]
  public class UnlimitedNatural: ExpressionTest
  {
    [Test]
    public void UnlimitedTest()
    {
      TranslationSettings s = new TranslationSettings();
      Translate(s, "1 + *", "Ocl.Integer(1) + Ocl.Unlimited");
      Translate(s, "*.min(*)", "Ocl.Unlimited.Min(Ocl.Unlimited)");
    }
  }
}
