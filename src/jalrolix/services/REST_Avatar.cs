/*
 * Serializable avatar payload. ProfileService uses Avatar_sexe as its avatar table key.
 */
using System;


namespace quarefen.jalrolix.services
{
	[Serializable]
	public class REST_Avatar
    {
        public string Avatar_sexe;
	}
}
