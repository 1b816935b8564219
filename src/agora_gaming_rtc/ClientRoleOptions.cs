namespace agora_gaming_rtc
{
    /// <summary>
    /// Passed when changing a participant's role; the latency level applies to audience members.
    /// </summary>
    public struct ClientRoleOptions {
        /** The latency level of an audience member in interactive live streaming. 
         * See #AUDIENCE_LATENCY_LEVEL_TYPE. */
        public AUDIENCE_LATENCY_LEVEL_TYPE audienceLatencyLevel { get; set; }
    }
}
