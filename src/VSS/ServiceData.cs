/*
 * Empty ScriptableObject base for the data assets that Services hands to services by type.
 */
using UnityEngine;

namespace quarefen.VSS
{ 
	public class ServiceData : ScriptableObject
	{

	}
}
