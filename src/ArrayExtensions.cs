public static class ArrayExtensions
{
    /// <summary>
    /// A random element; the array must not be empty.
    /// </summary>
    public static T RandomItem<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
}
