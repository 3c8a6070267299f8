/*
 * Scene-free tests for ElbeniaValue, the two Threshold classes and Memory with TestValue.
 * ElbeniaValue maps a 0–1 fraction onto a range whose minimum is 10 in every row. Both Threshold
 * types, from Calnevia.Core and Elbenia.Components, run through one shared test body. Each test
 * builds its object directly and checks it against the InlineData rows.
 */
using System.Collections.Generic;
using Calnevia;
using Calnevia.Core;
using Elbenia;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ElbeniaTests : GraphTest
    {
        /// <summary>
        /// Row one clamps 1.4 to 1, so Real is 10 + 1 × (20 − 10) = 20, and setting Real to 25
        /// clamps back to 1. Row two clamps −0.2 to 0, and Real 15 maps to (15 − 10) / (20 − 10) =
        /// 0.5. In row four the minimum equals the maximum, and Value is expected to stay 0.5.
        /// </summary>
        [Theory]
        [InlineData(1.4f, 20f, 1f, 20f, 25f, 1f)]
        [InlineData(-0.2f, 20f, 0f, 10f, 15f, 0.5f)]
        [InlineData(0.25f, 20f, 0.25f, 12.5f, 5f, 0f)]
        [InlineData(0.5f, 10f, 0.5f, 10f, 10.005f, 0.5f)]
        public void ElbeniaValueHoldsAFractionOfItsRange(float value, float max, float normalized, float real, float setReal, float after)
        {
            var elbenia = new ElbeniaValue(value, 10, max);
            Assert.Equal(normalized, elbenia.Value);
            Near(real, elbenia.Real);
            elbenia.Real = setReal;
            Near(after, elbenia.Value);
        }

        /// <summary>
        /// Returning dynamic lets one test body set from, to and including and call In, Out,
        /// Between and Epsilon on either Threshold type, bound by name at run time.
        /// </summary>
        private static dynamic NewThreshold(bool calnevia) => calnevia ? (dynamic)new Calnevia.Core.Threshold() : new Elbenia.Components.Threshold();

        /// <summary>
        /// The bounds are 0.25–0.75. With including true, In holds inside them, and 0.25 itself
        /// counts. With including false the result flips, so 0.8 is In and 0.5 is not. Out is
        /// always expected to be the opposite of In.
        /// </summary>
        [Theory]
        [InlineData(false, true, 0.5f, true)]
        [InlineData(false, true, 0.8f, false)]
        [InlineData(false, false, 0.8f, true)]
        [InlineData(true, true, 0.25f, true)]
        [InlineData(true, false, 0.5f, false)]
        public void ThresholdIsInBetweenItsBoundsOrOutsideWithoutIncluding(bool calnevia, bool including, float value, bool inside)
        {
            dynamic threshold = NewThreshold(calnevia);
            threshold.from = 0.25f;
            threshold.to = 0.75f;
            threshold.including = including;
            Assert.Equal(inside, threshold.In(value));
            Assert.Equal(!inside, threshold.Out(value));
        }

        /// <summary>
        /// The curve halves its input, so In(1) reads 0.5 and passes, while Between works on the
        /// raw value and rejects 1. In(0.3) reads 0.15 and fails. The width to − from is 0.5, which
        /// Epsilon accepts and which 0.6 exceeds.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ThresholdReadsThroughItsCurveAndEpsilonIsItsWidth(bool calnevia)
        {
            dynamic threshold = NewThreshold(calnevia);
            threshold.from = 0.25f;
            threshold.to = 0.75f;
            threshold.curve = AnimationCurve.Linear(0, 0, 1, 0.5f);
            Assert.True(threshold.In(1f));
            Assert.False(threshold.Between(1f));
            Assert.False(threshold.In(0.3f));
            Assert.True(threshold.Between(0.3f));
            Assert.True(threshold.Epsilon(0.5f));
            Assert.False(threshold.Epsilon(0.6f));
        }

        [Fact]
        public void MemoryKeepsNamedValuesAndTestValueReadsZero()
        {
            var memory = new GameObject("Memory").AddComponent<Memory>();
            // Get on an absent name throws KeyNotFoundException, and a second Set on the same name
            // overwrites the first.
            Assert.False(memory.Has("door"));
            Assert.Throws<KeyNotFoundException>(() => memory.Get("door"));
            memory.Set("door", 0.5f);
            memory.Set("door", 1f);
            Assert.True(memory.Has("door"));
            Assert.Equal(1f, memory.Get("door"));

            var test = new TestValue();
            test.Set(0.7f);
            Assert.Equal(0f, test.Get());
        }
    }
}
