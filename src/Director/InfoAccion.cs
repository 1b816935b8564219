/*
 * One step of a script as stored in its JSON file: the action key, its raw data and a description.
 */
using System;
using Newtonsoft.Json;

namespace Director
{
    public class InfoAccion
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("data")]
        public Object Data { get; set; }
        
        [JsonProperty("description")] 
        public string Description { get; set; }
    }
}
