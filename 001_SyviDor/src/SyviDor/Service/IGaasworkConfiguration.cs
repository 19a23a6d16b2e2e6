namespace SyviDor.Service
{
    /// <summary>
    /// Sets up the SDK for one api level; SyviDorConfigurationFactory picks which.
    /// </summary>
    public interface IGaasworkConfiguration
    {
        void Initialise();
    }

    public enum SyvidorApiLevel
    {
        DEBUG,
        STAGING,
        LIVE
    }
}
