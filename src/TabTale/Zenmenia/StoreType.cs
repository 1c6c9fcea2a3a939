/*
 * Three store kinds; Main is 0, so an unset field means the main store.
 */
namespace TabTale.Zenmenia
{
    public enum StoreType
    {
        Main,
        Mini,
        ItemMini,
    }
}
