/*
 * Empty abstract MonoBehaviour base that adds nothing beyond MonoBehaviour itself.
 */
using quarefen.VSS.services;
using UnityEngine;

namespace quarefen.VSS {
	public abstract class AppState : MonoBehaviour
	{

	}
}
