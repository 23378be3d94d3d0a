// Stand-in for namespaces the game only imports with `using` and takes no type from:
// UnityEngine.Analytics, UnityEngine.Assertions, UnityEngine.Serialization. A namespace exists only
// if a type is in it, so each holds one empty internal class.

namespace UnityEngine.Analytics
{
    // Imported by CheatController.cs; no type used.
    internal static class AnalyticsNamespace { }
}

namespace UnityEngine.Assertions
{
    // Imported by RocketsControl.cs; no type used.
    internal static class AssertionsNamespace { }
}

namespace UnityEngine.Serialization
{
    // Imported by CheatController.cs; no type used.
    internal static class SerializationNamespace { }
}
