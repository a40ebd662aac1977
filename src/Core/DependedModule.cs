/*
 * Describes one dependency of a module: its id, version requirement and whether it is optional.
 */
namespace NovusLauncher.Core
{
    public class DependedModule
    {
        public string Id { get; set; }
        public string DependentVersion { get; set; }
        public bool IsOptional { get; set; }
        public bool HasVersionRequirement { get; set; }
    }
}
