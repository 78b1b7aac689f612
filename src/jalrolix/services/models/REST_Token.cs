/*
 * Serializable token reply: access and refresh tokens, token type, scope and expires_in.
 */
using System;

namespace quarefen.jalrolix.services.models
{
    [Serializable]
    public class REST_Token
	{
        public string access_token = null;
        public int expires_in;
        public string token_type;
        public string scope;
        public string refresh_token;
    }
}
