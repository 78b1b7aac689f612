/*
 * Pool of Agents: GetAgent reuses the oldest released agent or creates a new hidden one, and
 * destroyed agents leave the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.VSS.agents
{
	public static class AgentManager
	{
		public static List<Agent> availableAgents = new List<Agent>();
		
		public static Agent GetAgent()
		{
			if (availableAgents.Count == 0)
			{
                // Needs creation
                GameObject go = new GameObject("agent");
                // The agent is hidden from the hierarchy, never saved, and kept across scene
                // loads.
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);


                Agent newAgent = go.AddComponent<Agent>();
                // Subscribed once at creation; the subscription stays in place while the agent is
                // reused.
                newAgent.onDestroy+= OnAgentDestroyed;
                return newAgent;

			}
			else
			{
				Agent toReturn = availableAgents[0];
                availableAgents.RemoveAt(0);
				return toReturn;
			}
		}

		public static void ReleaseAgent(Agent a)
		{
			availableAgents.Add(a);
		}

        public static void OnAgentDestroyed(Agent a)
		{
			// Removes every copy, including duplicates left by repeated ReleaseAgent calls.
			availableAgents.RemoveAll(x => x == a);
		}
	}
}
