/*
 * Lazily creates one instance of T with its parameterless constructor the first time Instance is
 * read. NetFServer is reached this way, so all senders share one connection.
 */
namespace Legend.Game
{
    public class SingleTon<T> where T : class, new()
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new T();
                }
                return mInstance;
            }
        }
    }
}
