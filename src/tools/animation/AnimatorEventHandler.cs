/*
 * Links every AnimatorEvent behaviour on this object's Animator to lists of subscribers, keyed by
 * the state's short name hash. Each handler runs the subscribers registered for the hash it
 * receives, in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.tools.animation {
	[RequireComponent(typeof(Animator))]
	public class AnimatorEventHandler : MonoBehaviour {

		/// <summary>
		/// Keys must match stateInfo.shortNameHash, the value the behaviours send. Subscribing
		/// under any other number never fires.
		/// </summary>
		private Dictionary<int, List<Action<float>>> updateStateEvents = new Dictionary<int, List<Action<float>>> ();
		private Dictionary<int, List<Action>> enterStateEvents = new Dictionary<int, List<Action>> ();
		private Dictionary<int, List<Action>> endStateEvents = new Dictionary<int, List<Action>> ();
		private Dictionary<int, List<Action>> exitStateEvents = new Dictionary<int, List<Action>> ();

        /// <summary>
        /// Wiring runs on every enable, so it also picks up behaviours after the component is
        /// re-enabled.
        /// </summary>
        private void OnEnable(){
            SetupAnimatorEvents();
        }

		private void SetupAnimatorEvents ()
		{
			AnimatorEvent[] events = GetComponent<Animator> ().GetBehaviours<AnimatorEvent> ();
			foreach (AnimatorEvent ae in events) {
				// Plain assignment replaces any delegate already on the behaviour, so only one
				// handler receives that behaviour's events.
				ae.StateEnterEvent = HandleEnterState;
				ae.StateUpdateEvent = HandleStateUpdate;
				ae.StateExitEvent = HandleExitState;
				ae.StateEndEvent = HandleEndState;
			}
		}

		private void HandleEndState (int state)
		{
			// A state that no one has subscribed to is ignored.
			if (!endStateEvents.ContainsKey (state)) {
				return;
			}
			endStateEvents [state].ForEach ((a) => {
				a ();
			});
		}

		private void HandleExitState (int state)
		{
			if (!exitStateEvents.ContainsKey (state)) {
				return;
			}
			exitStateEvents [state].ForEach ((a) => {
				a ();
			});
		}

		private void HandleStateUpdate (int state, float update)
		{
			if (!updateStateEvents.ContainsKey (state)) {
				return;
			}
			updateStateEvents [state].ForEach ((a) => {
				a (update);
			});
		}

		private void HandleEnterState (int state)
		{
			if (!enterStateEvents.ContainsKey (state)) {
				return;
			}
			enterStateEvents [state].ForEach ((a) => {
				a ();
			});
		}

		public void SubscribeEndState (int state, Action endState)
		{
			if (!endStateEvents.ContainsKey (state)) {
				endStateEvents [state] = new List<Action> ();
			}
			// Duplicates are allowed: the same action added twice runs twice per event and needs
			// two unsubscribes.
			endStateEvents [state].Add (endState);
		}

		public void UnsubscribeEndState (int state, Action endState)
		{
			if (!endStateEvents.ContainsKey (state)) {
				return;
			}
			// Remove drops only the first matching delegate and does nothing if it is absent. An
			// emptied list stays in the dictionary.
			endStateEvents [state].Remove (endState);
		}

		public void SubscribeEnterState (int state, Action enterState)
		{
			if (!enterStateEvents.ContainsKey (state)) {
				enterStateEvents [state] = new List<Action> ();
			}
			enterStateEvents [state].Add (enterState);
		}

		public void UnsubscribeEnterState (int state, Action enterState)
		{
			if (!enterStateEvents.ContainsKey (state)) {
				return;
			}
			enterStateEvents [state].Remove (enterState);
		}

		public void SubscribeExitState (int state, Action exitState)
		{
			if (!exitStateEvents.ContainsKey (state)) {
				exitStateEvents [state] = new List<Action> ();
			}
			exitStateEvents [state].Add (exitState);
		}

		public void UnsubscribeExitState (int state, Action exitState)
		{
			if (!exitStateEvents.ContainsKey (state)) {
				return;
			}
			exitStateEvents [state].Remove (exitState);
		}

		public void SubscribeStateUpdate (int state, Action<float> stateUpdate)
		{
			if (!updateStateEvents.ContainsKey (state)) {
				updateStateEvents [state] = new List<Action<float>> ();
			}
			updateStateEvents [state].Add (stateUpdate);
		}

		public void UnsubscribeStateUpdate (int state, Action<float> stateUpdate)
		{
			if (!updateStateEvents.ContainsKey (state)) {
				return;
			}
			updateStateEvents [state].Remove (stateUpdate);
		}
	}
}
