/*
 * Tests two reflection helpers of GenericsHelper. Supports picks, out of the interfaces a type
 * implements, the closed form of an open generic interface that has the given type argument.
 * IsAssignableFrom compares generic type arguments and not just the generic definitions.
 */
using System;
using System.Collections.Generic;
using AttachedServicesLib;
using Xunit;

namespace XamlEditor.Tests
{
    public class GenericsHelperTests
    {
        // Stands for a provider of two services, like HingeJointGizmo with IProviderService<IGizmo> and <IInfoPanel>.
        private class TwoComparables : IComparable<int>, IComparable<string>
        {
            /// <summary>
            /// Both methods return 0, since only the interfaces implemented matter to these tests.
            /// </summary>
            public int CompareTo(int other) { return 0; }
            public int CompareTo(string other) { return 0; }
        }

        [Fact]
        public void Supports_FindsTheInterfaceWhoseArgumentsFit()
        {
            // The open definition is implemented twice, so the argument type alone decides which
            // closed interface comes back.
            Assert.Equal(typeof(IComparable<string>), GenericsHelper.Supports(typeof(TwoComparables), typeof(IComparable<>), typeof(string)));
            Assert.Equal(typeof(IComparable<int>), GenericsHelper.Supports(typeof(TwoComparables), typeof(IComparable<>), typeof(int)));
            // No implemented closing takes double, so the result is null.
            Assert.Null(GenericsHelper.Supports(typeof(TwoComparables), typeof(IComparable<>), typeof(double)));
        }

        [Fact]
        public void IsAssignableFrom_ChecksTheGenericArguments()
        {
            // Both types use the IEnumerable definition, yet int against string fails, so the
            // check reaches the type arguments.
            Assert.False(GenericsHelper.IsAssignableFrom(typeof(IEnumerable<int>), typeof(List<string>)));
            Assert.True(GenericsHelper.IsAssignableFrom(typeof(IEnumerable<string>), typeof(List<string>)));
        }
    }
}
