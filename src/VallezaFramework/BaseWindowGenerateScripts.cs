using UnityEngine;

namespace VallezaFramework;

/// <summary>
/// Marks a window whose UI bindings are generated.
/// </summary>
public class BaseWindowGenerateScripts : MonoBehaviour
{
}
