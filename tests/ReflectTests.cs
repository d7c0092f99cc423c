/*
 * Tests the reflection helpers. CopyFrom assigns one object's property values to another object's
 * properties by declaration order, not by name. ShowDialogInTab finds a type by name in an
 * assembly and calls its ShowDialogInTab method, and each failure appears as a message box.
 */
using System;
using System.Reflection;
using DORLANIA.Reflect;
using Xunit;

namespace DORLANIA.Tests
{
    public class ReflectTests
    {
        public class Target
        {
            public int Number { get; set; }
            public string Name { get; set; }
        }

        public class Source
        {
            public int Count { get; set; }
            public string Label { get; set; }
        }

        public class Tab
        {
            public static int Calls;

            void ShowDialogInTab()
            {
                Calls++;
            }
        }

        public class Broken
        {
            public void ShowDialogInTab()
            {
                throw new InvalidOperationException("broken inside");
            }
        }

        [Fact]
        public void CopyFromSetsTargetValuesOnSourceByPosition()
        {
            Source source = new Source();
            // Number and Name land on Count and Label only because they are declared in the same
            // order.
            object result = CommonReflect.CopyFrom(new Target { Number = 7, Name = "seven" }, source);
            Assert.Same(source, result);
            Assert.Equal(7, source.Count);
            Assert.Equal("seven", source.Label);

            // Tab has no public properties, so the source is returned unchanged.
            Assert.Same(source, CommonReflect.CopyFrom(new Tab(), source));
            Assert.Equal(7, source.Count);
        }

        [Fact]
        public void ShowDialogInTabCallsTheNamedTypeOrShowsWhyNot()
        {
            Assembly assembly = typeof(ReflectTests).Assembly;
            using (DialogAnswers dialogs = new DialogAnswers("", ""))
            {
                // A nested type is named with "+", and the namespace is passed separately; the
                // private method still runs, as Calls shows.
                CommonReflect.ShowDialogInTab(assembly, "ReflectTests+Tab", "DORLANIA.Tests");
                Assert.Equal(1, Tab.Calls);
                CommonReflect.ShowDialogInTab(assembly, "Missing", "DORLANIA.Tests");
                CommonReflect.ShowDialogInTab(assembly, "ReflectTests+Broken", "DORLANIA.Tests");
                // An unknown type shows "Invalid type", and a method that throws shows its own
                // message.
                Assert.Equal(new[] { "Invalid type", "broken inside" }, dialogs.Shown);
            }
        }
    }
}
