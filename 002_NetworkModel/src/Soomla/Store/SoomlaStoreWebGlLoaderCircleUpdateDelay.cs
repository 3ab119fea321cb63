namespace Soomla.Store
{
    /// <summary>How often a store loader polls the server for purchases not yet collected (seconds per kind in WebGlServerSettings).</summary>
    public enum SoomlaStoreWebGlLoaderCircleUpdateDelay
    {
        Normal,
        Fast,
    }
}
