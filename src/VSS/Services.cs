/*
 * Single persistent registry of services and their data assets. Instance finds the component in
 * the scene on first use. GetService creates, initializes and caches a service on its first
 * request, so later requests for that type share one instance. GetServiceData picks an asset from
 * the serialized list by type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace quarefen.VSS
{
	public class Services : MonoBehaviour
	{
        private static Services instance;
		public static Services Instance{
			get {
				if (!instance)
				{

                    instance = FindObjectOfType<Services>();
					if(!instance)
					{
						Kilogger.Warn("There is no Services but a script is trying to access it");
					}

				}
					return instance;
			}
		}
		
		[SerializeField]
		private List<ServiceData> serviceData;
		private List<Service> services = new List<Service>();

        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
				Kilogger.Warn("There is more than one Services");
                // Destroys only this component, not its GameObject.
                Destroy(this);
            }
        }

        public S GetService<S>() where S : Service, new()
		{
			// The is S test also matches subclasses, so a cached subclass instance can be
			// returned.
			S service = services.Find((Service s) => s is S) as S;
			if (service == null)
			{
				service = new S();
				service.Init();
				services.Add(service);
			}
			return service;
		}

		public S GetService<S, SD>(SD data) where S : Service<SD>, new() where SD : ServiceData
        {
            S service = services.Find((Service s) => s is S) as S;
            // The data is used only on first creation; later calls return the cached service and
            // ignore it.
            if (service == null)
            {
                service = new S();
                service.Init(data);
				services.Add(service);
            }
            return service;
        }

		public SD GetServiceData<SD>() where SD : ServiceData
		{
			// Returns the first asset of type SD in list order, or null.
			return serviceData.Find((ServiceData sd) => sd is SD) as SD;
		}
	}
}
