/*
 * GameAnalytics parameter enums. Each one starts at 1, so a zero or default value matches no named
 * member.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Male = 1, Female
    }
    
    public enum GAProgressionStatus
    {
        Start = 1, Complete, Fail
    }
    
    public enum GAResourceFlowType
    {
        Source = 1, Sink
    }
    
    public enum GAErrorSeverity
    {
        Debug = 1, Info, Warning, Error, Critical
    }
}
