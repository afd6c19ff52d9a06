using UnityEngine;

namespace VallezaFramework;

/// <summary>
/// Finds the scene's objects by name.
/// </summary>
public class EntityFrameComponent
{
    public static readonly EntityFrameComponent Instance = new();

    public T GetEntity<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
