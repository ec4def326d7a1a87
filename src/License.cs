using Newtonsoft.Json;

namespace DoNotSpy11
{
    /* 
    new license code object (JSON) looks like this:

        {
          "success": false,
          "license": "invalid",
          "error": "missing",
          "item_name": false,
          "expires": false,
          "payment_id": false,
          "customer_name": false,
          "customer_email": false          
        }

    expired license example:

        {
          "success": false,
          "license": "expired",
          "item_name": "DoNotSpy11 PRO",
          "expires": "2019-01-07 00:00:00",
          "payment_id": "689"
        }

    */
    public class License
    {
        /// <summary>
        /// The other properties bind by name. Json.NET matches names case-insensitively, so
        /// "item_name" fills Item_name.
        /// </summary>
        public bool Success { get; set; }
        public string Error { get; set; }
        public string License_limit { get; set; }
        public int Site_count { get; set; }
        public string Expires { get; set; }
        public string Activations_left { get; set; }
        /// <summary>
        /// The JSON field "license" holds the status text, such as "invalid" or "expired". A member
        /// cannot share its class's name, hence the rename.
        /// </summary>
        [JsonProperty("license")]
        public string LicenseText { get; set; }
        public string Item_name { get; set; }
        public string Checksum { get; set; }
        public string Payment_id { get; set; }
        public string Customer_name { get; set; }
        public string Customer_email { get; set; }
    }
}
