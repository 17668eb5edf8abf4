// Stands in for Prism's Microsoft.Practices.Prism.Modularity.IModule (not served): the entry the
// host calls once to let a loaded module register itself.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
