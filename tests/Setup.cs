using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Setup
    {
        // Loads the scripts' assembly, as the player does, so that the engine finds its scenes and hooks by name.
        [ModuleInitializer]
        internal static void LoadScripts() { System.Reflection.Assembly.Load("Catalogue"); }
    }
}
