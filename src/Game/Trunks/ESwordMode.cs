/*
 * Lists the sword modes, valued 0 to 2 in declaration order.
 */
namespace NS_Trunks
{
    public enum ESwordMode
    {
        NORMAL,
        LIGHT,
        HOPE
    }
}
