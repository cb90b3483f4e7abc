/*
 * Declares the pipe system types; the only one is a hydraulic primary.
 */
namespace BelviLix.Plugins.Models
{
    public static class Utils
    {
        public enum PipeSystemType { HydraulicPrimary }
    }
}
