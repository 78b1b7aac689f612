/*
 * Relays Unity's quit and pause notifications to subscribers through the OnQuit and OnPause
 * events. A single instance is reachable through Instance. Awake keeps the first instance and
 * destroys the GameObject of any later copy, and Instance falls back to a scene search that logs a
 * warning when nothing is found.
 */
using System;
using UnityEngine;

namespace quarefen.management.game
{
    public class ApplicationCloseHandler : MonoBehaviour
    {
        public event Action OnQuit;
        /// <summary>
        /// Receives true when the application pauses and false when it resumes, as passed by
        /// OnApplicationPause.
        /// </summary>
        public event Action<bool> OnPause;

        private static ApplicationCloseHandler instance;

		//==================================================================
		// Constructeur par défaut
		//==================================================================  
		public ApplicationCloseHandler() { }


		//==================================================================
		// Propriétés publiques
		//==================================================================  
		public static ApplicationCloseHandler Instance
        {
            get
            {
                // Lazily searches the loaded scenes and may return null. Subscribers therefore
                // need an instance present in the scene before they attach.
                if (!instance)
                {
                    instance = FindObjectOfType<ApplicationCloseHandler>();
                    if (!instance)
                    {
                        Debug.LogWarning("There is no ApplicationCloseHandler but one script is trying to access it");
                    }
                }
                return instance;
            }
        }


		//==================================================================
		// Fonctions internes utilisées par le moteur
		//==================================================================  
		private void Awake()
        {
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(this.gameObject);
                }
            }
            else
            {
                instance = this;
            }
        }

        private void OnApplicationQuit()
        {
            // The null check skips raising the event when nothing has subscribed, since invoking a
            // null delegate would throw.
            if (OnQuit != null)
            {
                OnQuit();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Forwards Unity's pause flag unchanged to every subscriber.
            if (OnPause != null)
            {
                OnPause(pauseStatus);
            }
        }
    }
}
