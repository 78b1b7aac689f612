/*
 * Base service whose Init takes an Agent from AgentManager before calling the subclass's DoInit.
 */
using UnityEngine;
using quarefen.VSS.agents;

namespace quarefen.VSS
{
	public abstract class Service : AbstractService
	{
		protected Agent agent;

		public virtual void Init()
		{
			agent = AgentManager.GetAgent();
			DoInit();
		}

		protected abstract void DoInit();
		
	}
}
