/*
 * Names the two roles a system can have, supply or return.
 */
namespace BelviLix.Plugins.McRevClient
{
    public static class MagiDefines
    {
        public enum EWA_SystemType { EWA_SupplySystem, EWA_ReturnSystem }
    }
}
