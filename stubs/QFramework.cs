// Stand-in for QFramework's action kit (the action interface that the step graph hands out), and TextMeshPro's namespace, which src only imports.
namespace QFramework
{
    public enum ActionStatus { NotStart, Started, Finished }

    public interface IAction
    {
        ActionStatus Status { get; }
        bool Paused { get; set; }
    }
}

namespace TMPro
{
    // Only imported by src: a type makes the namespace exist.
    internal class Placeholder { }
}
