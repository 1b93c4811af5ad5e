/*
 * Checks that an enumeration with the literals A, B and C, added to a test schema, is translated
 * into a single C# file holding a matching public enum, including a trailing comma after the last
 * literal.
 */
using NUnit.Framework;
using Drarora.CodeContracts;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation;
using Drarora.CodeContracts.Types;
using Drarora.Model;
using Drarora.Model.PIM;

namespace Drarora.Tests.CodeContracts.Types
{
  [TestFixture]
  public class EnumTests
  {
      [Test]
      public void EnumTest()
      {
        TestProject s = new TestProject();
        var e = s.AddEnumeration("E");
        s.AddEnumerationLiteral(e, "A");
        s.AddEnumerationLiteral(e, "B");
        s.AddEnumerationLiteral(e, "C");
        TestUtils.TestSingleFileTranslation(s.Schema, "public enum E { A, B, C, }");
      }
  }
}
