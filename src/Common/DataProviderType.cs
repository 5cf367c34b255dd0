/*
 * Lists the database provider kinds; SqlServer is its only member.
 */
namespace Common
{
    public enum DataProviderType
    {
        SqlServer
    }
}
