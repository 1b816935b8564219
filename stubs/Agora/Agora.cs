// Stand-in for the Agora voice SDK: the one enum that src/agora_gaming_rtc names.
namespace agora_gaming_rtc
{
    public enum AUDIENCE_LATENCY_LEVEL_TYPE
    {
        AUDIENCE_LATENCY_LEVEL_LOW_LATENCY = 1,
        AUDIENCE_LATENCY_LEVEL_ULTRA_LOW_LATENCY = 2,
    }
}
