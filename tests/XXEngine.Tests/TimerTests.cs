/*
 * Tests the GameObject timer extensions: a countdown that reports each second and removes its
 * STimer at zero, repeating and one-shot calls, time formatting and elapsed time, and the
 * singleton that creates timer objects under itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace XXEngine.Tests
{
    public class TimerTests
    {
        [Fact]
        public void CountdownCallsBackEachIntervalAndClearsItselfAtZero()
        {
            var go = new GameObject("countdown");
            var got = new List<float>();

            go.StartTimer(3, t => got.Add(t));
            // The first value, 3, is reported at once when the timer starts; each 1-second step
            // then lowers it by one.
            Assert.Equal(new[] { 3f }, got);
            Engine.Step(1, 1f);
            Assert.Equal(new[] { 3f, 2f }, got);
            Engine.Step(3, 1f);

            Assert.Equal(new[] { 3f, 2f, 1f, 0f }, got);
            Assert.Null(go.GetComponent<STimer>());
            Object.Destroy(go);
            Engine.Step();
        }

        [Fact]
        public void RepeatingAndOneShotCallsFireOnTime()
        {
            var go = new GameObject("invokes");
            int repeats = 0, once = 0;

            var repeating = go.InvokeRepeating(1f, 0.5f, () => repeats++);
            var oneShot = go.Invoke(1f, () => once++);
            Engine.Step(3, 0.25f);
            Assert.Equal((0, 0), (repeats, once));
            Engine.Step(1, 0.25f);
            // Both start after 1 second, reached on the fourth 0.25 step. The repeat then fires
            // every 0.5 seconds, at 1.5 and 2.0, giving 3 after eight steps. The one-shot fires
            // once and is then destroyed.
            Assert.Equal((1, 1), (repeats, once));
            Engine.Step(4, 0.25f);
            Assert.Equal((3, 1), (repeats, once));
            Assert.True(oneShot == null);

            // Clear stops the repeat, so four more steps leave it at 3.
            repeating.Clear();
            Engine.Step(4, 0.25f);
            Assert.Equal(3, repeats);
            Object.Destroy(go);
            Engine.Step();
        }

        [Fact]
        public void FormatAndElapsedTime()
        {
            // 3723500 milliseconds is 3600 + 120 + 3.5 seconds, shown as 1 hour, 2 minutes and 3.5
            // seconds.
            Assert.Equal("1时 2分 3.5秒", STimer.Format(3723500));
            // A 20 ms sleep must measure at least 19, which leaves a millisecond for clock
            // rounding.
            Assert.True(STimer.GetElapsedTime(() => System.Threading.Thread.Sleep(20)) >= 19);
        }

        [Fact]
        public void TimerSingleMakesANamedTimerUnderItself()
        {
            var timer = STimerSingle.Instance.CreateTimer(new GameObject("owner"));

            Assert.Equal("owner", timer.name);
            // The timer object is named after the owner passed in and is placed under the
            // singleton.
            Assert.Same(STimerSingle.Instance.transform, timer.transform.parent);
        }
    }
}
