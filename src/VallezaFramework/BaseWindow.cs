using UnityEngine;

namespace VallezaFramework;

/// <summary>
/// A window: on Awake its listener methods are registered, then InitView binds its children,
/// InitListener and Init wire them.
/// </summary>
public abstract class BaseWindow : MonoBehaviour
{
    private void Awake()
    {
        ListenerFrameComponent.Instance.Register(this);
        InitView();
        InitListener();
        Init();
    }

    public virtual void Init() { }

    protected virtual void InitView() { }

    protected virtual void InitListener() { }

    // The child of that name, or its component T.
    protected void BindUi<T>(ref T ui, string childName)
    {
        var child = transform.Find(childName).gameObject;
        ui = child is T obj ? obj : child.GetComponent<T>();
    }

    protected void DisPlayObj(bool show, Component obj)
    {
        obj.gameObject.SetActive(show);
    }

    protected void HideThisView()
    {
        gameObject.SetActive(false);
        OnViewHide();
    }

    public virtual void OnViewHide() { }
}
