/*
 * Empty abstract root type that the job assistants derive from.
 */
namespace JaldeMex.ETL.Core
{
    public abstract class Plugin
    {
    }

}
