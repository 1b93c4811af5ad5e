/*
 * Checks the CSharpHelpers name conversions. LowerCaseName and UpperCaseName change only the case
 * of the first letter, and names containing dashes or spaces are joined into camel case.
 */
using NUnit.Framework;
using Drarora.CodeContracts.Code;

namespace Drarora.Tests.CodeContracts
{
    [TestFixture]
    public class Naming
    {
        [Test]
        public void LowerCaseNameTest()
        {
            Assert.AreEqual("lowerCaseName", CSharpHelpers.LowerCaseName("lowerCaseName"));
            Assert.AreEqual("upperCaseName", CSharpHelpers.LowerCaseName("UpperCaseName"));
        }

        [Test]
        public void UpperCaseNameTest()
        {
            Assert.AreEqual("LowerCaseName", CSharpHelpers.UpperCaseName("lowerCaseName"));
            Assert.AreEqual("UpperCaseName", CSharpHelpers.UpperCaseName("UpperCaseName"));
        }

        [Test]
        public void InvalidCharsTest()
        {
            // Each separator is removed and the letter after it is capitalised, so
            // dash-separated-name gives dashSeparatedName or DashSeparatedName.
            Assert.AreEqual("dashSeparatedName", CSharpHelpers.LowerCaseName("dash-separated-name"));
            Assert.AreEqual("DashSeparatedName", CSharpHelpers.UpperCaseName("dash-separated-name"));
            Assert.AreEqual("spaceSeparatedName", CSharpHelpers.LowerCaseName("space separated name"));
            Assert.AreEqual("SpaceSeparatedName", CSharpHelpers.UpperCaseName("space separated name"));
        }
    }
}
