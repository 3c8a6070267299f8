/*
 * Tests a walking character's movement, animation and facing driven by A/D keys, and checks a
 * state machine's transition rules.
 */
using Faces;
using Faces.StateMachine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WalkerTests : GraphTest
    {
        private static SkeletonAnimation Walker()
        {
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.SetAnimation("walk", 1f);
            data.SetAnimation("idle", 1f);
            var go = new GameObject("Walker");
            go.SetActive(false);
            var skeleton = go.AddComponent<SkeletonAnimation>();
            skeleton.skeletonDataAsset = data;
            go.AddComponent<WalkerSkin>();
            go.AddComponent<Walker>();
            go.SetActive(true);
            return skeleton;
        }

        [Theory]
        [InlineData("D", 3f, "walk", 1f)]
        [InlineData("A", -3f, "walk", -1f)]
        [InlineData("AD", 3f, "walk", 1f)]
        [InlineData("", 0f, "idle", 1f)]
        public void WalkerMovesWithItsKeysAndDrivesItsSkin(string keys, float x, string animation, float facing)
        {
            SkeletonAnimation walker = Walker();
            // Any character other than 'A' presses D; with both held, the expected results match D
            // alone.
            foreach (char key in keys) Input.SetKey(key == 'A' ? KeyCode.A : KeyCode.D, true);
            Host.Run(1f);
            Near(x, walker.transform.position.x, 1e-3f);
            Assert.Equal(animation, walker.AnimationName);
            Assert.Equal(facing, walker.skeleton.ScaleX);
        }

        [Fact]
        public void MachineTakesTheFirstPassingTransitionOneStepACall()
        {
            State idle = new State("idle"), walk = new State("walk"), run = new State("run");
            bool moving = false;
            // run's first transition never passes, so reaching walk when moving shows order
            // decides, even though run's later transition also passes.
            idle.Transitions = new[] { new Transition(run, () => false), new Transition(walk, () => moving), new Transition(run, () => moving) };
            walk.Transitions = new[] { new Transition(run, () => true) };
            run.Transitions = new Transition[0];
            var machine = new Machine { Current = idle };

            machine.Execute();
            Assert.Same(idle, machine.Current);
            moving = true;
            // Only one step is taken: walk's always-true transition waits for the next call.
            machine.Execute();
            Assert.Same(walk, machine.Current);
            machine.Execute();
            // run has no transitions, so this call leaves it in run.
            machine.Execute();
            Assert.Same(run, machine.Current);
        }
    }
}
