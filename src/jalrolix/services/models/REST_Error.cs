/*
 * Carries details of a failed REST call, with a one-line log text.
 */
namespace quarefen.jalrolix.services.models
{
    public class REST_Error
    {
        public int status_code;
        public string error;
        public string error_description;
        public string uri;

        /// <summary>
        /// For example, uri "/profile", status 404, error "e" and description "d" give "REST ERROR
        /// :: ON CALL /profile, CODE 404 : e, d".
        /// </summary>
        public override string ToString()
        {
            return "REST ERROR :: ON CALL " + this.uri + ", CODE " + status_code + " : " + error + ", " + error_description;
        }
    }
}
