/*
 * Builds trigger components on fresh objects with GraphTest.Make, feeds them VariableValue inputs
 * or a time-driven GeneratorValue, and checks what each trigger reads back and writes through.
 * Time-based cases step the host with Host.Frame or Host.Frames at fixed deltas, so every expected
 * number follows from those steps. Each test pins one rule: entries counted up to a cap, the
 * fraction of inputs inside, latches forgotten on rewiring, ramps per read, and which output a
 * gate reads or writes while open or closed.
 */
using Elbenia.Components;
using Example;
using Hundred.Elbenia;
using Hundred.Elbenia.Trigger;
using Hundred.Stages;
using static Hundred.Elbenia.GeneratorValue;
using UnityEngine;
using Xunit;

#pragma warning disable 612 // HoldTrigger, SwitchTrigger and ValveTrigger are marked obsolete

namespace Tests
{
    public class TriggerTests : GraphTest
    {
        [Fact]
        public void ValueCounterCountsEachEntryOfATriggerUpToItsCount()
        {
            // With 0.25 s frames the increasing generator reaches 0.75 after three frames, which
            // is past the 0.7 threshold, and wraps to 0.25 after five, which drops the trigger
            // back to 0.
            var generator = Make<GeneratorValue>(("kind", GeneratorKind.Increasing));
            var trigger = Make<ThresholdTrigger>(("input", generator), ("threshold", new Threshold { from = 0.7f }));
            // Count 2 makes each entry worth 0.5: the first entry gives 0.5, the second (frames
            // six to eight) gives 1, and a third entry during the last four frames leaves it
            // capped at 1.
            var counter = Make<ValueCounter>(("input", trigger), ("count", 2));

            Host.Frames(3, 0.25f);
            Assert.Equal(1f, trigger.GetValue());
            Host.Frame(0.25f);
            Assert.Equal(0.5f, counter.GetValue());
            Host.Frame(0.25f);
            Assert.Equal(0f, trigger.GetValue());
            Host.Frames(3, 0.25f);
            Assert.Equal(1f, counter.GetValue());
            Host.Frames(4, 0.25f);
            Assert.Equal(1f, counter.GetValue());
        }

        [Theory]
        [InlineData(false, true, 0.5f, 0.25f)]
        [InlineData(true, true, 0.5f, 0.5f)]
        [InlineData(false, false, 0f, 0f)]
        public void BinaryTriggerGivesTheFractionOfInputsInside(bool remember, bool smooth, float first, float afterOneLeaves)
        {
            // Only 1 and 0.995 count as inside, so two of four inputs give 0.5 in the smooth
            // cases, while the unsmoothed case stays 0 until every input is inside.
            VariableValue[] inputs = { Var(1f), Var(0.995f), Var(0f), Var(0.2f) };
            var trigger = Make<BinaryTrigger>(("values", inputs), ("remember", remember), ("smooth", smooth));

            Near(first, trigger.GetValue());
            // Pulling the first input out drops the plain smooth fraction to 1/4, while remember
            // keeps its earlier latch and holds 0.5.
            inputs[0].SetValue(0.5f);
            Near(afterOneLeaves, trigger.GetValue());
            foreach (VariableValue input in inputs) input.SetValue(1f);
            Assert.Equal(1f, trigger.GetValue());
        }

        [Fact]
        public void BinaryTriggerForgetsItsLatchesWhenItsInputsChange()
        {
            VariableValue a = Var(1f), b = Var(0f);
            var trigger = Make<BinaryTrigger>(("values", new Value[] { a, b }), ("remember", true));
            Near(0.5f, trigger.GetValue());
            a.SetValue(0f);
            // Rewiring to three inputs clears the latch the first input still held, so only the
            // new input counts: 1/3 instead of 2/3.
            ChapterScene.Set(trigger, "values", new Value[] { a, b, Var(1f) });
            Near(1f / 3, trigger.GetValue());
        }

