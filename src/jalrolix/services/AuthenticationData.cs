/*
 * Login and password pair sent to RESTService.Authenticate to sign in.
 */
namespace quarefen.jalrolix.services
{
	public class AuthenticationData
	{
		public string login;
		public string password;
	}
}
