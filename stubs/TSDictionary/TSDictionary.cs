// Stands in for the TSDictionary asset's namespace: ShopWindow imports it and calls nothing from it.
namespace TSDictionary
{
    public static class Placeholder { }
}
