namespace Soomla.Store
{
    /// <summary>Answer of a store loader request: the data, or an error message (null on success).</summary>
    public class SoomlaStoreWebGlLoaderResultBase<T>
    {
        public T Data { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>Answer of the Android store loader: the data, or an error message (null on success).</summary>
    public class SoomlaStoreAndroidLoaderResultBase<T>
    {
        public T Data { get; set; }
        public string ErrorMessage { get; set; }
    }
}
