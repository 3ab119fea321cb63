/*
 * One shared builder: each NewString call empties it, overwriting earlier text.
 */
using System.Text;

public static class StringBuilderSingleton {
    static StringBuilder _instance = new StringBuilder(1024);

    public static StringBuilder NewString () {
        _instance.Length = 0;
        return _instance;
    }
}
