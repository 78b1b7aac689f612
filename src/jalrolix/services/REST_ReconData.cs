/*
 * Serializable POST body whose scan_key is the last URL segment of a scan.
 */
using System;


namespace quarefen.jalrolix.services
{
    [Serializable]
    public class REST_ReconData
    {
        public string scan_key;
    }
}
