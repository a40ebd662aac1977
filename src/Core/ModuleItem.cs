/*
 * Holds one module's metadata and its dependency list; Id is the value StartGameWithModules passes
 * to the game.
 */
using System.Collections.Generic;

namespace NovusLauncher.Core
{
    public class ModuleItem
    {
        public bool DoesExist { get; set; }
        public bool IsSingleplayer { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
        public List<DependedModule> DependedModules { get; set; }
    }
}
