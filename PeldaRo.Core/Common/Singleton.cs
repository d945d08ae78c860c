using System;

namespace PeldaRo.Core.Common
{
    /// <summary>
    /// One lazily made, thread-safe instance of T, read as Singleton&lt;T&gt;.Instance or, from a
    /// class that derives from it, as T.Instance.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        #region "Properties"

        private static readonly Lazy<T> instance = new Lazy<T>(() => new T(), true);

        public static T Instance => instance.Value;

        #endregion
    }
}
