/*
 * Platform contract giving the assembly version string and an integer version code.
 */
namespace ZendeTix.Core.Interface
{
    public interface IVersion
    {
        string GetAssemblyVersion();

		int GetAssemblyVersionCode();
    }
}
