/*
 * Checks that StateMachine finds handlers by naming convention. These are methods named after a
 * state for enter, exit, update, transition and engine messages, AnyState methods that run for
 * every state, and a Default exit used when a state has none. An IEnumerator enter handler runs as
 * a coroutine across frames. PhaseMachine records each handler call in calls, so the test can
 * compare exact order after each step. Next is checked to cycle enum values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using quarefen.statemachine;
using quarefen.tools;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public enum Phase { Idle, Run }

    public class PhaseMachine : StateMachine<Phase>
    {
        public readonly List<string> calls = new List<string>();
        public void Go(Phase p) { SetState(p); }
        void Idle_EnterState() { calls.Add("Idle_Enter"); }
        void Idle_ExitState() { calls.Add("Idle_Exit"); }
        void Idle_Run_Transition() { calls.Add("Idle_Run_Transition"); }
        IEnumerator Run_EnterState() { calls.Add("Run_Enter"); yield return null; calls.Add("Run_Enter_next_frame"); }
        void Run_Update() { calls.Add("Run_Update"); }
        void AnyState_Update() { calls.Add("Any_Update"); }
        void AnyState_EnterState() { calls.Add("Any_Enter"); }
        void Default_ExitState() { calls.Add("Default_Exit"); }
        void Run_OnCollisionStay(Collision c) { calls.Add("Run_Stay"); }
        void AnyState_OnCollisionStay(Collision c) { calls.Add("Any_Stay"); }
    }

    public class StateMachineTests : EngineTest
    {
        [Fact]
        public void Handlers_are_found_by_name_and_run_in_order()
        {
            var machine = new GameObject("machine").AddComponent<PhaseMachine>();
            var changes = new List<string>();
            machine.OnStateChange += (from, to) => changes.Add(from + ">" + to);

            machine.Go(Phase.Idle);
            // The first state has no previous state, so only enter handlers run and no change
            // event fires.
            Assert.Equal(new[] { "Idle_Enter", "Any_Enter" }, machine.calls);

            machine.calls.Clear();
            machine.Go(Phase.Run);
            // Leaving Idle runs its exit, then the Idle-to-Run transition, then Run's enter, and
            // the AnyState enter last.
            Assert.Equal(new[] { "Idle_Exit", "Idle_Run_Transition", "Run_Enter", "Any_Enter" }, machine.calls);

            machine.calls.Clear();
            FrameLoop.Step();
            // One frame runs the AnyState update before the state's own update, and the enter
            // coroutine resumes after its yield.
            Assert.Equal(new[] { "Any_Update", "Run_Update", "Run_Enter_next_frame" }, machine.calls);

            machine.calls.Clear();
            machine.SendMessage("OnCollisionStay", new Collision());
            // Engine messages are routed too, with AnyState first.
            Assert.Equal(new[] { "Any_Stay", "Run_Stay" }, machine.calls);

            machine.calls.Clear();
            machine.Go(Phase.Idle);
            machine.Go(Phase.Idle);
            // Run has no exit handler, so Default_Exit runs; the repeated Go(Idle) fires nothing
            // and raises no change event.
            Assert.Equal(new[] { "Default_Exit", "Idle_Enter", "Any_Enter" }, machine.calls);
            Assert.Equal(new[] { "Idle>Run", "Run>Idle" }, changes);
            Assert.Equal(Phase.Run, machine.PreviousState);
        }

        [Fact]
        public void Next_wraps_to_the_first_value()
        {
            Assert.Equal(Phase.Run, Phase.Idle.Next());
            Assert.Equal(Phase.Idle, Phase.Run.Next());
            // An int is not an enum, so it is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => 3.Next());
        }
    }
}
