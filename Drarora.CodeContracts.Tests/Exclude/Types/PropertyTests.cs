/*
 * Checks how attributes and association ends of a test schema become C# properties. Each test
 * builds a schema through TestProject and may set TranslationSettings. It then compares the
 * generated source with expected text, either as one file or as several named files. The settings
 * switch between automatic properties and explicit backing fields, and can turn on multiplicity
 * invariants. The element kind (class, interface or data type) and the static and abstract flags
 * change the shape of the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Drarora.CodeContracts;
using Drarora.Model;
using Drarora.Model.PIM;
using Drarora.CodeContracts.Types;
using Drarora.CodeContracts.Translation;

namespace Drarora.Tests.CodeContracts.Types
{
  [TestFixture]
  class PropertyTests
  {
    [Test]
    public void AssociationTest()
    {
      TestProject s = new TestProject();
      PIMClass a, b;
      a = s.AddClass("A");
      b = s.AddClass("B");
      // Each association end becomes a property on the class at the other end, so A gets atob of
      // type B and B gets btoa of type A. No settings are passed, and both expected properties use
      // private backing fields.
      s.AddAssociation(a, b, "btoa", "atob");
      SourceFile[] sourceFiles = new SourceFile[]
      {
        TestUtils.SourceFile("A.cs", "public class A { private B atob; public virtual B Atob { get { return this.atob; } set { this.atob = value; } } }"),
        TestUtils.SourceFile("B.cs", "public class B { private A btoa; public virtual A Btoa { get { return this.btoa; } set { this.btoa = value; } } }")
      };
      TestUtils.TestFilesTranslation(s.Schema, sourceFiles);
    }

    [Test]
    public void PropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = false };
      TestProject s = new TestProject();
      var a = s.AddClass("A");
      s.AddAttribute(a, "attr", s.Integer);
      // With AutomaticProperties off, the attribute yields a private field that keeps the
      // lower-case name and a virtual property whose name starts in upper case.
      TestUtils.TestSingleFileTranslation(s.Schema, "public class A { private int attr; public virtual int Attr { get { return this.attr; } set { this.attr = value; } } }", settings);
    }

    [Test]
    public void AutomaticPropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = true};
      TestProject s = new TestProject();
      var a = s.AddClass("A");
      s.AddAttribute(a, "attr", s.Integer);
      TestUtils.TestSingleFileTranslation(s.Schema, "public class A { public virtual int Attr { get; set; } }", settings);
    }

    [Test]
    public void StaticPropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = false };
      TestProject s = new TestProject();
      var a = s.AddClass("A");
      var i1 = s.AddAttribute(a, "attr", s.Integer);
      // A static attribute drops virtual and reaches its field through the class name, A.attr,
      // instead of through this.
      i1.IsStatic = true;
      TestUtils.TestSingleFileTranslation(s.Schema, "public class A { private static int attr; public static int Attr { get { return A.attr; } set { A.attr = value; } } }", settings);
    }

    [Test]
    public void InterfacePropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = false };
      TestProject s = new TestProject();
      var a = s.AddInterface("A");
      s.AddAttribute(a, "attr", s.Integer);
      // In an interface only a getter is declared, and it has no access modifier.
      TestUtils.TestSingleFileTranslation(s.Schema, "public interface A { int Attr { get; } }", settings);
    }

    [Test]
    public void AutomaticDataTypePropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = true };
      TestProject s = new TestProject();
      var dt = s.AddDataType("A");
      var i2 = s.AddAttribute(dt, "attr", s.Integer);
      // A data type becomes a struct with a private setter and a constructor that takes each
      // attribute. The constructor chains to this() so the struct is fully assigned before its
      // property is set.
      TestUtils.TestSingleFileTranslation(s.Schema, "public struct A { public int Attr { get; private set; } public A(int attr): this() { this.Attr = attr; } }", settings);
    }

    [Test]
    public void DataTypePropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = false };
      TestProject s = new TestProject();
      var dt = s.AddDataType("A");
      var i2 = s.AddAttribute(dt, "attr", s.Integer);
      // Without automatic properties, the struct field is readonly and the property has only a
      // getter.
      TestUtils.TestSingleFileTranslation(s.Schema, "public struct A { private readonly int attr; public int Attr { get { return this.attr; } } public A(int attr): this() { this.attr = attr; } }", settings);
    }

    [Test]
    public void MultiplicityTest()
    {
      TranslationSettings settings = new TranslationSettings() { MultiplicityConstraints = true, AutomaticProperties = true };
      TestProject s = new TestProject();
      var a = s.AddClass("A");
      s.AddAttribute(a, "lower", s.Integer, 5, UnlimitedInt.Infinity);
      s.AddAttribute(a, "upper", s.Integer, 0, 7);
      s.AddAttribute(a, "both", s.Integer, 9, 10);
      // Bounded attributes become IEnumerable<int> properties, and each invariant checks for null
      // first. Only constraining bounds are checked: lower 5 with an infinite upper gives Count()
      // >= 5, lower 0 with upper 7 gives only Count() <= 7, and 9..10 gives both checks.
      TestUtils.TestSingleFileTranslation(s.Schema, "public class A { public virtual IEnumerable<int> Lower { get; set; } public virtual IEnumerable<int> Upper { get; set; } public virtual IEnumerable<int> Both { get; set; } [ContractInvariantMethod] private void Invariants() { Contract.Invariant(this.Lower != null && this.Lower.Count() >= 5); Contract.Invariant(this.Upper != null && this.Upper.Count() <= 7); Contract.Invariant(this.Both != null && this.Both.Count() >= 9 && this.Both.Count() <= 10); } }", settings);
    }

    [Test]
    public void AbstractOverridePropertyTest()
    {
      TranslationSettings settings = new TranslationSettings() { AutomaticProperties = true};
      TestProject s = new TestProject();
      var pc = s.AddClass("A");
      pc.Abstract = true;
      var c = s.AddClass("B");
      // A is the general class and B derives from it, so B's attributes with the same names are
      // emitted as overrides.
      s.AddGeneralization(pc, c);
      var a = s.AddAttribute(pc, "abstr", s.Integer);
      a.Abstract = true;
      a = s.AddAttribute(c, "abstr", s.Integer);
      a = s.AddAttribute(pc, "virt", s.Integer);
      a = s.AddAttribute(c, "virt", s.Integer);
      SourceFile[] sourceFiles = new SourceFile[]
      {
        TestUtils.SourceFile("A.cs", "public abstract class A { public abstract int Abstr { get; } public virtual int Virt { get; set; } }"),
        TestUtils.SourceFile("B.cs", "public class B : A { public override int Abstr { get { throw new NotImplementedException(); } } public override int Virt { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } } }")
      };
      // The abstract attribute becomes a getter-only abstract property, and B's overrides are
      // stubs that throw NotImplementedException.
      TestUtils.TestFilesTranslation(s.Schema, sourceFiles, settings);
    }

  }
}
