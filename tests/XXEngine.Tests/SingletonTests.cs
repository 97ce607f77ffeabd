/*
 * Tests the two singleton bases. The plain C# one always returns the same instance. The component
 * one returns an instance already placed in the scene, or creates a GameObject named after its
 * type and registers it in UnitySingleBuffer, whose Clear destroys what it holds.
 */
using UnityEngine;
using Xunit;

namespace XXEngine.Tests
{
    public class Counter
    {
    }

    public class OneSingleton : UnitySingleton<OneSingleton>
    {
    }

    public class SingletonTests
    {
        [Fact]
        public void CSharperSingletonHasOneInstance()
        {
            Assert.Same(CSharperSingleton<Counter>.Instance, CSharperSingleton<Counter>.Instance);
        }

        [Fact]
        public void UnitySingletonIsFoundOrCreatedAndClearedByTheBuffer()
        {
            var first = OneSingleton.Instance;
            Assert.Equal("OneSingleton", first.name);
            Assert.Same(first, OneSingleton.Instance);
            Assert.Contains(first, UnitySingleBuffer.SingleBuffer);

            UnitySingleBuffer.Clear();
            Engine.Step();
            // first == null uses the engine's check for destroyed objects. It becomes true once
            // the destruction started by Clear takes effect in the step.
            Assert.True(first == null);
            Assert.Empty(UnitySingleBuffer.SingleBuffer);

            var placed = new GameObject("placed").AddComponent<OneSingleton>();
            Assert.Same(placed, OneSingleton.Instance);
            // Cleared again so that later tests do not find this instance.
            UnitySingleBuffer.Clear();
            Engine.Step();
        }
    }
}
