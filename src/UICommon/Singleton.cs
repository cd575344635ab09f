namespace UICommon
{
    /// <summary>
    /// The same lazily created single instances as global::Singleton, under the name
    /// UICommon.Singleton: Singleton&lt;T&gt;.Instance here and there is one object.
    /// </summary>
    public class Singleton<T> : global::Singleton<T> where T : class
    {
    }
}
