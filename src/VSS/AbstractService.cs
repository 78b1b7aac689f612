/*
 * Base for services; a reference converts to bool as a non-null test.
 */
using UnityEngine;

namespace quarefen.VSS
{
	public abstract class AbstractService
	{
		public static implicit operator bool(AbstractService service)
		{
			return !(service == null);
}
	}
}
