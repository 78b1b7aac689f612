/*
 * Relays a state's enter, per-frame update, end and exit to delegate fields, each given the
 * state's short name hash. Update also passes the normalized time.
 */
using System;
using UnityEngine;

namespace quarefen.tools.animation {
	public class AnimatorEvent : StateMachineBehaviour {

		public Action<int> StateEnterEvent;
		public Action<int, float> StateUpdateEvent;
		public Action<int> StateEndEvent;
		public Action<int> StateExitEvent;
        private bool endTriggered = false;

		public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
            // Resetting on enter lets the end event fire again each time the state is entered.
            endTriggered = false;
			if (StateEnterEvent != null) {
				StateEnterEvent (stateInfo.shortNameHash);
			}
		}

        public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateUpdateEvent != null) {
				StateUpdateEvent (stateInfo.shortNameHash, stateInfo.normalizedTime);
			}
			// Fires once, on the first update where normalized time reaches 1. For a looping state
			// the time goes on past 1 and 2, but no further end event fires until the state is
			// entered again.
			if (!endTriggered && stateInfo.normalizedTime >= 1) {
				endTriggered = true;
				if (StateEndEvent != null) {
					StateEndEvent (stateInfo.shortNameHash);
				}
			}
		}

		public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (StateExitEvent != null) {
				StateExitEvent (stateInfo.shortNameHash);
			}
		}
	}
}
