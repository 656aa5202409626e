// Stand-in for the mobile plugin's singleton base (SA_Singleton<T>): the one instance of a plugin
// service, made on first use.
public class SA_Singleton<T> where T : new()
{
    private static T current;
    private static bool made;

    public static T instance
    {
        get
        {
            if (!made)
            {
                current = new T();
                made = true;
            }
            return current;
        }
    }
}
