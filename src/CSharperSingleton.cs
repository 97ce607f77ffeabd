/*
 * Lazily creates one shared T through its parameterless constructor the first time Instance is
 * read, with no locking around the check.
 */
namespace XXEngine
{
    /// <summary>
    /// CSharper单例
    /// </summary>
    public class CSharperSingleton<T> where T : new()
    {
        private static T m_Instance = default(T);

        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new T();

                return m_Instance;
            }
        }
    }
}
