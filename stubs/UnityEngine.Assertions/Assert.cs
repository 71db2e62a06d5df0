// Stands in for UnityEngine.Assertions: ShopWindow imports the namespace and calls nothing from it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