        [Fact]
        public void BundleTriggerGivesOneWhileNoInputIsOutAndWritesThemAll()
        {
            // 0.995 still counts as inside here, so the bundle starts at 1, and moving one input
            // to 0.5 takes it to 0.
            VariableValue[] inputs = { Var(1f), Var(0.995f) };
            var bundle = Make<BundleTrigger>(("inputs", inputs));
            Assert.Equal(1f, bundle.GetValue());
            inputs[1].SetValue(0.5f);
            Assert.Equal(0f, bundle.GetValue());
            bundle.SetValue(1f);
            Assert.All(inputs, input => Assert.Equal(1f, input.GetValue()));
            // A bundle with no inputs has nothing outside, so it reads 1.
            Assert.Equal(1f, Make<BundleTrigger>().GetValue());
        }

        [Theory]
        [InlineData(true, 0f)]
        [InlineData(false, 0.5f)]
        public void DelayTriggerRampsOnEachReadWhileInside(bool resetOnOut, float afterOut)
        {
            VariableValue input = Var(1f);
            var delay = Make<DelayTrigger>(("input", input), ("resetOnOut", resetOnOut));
            // Each read while inside adds the last frame's 0.25 s, giving 0.25 and then 0.5;
            // reading again after a 2 s frame passes 1 and is capped there.
            Host.Frame(0.25f);
            Near(0.25f, delay.GetValue());
            Near(0.5f, delay.GetValue());
            input.SetValue(0f);
            Near(afterOut, delay.GetValue());
            input.SetValue(1f);
            Host.Frame(2f);
            Assert.Equal(1f, delay.GetValue());
        }

        [Theory]
        [InlineData(false, 0.7f, 0f)]
        [InlineData(true, 0f, 0.7f)]
        public void HoldTriggerLatchesOpenUntilItsResetIsInside(bool inverse, float open, float closed)
        {
            // Output starts at 0.7 so an open hold, which passes the output through, can be told
            // apart from a closed one, which reads 0.
            VariableValue input = Var(0f), reset = Var(0f), output = Var(0.7f);
            var hold = Make<HoldTrigger>(("input", input), ("reset", reset), ("output", output), ("inverse", inverse));
            Near(closed, hold.GetValue());
            input.SetValue(1f);
            Near(open, hold.GetValue());
            input.SetValue(0f);
            Near(open, hold.GetValue());
            reset.SetValue(1f);
            Near(closed, hold.GetValue());
            reset.SetValue(0f);
            // After the reset the non-inverse hold is closed and the write leaves its output at 0,
            // while the inverse hold is open and passes 0.4 through.
            hold.SetValue(0.4f);
            Near(inverse ? 0.4f : 0f, output.GetValue());
        }

        [Theory]
        [InlineData(1f, false, true)]
        [InlineData(0f, false, false)]
        [InlineData(0f, true, true)]
        public void SwitchAndValveTriggersReadAndWriteThroughWhileOpen(float input, bool inverse, bool open)
        {
            // Three distinct starting values show which output each read came from and which one a
            // write reached.
            VariableValue a = Var(0.2f), b = Var(0.8f), output = Var(0.6f);
            var choice = Make<SwitchTrigger>(("input", Var(input)), ("inverse", inverse), ("outputA", a), ("outputB", b));
            var valve = Make<ValveTrigger>(("input", Var(input)), ("inverse", inverse), ("output", output));
            Host.Frame();
            Near(open ? 0.2f : 0.8f, choice.GetValue());
            Near(open ? 0.6f : 0f, valve.GetValue());

            choice.SetValue(0.5f);
            valve.SetValue(0.3f);
            // Open, the switch writes outputA and leaves B at 0.8; closed, it writes B and leaves
            // A at 0.2, and a closed valve sets its output to 0.
            Near(open ? 0.5f : 0.2f, a.GetValue());
            Near(open ? 0.8f : 0.5f, b.GetValue());
            Near(open ? 0.3f : 0f, output.GetValue());
        }
    }
}
