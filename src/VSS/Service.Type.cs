/*
 * Service with typed data: Init() looks it up in Services by type and Init(SD) takes it directly;
 * both then run Service.Init.
 */
using UnityEngine;

namespace quarefen.VSS
{
	public abstract class Service<SD> : Service where SD : ServiceData
	{
		protected SD data;

        public override void Init()
		{
			data = Services.Instance.GetServiceData<SD>();
			base.Init();
		}

		public void Init(SD data)
		{
			this.data = data;
			base.Init();
		}
	}
}
