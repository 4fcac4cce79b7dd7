/// <summary>
/// Null checks for Unity objects that the UI widgets call as extensions: a destroyed object counts as null, as
/// Unity's own == does.
/// </summary>
public static class UnityObjectExtensions
{
    public static bool IsNull(this UnityEngine.Object obj)
    {
        return obj == null;
    }

    public static bool IsNotNull(this UnityEngine.Object obj)
    {
        return obj != null;
    }
}
