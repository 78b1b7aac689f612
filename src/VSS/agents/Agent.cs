/*
 * Hidden MonoBehaviour that relays Unity's destroy, pause, quit and GUI messages to subscribers.
 */
using System;
using UnityEngine;

namespace quarefen.VSS.agents
{
	public class Agent : MonoBehaviour
	{
		/// <summary>
		/// A plain delegate field rather than an event, so an assignment with = would drop
		/// AgentManager's subscription.
		/// </summary>
		public Action<Agent> onDestroy;

		public event Action<bool> onApplicationPause;
		public event Action onApplicationQuit;
		public event Action onGUI;

		private void OnDestroy()
		{
			onDestroy?.Invoke(this);
		}

		private void OnApplicationPause(bool pause)
		{
			onApplicationPause?.Invoke(pause);
		}

		private void OnApplicationQuit()
		{
			onApplicationQuit?.Invoke();
		}

		private void OnGUI()
		{
			onGUI?.Invoke();
		}
	}
}
