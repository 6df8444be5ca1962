// Stand-in for the VCLib logging library, which can't be had here: only the LogLevel enum that
// NativeInterop names.
namespace VCLib.Common.Logging;

public enum LogLevel
{
    Trace,
    Debug,
    Information,
    Warning,
    Error,
    Critical
}
