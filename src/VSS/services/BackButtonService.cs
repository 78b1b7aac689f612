/*
 * Keeps back-button handlers on a stack and, from a per-frame coroutine started in DoInit, pops
 * and runs the newest one when Escape goes down; DoInit must run before any handler is mapped.
 */
using System ;
using System.Collections ;
using System.Collections.Generic ;
using UnityEngine ;

namespace quarefen.VSS.services {
	public class BackButtonService:Service {
		Stack<Action> backActions;
		protected override void DoInit () {
			backActions = new Stack<Action> ();
			agent.StartCoroutine (UpdateCoroutine ());
		}

		public void MapBackButton (Action onBack) {
			backActions.Push (onBack);
		}

		public void PopLast () {
			if (backActions != null && backActions.Count > 0) {
				backActions.Pop ();
			}
		}

		public void ClearBackActions () {
			backActions.Clear ();
		}

		IEnumerator UpdateCoroutine () {
			while (true) {
				yield return true;
				if (Input.GetKeyDown (KeyCode.Escape) && backActions.Count>0) {
					// Popping before invoking means each handler runs at most once, and it may
					// push a new handler while it runs.
					Action last = backActions.Pop ();
					if(last!=null)
					last.Invoke ();
				}

			}
		}

	}
}
