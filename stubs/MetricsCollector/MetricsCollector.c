/* Stand-in for MetricsCollector.dll, the outside metrics library that the update service's Metrics class
   calls (Milaren.Desktop.UpdateService.Metrics). It is a telemetry service, so it only lets the service
   run: no metric is kept or sent, and each call succeeds. Built for Windows x64 by MetricsCollector.targets
   with the MinGW cross compiler; the real library, where installed beside the service, takes its place. */
#include <stdint.h>

typedef struct
{
    const char *Key, *Value;
} KeyValuePair;

/* Metrics.MetricsConfiguration, field for field. */
typedef struct
{
    const char *DeviceID, *ApplicationID, *ApplicationVersion, *MetricCollectionURL, *MetricDataPath;
    int (*PostCallback)(void *context, const char *url, const char *payload, const KeyValuePair *headers);
    void (*LogCallback)(void *context, int logLevel, const char *message);
    void *Context;
    int32_t PostIntervalInSeconds, InitialPostDelaySeconds, PostMaxRecords, DBMaxRecords;
} MetricsConfiguration;

__declspec(dllexport) int InitializeMetricsCollector(MetricsConfiguration configuration)
{
    if (configuration.LogCallback)
        configuration.LogCallback(configuration.Context, 1, "Metrics collector stand-in: metrics are not kept or sent");
    return 0;
}

__declspec(dllexport) int RecordMetric(const char *moduleName, const char *metricName, int metricType, int metricValue,
                                       const KeyValuePair *keyValuePairs, const KeyValuePair *tags)
{
    return 0;
}

__declspec(dllexport) int ShutdownMetricsCollector(void)
{
    return 0;
}
